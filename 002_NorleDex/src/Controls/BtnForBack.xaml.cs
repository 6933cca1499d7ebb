/*
 * Steps the pad-mode frame back one page, or opens a fresh AppMainPage when there is no back
 * history.
 */
using NorleDex.Models;
using NorleDex.PageViews;
using NorleDex.Pad_Pages.Bbs;
using System.Windows;
using System.Windows.Controls;

namespace NorleDex.Controls {
    public partial class BtnForBack : UserControl {

        public BtnForBack() {
            this.InitializeComponent();
        }

        private void BtnImageForBack_Click(object sender, RoutedEventArgs e) {
            if (PublicStatic.PadModeMainPage.FrameForPage.NavigationService.CanGoBack) {
                // Before going back, the header parts of the BbsMainPage instance held in its
                // static field are made visible again, if that instance exists.
                if (BbsMainPage._BbsMianPage != null) {
                    BbsMainPage._BbsMianPage.HeaderGrid.Visibility = Visibility.Visible;
                    BbsMainPage._BbsMianPage.HeaderSt.Visibility = Visibility.Visible;
                }
                PublicStatic.PadModeMainPage.FrameForPage.NavigationService.GoBack();
                return;
            }

            // With no history, a new AppMainPage is created on each click.
            var m = new AppMainPage();
            PublicStatic.PadModeMainPage.FrameForPage.NavigationService.Navigate(m);
        }
    }
}
