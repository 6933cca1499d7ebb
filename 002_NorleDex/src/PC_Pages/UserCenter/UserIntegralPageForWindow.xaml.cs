/*
 * Page that, once loaded, copies the static UserFeng value from UserCenterPageForWindow into the
 * Feng text element and lets two toggle buttons switch which of two areas is shown.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using NorleDex.WindowViews.UserCenter;

namespace NorleDex.PC_Pages.UserCenter
{
    /// <summary>
    /// UserIntegralPageForWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UserIntegralPageForWindow : Page
    {
        public UserIntegralPageForWindow()
        {
            this.InitializeComponent();
            // The text is filled on Loaded rather than here, so it picks up UserFeng as it stands
            // whenever the page is loaded.
            this.Loaded += UserIntegralPageForWindow_Loaded;
        }

        private void UserIntegralPageForWindow_Loaded(object sender, RoutedEventArgs e)
        {
            this.Feng.Text = UserCenterPageForWindow.UserFeng;
        }

        private void tbtn_Checked(object sender, RoutedEventArgs e)
        {
            var thisTbtn = sender as System.Windows.Controls.Primitives.ToggleButton;
            // Checked can fire during InitializeComponent, before the area fields are assigned, so
            // the handler returns early then.
            if (thisTbtn == null || this.area_Feng == null || this.area_Jinji == null)
            {
                return;
            }
            // Buttons are told apart by their XAML name, and any other name changes nothing;
            // Hidden keeps the hidden area's layout space, unlike Collapsed.
            switch (thisTbtn.Name)
            {
                case "tbtn_Feng":
                    this.area_Jinji.Visibility = Visibility.Hidden;
                    this.area_Feng.Visibility = Visibility.Visible;
                    break;
                case "tbtn_Jinji":
                    this.area_Feng.Visibility = Visibility.Hidden;
                    this.area_Jinji.Visibility = Visibility.Visible;
                    break;
            }
        }
    }
}
