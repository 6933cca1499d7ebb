/*
 * Stand-in for the Weibo sign-in window that ToastHelp.ShowWeiBoLogin opens. The outside sign-in
 * service is not rebuilt: this plain window only says that it is not available.
 */
using System.Windows;

namespace NorleDex.Controls
{
    public class WeiBoLoginForm : Window
    {
        public WeiBoLoginForm()
        {
            Title = "微博登录";
            Width = 320;
            Height = 160;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Content = new System.Windows.Controls.TextBlock { Text = "微博登录服务不可用", Margin = new Thickness(20) };
        }
    }
}
