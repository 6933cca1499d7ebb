/*
 * Lists the user's medals when the window loads and lets the user claim one. A claim is sent only
 * for a medal whose have is 1 and whose is_apply is not 1. After the request the server's message
 * is shown and the whole list is fetched again, so claimed states update.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using NorleDex.Common;
using NorleDex.Common.Expand;
using NorleDex.Common.Models;
using NorleDex.Common.Models.UserCenter;
using NorleDex.Models;

namespace NorleDex.Controls
{
    /// <summary>
    /// 勋章：列出用户的勋章，可领取已达成且未申请的勋章
    /// </summary>
    public partial class UserMedalWindow : Window
    {
        public UserMedalWindow()
        {
            InitializeComponent();
            Owner = PublicStatic.MainWindow;
            ShowInTaskbar = false;
            Loaded += async (s, e) => await GetMedalList();
        }

        private async Task GetMedalList()
        {
            // Shown for the whole fetch; the catch swallows every exception, so the line that
            // hides it always runs.
            BusyForGet.Visibility = Visibility.Visible;
            try
            {
                string json = await HttpHelp.GetString("http://winapi.example/medal/index");
                var result = json.Deserialize<JsonForUserMedal>();
                if (result.code == 1)
                {
                    // Replaces the whole item source, so the refresh after a claim rebinds the
                    // list.
                    ListBoxForMedal.ItemsSource = result.data;
                }
                else
                {
                    ToastHelp.ShowPadToast(result.msg, 2);
                }
            }
            catch
            {
                ToastHelp.ShowPadToast("网络连接出错，请稍后重试", 2);
            }
            BusyForGet.Visibility = Visibility.Collapsed;
        }

        private async void BtnForApply_Click(object sender, RoutedEventArgs e)
        {
            // Each claim button carries its medal in Tag.
            var medal = (sender as Button).Tag as ItemForUserMedal;
            if (medal.have != 1)
            {
                ToastHelp.ShowPadToast("尚未达成该勋章", 2);
                return;
            }
            if (medal.is_apply == 1)
            {
                ToastHelp.ShowPadToast("已领取该勋章", 2);
                return;
            }
            try
            {
                string json = await HttpHelp.GetString("http://winapi.example/medal/apply?id=" + medal.id);
                // Shown whatever the returned code is, so a refused claim still reports the
                // server's reason.
                ToastHelp.ShowPadToast(json.Deserialize<BaseModelForJson>().msg, 2);
                await GetMedalList();
            }
            catch
            {
                ToastHelp.ShowPadToast("网络连接出错，请稍后重试", 2);
            }
        }
    }
}
