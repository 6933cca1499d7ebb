/*
 * Shows followed users when built with "1" or followers when built with "0". The value is sent as
 * is_follow, and the reply's data array becomes the list's source.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using NorleDex.Common;
using NorleDex.Common.Expand;
using NorleDex.Common.Models.UserCenter;

namespace NorleDex.WindowViews.UserCenter
{
    /// <summary>
    /// 关注的人（is_follow 为 "1"）与粉丝（"0"）
    /// </summary>
    public partial class UserFollowPageForWindow : Page
    {
        private readonly string is_follow;

        public UserFollowPageForWindow(string is_follow)
        {
            InitializeComponent();
            this.is_follow = is_follow;
            // The handler stays attached, so the list is fetched again each time the page raises
            // Loaded.
            Loaded += UserFollowPageForWindow_Loaded;
        }

        private async void UserFollowPageForWindow_Loaded(object sender, RoutedEventArgs e)
        {
            BusyForGet.Visibility = Visibility.Visible;
            try
            {
                string resultString = await HttpHelp.GetString(string.Format("http://winapi.example/usercenter/follow_user?is_follow={0}", is_follow));
                if (resultString.IsNotNullOrEmpty())
                {
                    ListViewForUserFollow.ItemsSource = resultString.Deserialize<JsonForUserFollow>().data;
                }
            }
            catch
            {
                ToastHelp.ShowPadToast("网络连接出错，请稍后重试", 2);
            }
            // Reached after success and failure alike, since the catch only shows a toast.
            BusyForGet.Visibility = Visibility.Collapsed;
        }
    }
}
