/*
 * Main page of tablet mode. It registers itself in PublicStatic so other pages can reach its frame
 * and navigation bar, then on first load opens the section matching the last saved page key.
 * OpenSection maps a menu choice to a page path, highlights the bar and navigates the frame; the
 * Navigated handler then clears the frame's history, so switching sections leaves no back entries.
 * Choosing the user center while logged out shows a login control instead, and a successful login
 * from it opens that section afterwards.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using NorleDex.Common;
using NorleDex.Controls;
using NorleDex.Models;
using static NorleDex.Controls.NavControlForPage;

namespace NorleDex.Pad_Pages
{
    /// <summary>
    /// 平板模式主页：顶部工具栏、页面框架与底部导航
    /// </summary>
    public partial class PadModeMainPage : Page
    {
        /// <summary>
        /// 切换栏目后，导航完成时清空回退记录
        /// </summary>
        public bool clearBackStack;

        /// <summary>
        /// 未登录时点“我的”，登录成功后再进入个人中心
        /// </summary>
        private bool openUserCenterAfterLogin;

        public PadModeMainPage()
        {
            // Pages such as SystemCleanUpPage and SearchPage reach the navigation bar and the
            // frame through this static reference.
            PublicStatic.PadModeMainPage = this;
            InitializeComponent();
            Loaded += PadModeMainPage_Loaded;
        }

        private void PadModeMainPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Detached on the first run, so a later Loaded, raised when the page re-enters the
            // visual tree, does not reopen a section.
            Loaded -= PadModeMainPage_Loaded;
            string key = "";
            if (PublicStatic.CurrentPageKey != null)
            {
                key = PublicStatic.CurrentPageKey;
            }
            // Only prefixes count. SystemCleanUpPage stores "WanJiSystemClean", which reopens the
            // Wanji section; a null or unmatched key falls through to the recommend section.
            if (key.StartsWith("WanJi"))
            {
                OpenSection(MenuType.BtnForWanji);
            }
            else if (key.StartsWith("Bbs"))
            {
                OpenSection(MenuType.BtnForCommunity);
            }
            else if (key.StartsWith("User"))
            {
                OpenSection(MenuType.BtnForUserCenter);
            }
            else
            {
                OpenSection(MenuType.BtnForRecommend);
            }
        }

        public void SetNavControlMenuType(MenuType menuType)
        {
            NavControl.SetMenuType(menuType);
        }

        public void InitLoginControl()
        {
            var loginControl = new LoginControlForPage();
            loginControl.LoginClick += LoginControl_LoginClick;
            LoginHost.Children.Clear();
            LoginHost.Children.Add(loginControl);
        }

        private void LoginControl_LoginClick(object sender, LoginControlForPage.LoginControlEventArgs e)
        {
            if (e.IsSuccess || e.ClickType == LoginControlForPage.ClickType.cancel)
            {
                LoginHost.Children.Clear();
            }
            if (e.IsSuccess && openUserCenterAfterLogin)
            {
                OpenSection(MenuType.BtnForUserCenter);
            }
            // The flag is reset after every click result, a failed attempt included. As a result,
            // the user center opens only when the click that follows the request is a successful
            // login.
            openUserCenterAfterLogin = false;
        }

        private void NavControl_NavigationClick(object sender, NavEventArgs e)
        {
            OpenSection(e.MenuType);
        }

        private void OpenSection(MenuType menuType)
        {
            string page;
            switch (menuType)
            {
                case MenuType.BtnForWanji:
                    page = "/PageViews/WanJi/WanJiMainPage.xaml";
                    break;
                case MenuType.BtnForCommunity:
                    page = "/Pad_Pages/Bbs/BbsMainPage.xaml";
                    break;
                case MenuType.BtnForUserCenter:
                    if (!PublicStatic.NowCommonInfo.IsLogined)
                    {
                        openUserCenterAfterLogin = true;
                        InitLoginControl();
                        // Returns before the bar highlight or the frame changes, so the current
                        // section stays shown while the login control is up.
                        return;
                    }
                    page = "/PageViews/UserCenterPage.xaml";
                    break;
                default:
                    page = "/PageViews/AppMainPage.xaml";
                    break;
            }
            SetNavControlMenuType(menuType);
            // Set before Navigate so that FrameForPage_Navigated clears the journal once the new
            // page arrives. The flag is cleared there, so later navigations inside a section keep
            // their back entries.
            clearBackStack = true;
            FrameForPage.Navigate(new Uri(page, UriKind.Relative));
        }

        private void FrameForPage_Navigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            if (clearBackStack)
            {
                clearBackStack = false;
                CommonHelper.ClearFrameBackStack(ref FrameForPage);
            }
        }
    }
}
