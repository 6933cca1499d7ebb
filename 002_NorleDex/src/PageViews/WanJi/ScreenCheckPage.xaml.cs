/*
 * When created, the page sets the WanJi navigation menu and page key, and each button click opens
 * a borderless, maximised ScreenCheckWindow.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using static NorleDex.Controls.NavControlForPage;
using NorleDex.WindowViews.WanJi;

namespace NorleDex.PageViews.WanJi
{
    /// <summary>
    /// ScreenCheckPage.xaml 的交互逻辑
    /// </summary>
    public partial class ScreenCheckPage : Page
    {
        public ScreenCheckPage()
        {
            InitializeComponent();
            //初始化主界面导航控制菜单
            Models.PublicStatic.PadModeMainPage.SetNavControlMenuType(MenuType.BtnForWanji);
            Models.PublicStatic.CurrentPageKey = "WanJiScreenCheck";
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {

            // Each click creates and shows a new non-modal window, so several can be open at once.
            var child = new ScreenCheckWindow()
            {
                WindowStyle = WindowStyle.None,
                WindowState = WindowState.Maximized
                
            };
            child.Show();
        }
    }
}
