/*
 * Fills the points text when the page loads. One Checked handler, shared by two toggle buttons,
 * shows one of two areas and hides the other.
 */
using System.Windows;
using System.Windows.Controls;
using NorleDex.Models;

namespace NorleDex.Pad_Pages.UserCenter
{
    /// <summary>
    /// 积分页
    /// </summary>
    public partial class UserIntegralPage : Page
    {

        public UserIntegralPage()
        {
            InitializeComponent();
            Loaded += UserIntegralPage_Loaded;
        }

        void UserIntegralPage_Loaded(object sender, RoutedEventArgs e)
        {
            // The points are the value the user centre last read from usercenter/detail.
            Feng.Text = WindowViews.UserCenter.UserCenterPageForWindow.UserFeng;
        }

        private void tbtn_Checked(object sender, RoutedEventArgs e)
        {
            var toggleButton = sender as System.Windows.Controls.Primitives.ToggleButton;

            // Checked can be raised while InitializeComponent is still building the page, before
            // both areas are assigned. The null checks skip that case.
            if (toggleButton!=null && area_Jinji != null && area_Feng!=null)
            {
                // Chooses by the sender's XAML name. Any other name changes neither area.
                switch (toggleButton.Name)
                {
                    case "tbtn_Feng":
                        area_Jinji.Visibility = Visibility.Collapsed;
                        area_Feng.Visibility = Visibility.Visible;
                        break;
                    case "tbtn_Jinji":
                        area_Feng.Visibility = Visibility.Collapsed;
                        area_Jinji.Visibility = Visibility.Visible;
                        break;
                    default:
                        break;
                }
            }
            
        }
    }
}
