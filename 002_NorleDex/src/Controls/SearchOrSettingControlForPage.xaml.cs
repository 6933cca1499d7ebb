/*
 * Provides the page toolbar's buttons for search, posting, recommendations and settings, which
 * either navigate the shared frame of PadModeMainPage or open windows. Posting and recommendations
 * require NowCommonInfo.IsLogined; otherwise each falls back to PadModeMainPage.InitLoginControl.
 */
using static NorleDex.Models.PublicStatic;
using System;
using System.Windows;
using System.Windows.Controls;

namespace NorleDex.Controls
{
    /// <summary>
    /// SearchOrSettingControlForPage.xaml 的交互逻辑
    /// </summary>
    public partial class SearchOrSettingControlForPage : UserControl
    {
        /// <summary>
        /// Holds the most recently constructed instance; each constructor call overwrites it, so
        /// code reaching it sees only the latest toolbar.
        /// </summary>
        public static SearchOrSettingControlForPage _SearchOrSettingControlForPage;
        public SearchOrSettingControlForPage()
        {
            InitializeComponent();
            _SearchOrSettingControlForPage = this;
            // Every new toolbar starts with the search button visible and the post button
            // collapsed.
            BtnForSearch.Visibility = Visibility.Visible;
            BtnForPost.Visibility = Visibility.Collapsed;
        }

        private void BtnForSearch_Click(object sender, RoutedEventArgs e)
        {
            var uri = new Uri("/Pad_Pages/SearchPage.xaml", UriKind.RelativeOrAbsolute);
            PadModeMainPage.FrameForPage.NavigationService.Navigate(uri);
        }

        private void BtnForPost_Click(object sender, RoutedEventArgs e)
        {
            if (NowCommonInfo.IsLogined)
            {
                PostCommentPopup popup = new PostCommentPopup();
                popup.WindowState = WindowState.Maximized;
                // ShowDialog blocks here until the popup closes, and the return keeps a logged-in
                // click from also opening the login control.
                popup.ShowDialog();
                return;
            }
            PadModeMainPage.InitLoginControl();
        }
        private void BtnForRecommend_Click(object sender, RoutedEventArgs e)
        {
            if (NowCommonInfo.IsLogined)
            {
                var uri = new Uri("/PageViews/RecommendTypePage.xaml", UriKind.RelativeOrAbsolute);
                PadModeMainPage.FrameForPage.NavigationService.Navigate(uri);
                return;
            }
            PadModeMainPage.InitLoginControl();
        }

        private void BtnForSetting_Click(object sender, RoutedEventArgs e)
        {
            SettingPanel settingPanel = new SettingPanel();
            settingPanel.Show();
        }
    }
}
