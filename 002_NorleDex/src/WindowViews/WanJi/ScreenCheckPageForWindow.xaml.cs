/*
 * Screen-check page: the constructor records its page key, and the button opens a
 * ScreenCheckWindow borderless and maximised, shown without blocking the page.
 */
using NorleDex.Models;
using NorleDex.WindowViews;
using System.Windows;
using System.Windows.Controls;

namespace NorleDex.WindowViews.WanJi
{
    /// <summary>
    /// ScreenCheckPageForWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ScreenCheckPageForWindow : Page
    {
        public ScreenCheckPageForWindow()
        {
            InitializeComponent();
            PublicStatic.CurrentPageKey = "WanJiScreenCheck";
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // A new window is created on every click.
            ScreenCheckWindow tWindow = new ScreenCheckWindow();
            tWindow.WindowStyle = WindowStyle.None;
            tWindow.WindowState = WindowState.Maximized;
            tWindow.Show();
        }
    }
}
