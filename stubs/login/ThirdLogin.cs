/*
 * Stand-in for the third-party sign-in window that ToastHelp.ShowThirdLogin opens. The outside
 * sign-in service is not rebuilt: this plain window only says that it is not available.
 */
using System.Windows;

namespace NorleDex.Controls
{
    public class ThirdLogin : Window
    {
        public ThirdLogin()
        {
            Title = "第三方登录";
            Width = 320;
            Height = 160;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Content = new System.Windows.Controls.TextBlock { Text = "第三方登录服务不可用", Margin = new Thickness(20) };
        }
    }
}
