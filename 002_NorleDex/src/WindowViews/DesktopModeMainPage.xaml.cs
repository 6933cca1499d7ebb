/*
 * Hosts the desktop-mode shell page. It has a title bar with three section tabs, a user login
 * area, and settings and user popups around FrameForPage. On load it shows the logged-in user area
 * if PublicStatic reports a login, chooses the start page from PublicStatic.CurrentPageKey,
 * navigates FrameForPage there, and publishes itself as PublicStatic.DesktopModeMainPage. Tab
 * clicks and the user-center entry navigate the same frame and then pass it to
 * CommonHelper.ClearFrameBackStack, while SetTopMenuSelected dims every tab except the chosen one.
 * Login and register dialogs report back through one shared handler, LoginOut restores the
 * logged-out area, and popup list selections open modal windows by row index.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using NorleDex.Common;
using NorleDex.Controls;
using NorleDex.Models;
using NorleDex.PC_Pages.UserCenter;
using NorleDex.WindowViews.UserCenter;
using Image = System.Windows.Controls.Image;

namespace NorleDex.WindowViews
{
    /// <summary>
    /// DesktopModeMainPage.xaml 的交互逻辑
    /// </summary>
    public partial class DesktopModeMainPage : Page
    {
        /// <summary>
        /// Setting rows in display order. lv_Setting_SelectionChanged switches on the list index,
        /// not on Id, so index 0 opens the update check, 1 opens feedback and 2 opens about.
        /// Reordering this list changes which window each row opens. Image and ImageHl hold the
        /// normal and highlighted icons.
        /// </summary>
        private List<SettingItem> settingItemList=new List<SettingItem>()
        {
            new SettingItem()
            {
                Id = 1,
                Image = new System.Windows.Media.Imaging.BitmapImage(new Uri("../Assets/MainWindow/Setting/update.png", UriKind.RelativeOrAbsolute)),
                ImageHl = new System.Windows.Media.Imaging.BitmapImage(new Uri("../Assets/MainWindow/Setting/update_hl.png", UriKind.RelativeOrAbsolute)),
                Desc="检查更新"
            },
            new SettingItem()
            {
                Id = 2,
                Image = new System.Windows.Media.Imaging.BitmapImage(new Uri("../Assets/MainWindow/Setting/feedback.png", UriKind.RelativeOrAbsolute)),
                ImageHl = new System.Windows.Media.Imaging.BitmapImage(new Uri("../Assets/MainWindow/Setting/feedback_hl.png", UriKind.RelativeOrAbsolute)),
                Desc="意见反馈"
            },
            new SettingItem()
            {
                Id = 3,
                Image = new System.Windows.Media.Imaging.BitmapImage(new Uri("../Assets/MainWindow/Setting/about.png", UriKind.RelativeOrAbsolute)),
                ImageHl = new System.Windows.Media.Imaging.BitmapImage(new Uri("../Assets/MainWindow/Setting/about_hl.png", UriKind.RelativeOrAbsolute)),
                Desc="关于我们"
            }
        };

        public DesktopModeMainPage()
        {
            InitializeComponent();
            // Pointing DataContext at the page itself lets bindings reach SettingItemList and
            // UserMoreItemList.
            DataContext = this;

            // Setup runs on Loaded rather than here, so the PublicStatic login state and page key
            // are read when the page is actually shown.
            Loaded += MainWindow_Loaded;
        }
        
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            //初始化用户状态
            if (PublicStatic.NowCommonInfo.IsLogined)
            {
                // Only the logged-in case changes anything here. When not logged in, both areas
                // keep their current visibility.
                area_UserUnLogin.Visibility = Visibility.Collapsed;
                
                UserImage.UserImage = PublicStatic.NowUserInfo.face;
                UserName.Text = PublicStatic.NowUserInfo.name;

                area_UserLogined.Visibility = Visibility.Visible;
            }

            Uri target;
            // CurrentPageKey is matched by prefix to restore the last section. For example,
            // EveryDayRecommendPageForWindow sets "AppEveryDayRecommend" in its constructor; that
            // matches "App", so AppRecommendMainPage opens with the app tab highlighted. An empty
            // or unknown key opens the same page but highlights no tab.
            if (string.IsNullOrEmpty(PublicStatic.CurrentPageKey))
            {
                target=new Uri("/WindowViews/AppRecommendMainPage.xaml",UriKind.Relative);
            }
            else if (PublicStatic.CurrentPageKey.StartsWith("App"))
            {
                target= new Uri("/WindowViews/AppRecommendMainPage.xaml", UriKind.Relative);
                SetTopMenuSelected(BtnForAppMenu.Name);
            }
            else if (PublicStatic.CurrentPageKey.StartsWith("WanJi"))
            {
                target= new Uri("/WindowViews/WanJi/WanJiMainPageForWindow.xaml", UriKind.Relative);
                SetTopMenuSelected(BtnForWanji.Name);
            }
            else if (PublicStatic.CurrentPageKey.StartsWith("Bbs"))
            {
                target= new Uri("/PC_Pages/Bbs/BbsMainPageForWindow.xaml", UriKind.Relative);
                SetTopMenuSelected(BtnForDiscuss.Name);
            }
            else if (PublicStatic.CurrentPageKey.StartsWith("User"))
            {
                // The user-center branch calls no SetTopMenuSelected, so the tab opacities stay as
                // they are.
                target= new Uri("/WindowViews/UserCenter/UserCenterPageForWindow.xaml", UriKind.Relative);
            }
            else
            {
                target = new Uri("/WindowViews/AppRecommendMainPage.xaml", UriKind.Relative);
            }
            FrameForPage.Navigate(target);

            // Stored so this instance, and members such as LoginOut, can be reached through
            // PublicStatic.DesktopModeMainPage.
            PublicStatic.DesktopModeMainPage = this;
        }

        #region 顶部TitleBar

        private void GridGorNav_OnMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // Window.DragMove throws InvalidOperationException when the left mouse button is
                // not down. The empty catch swallows that and any other failure, so a stray press
                // on the title area does nothing.
                PublicStatic.MainWindow.DragMove();
            }
            catch
            {
                
            }
        }

        private void BtnForAppMenu_OnMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // One handler serves all three tab StackPanels, and the panel's Name picks the target.
            // A panel whose Name matches no case navigates nothing.
            var item = sender as StackPanel;
            if (item != null)
            {
                switch (item.Name)
                {
                    case "BtnForAppMenu":
                        {
                            //跳转到推荐
                            var target = new Uri("/WindowViews/AppRecommendMainPage.xaml", UriKind.Relative);
                            // Uri overloads != to compare by value, so clicking the tab already
                            // shown skips a reload. The frame is still passed to
                            // ClearFrameBackStack either way.
                            if (FrameForPage.NavigationService.CurrentSource != target)
                            {
                                FrameForPage.NavigationService.Navigate(target);
                            }
                            CommonHelper.ClearFrameBackStack(ref FrameForPage);
                        }
                        break;
                    case "BtnForWanji":
                        {
                            //跳转到玩机
                            var target = new Uri("/WindowViews/WanJi/WanJiMainPageForWindow.xaml", UriKind.Relative);
                            if (FrameForPage.NavigationService.CurrentSource != target)
                            {
                                FrameForPage.NavigationService.Navigate(target);
                            }
                            CommonHelper.ClearFrameBackStack(ref FrameForPage);
                        }
                        break;
                    case "BtnForDiscuss":
                        {
                            //跳转到讨论
                            var target = new Uri("/PC_Pages/Bbs/BbsMainPageForWindow.xaml", UriKind.Relative);
                            if (FrameForPage.NavigationService.CurrentSource != target)
                            {
                                FrameForPage.NavigationService.Navigate(target);
                            }
                            CommonHelper.ClearFrameBackStack(ref FrameForPage);
                        }
                        break;
                }

                // Runs for any named StackPanel, even one with no matching case; in that case
                // every tab ends up dimmed.
                SetTopMenuSelected(item.Name);
            }

        }

        private void SetTopMenuSelected(string controlName)
        {

            // Dims all three tabs first, then restores full opacity on the one matching
            // controlName. An unmatched name leaves all three at 0.5.
            BtnForAppMenu.Opacity = BtnForWanji.Opacity = BtnForDiscuss.Opacity = 0.5;

            switch (controlName)
            {
                case "BtnForAppMenu":
                    {
                        BtnForAppMenu.Opacity = 1;
                    }
                    break;
                case "BtnForWanji":
                    {
                        BtnForWanji.Opacity = 1;
                    }
                    break;
                case "BtnForDiscuss":
                    {
                        BtnForDiscuss.Opacity = 1;                        
                    }
                    break;
            }
        }

        /// <summary>
        /// 单击用户相关菜单
        /// </summary>
        private void BtnForUserMenu_OnMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Login and register open modal dialogs. Only the user-center entry navigates
            // FrameForPage, using the same compare-then-clear pattern as the tabs, and it leaves
            // tab highlighting unchanged.
            var item = sender as StackPanel;
            if (item != null)
            {
                switch (item.Name)
                {
                    case "BtnForLogin"://登录
                        {
                            ShowUserLoginWindow();
                        }
                        break;
                    case "BtnForRegister"://注册
                        {
                            ShowUserRegisterWindow();
                        }
                        break;
                    case "BtnForUser"://进入个人中心
                        {
                            //跳转到个人中心
                            var target = new Uri("/WindowViews/UserCenter/UserCenterPageForWindow.xaml", UriKind.Relative);

                            if (FrameForPage.NavigationService.CurrentSource != target)
                            {
                                FrameForPage.NavigationService.Navigate(target);
                            }
                            CommonHelper.ClearFrameBackStack(ref FrameForPage);
                        }
                        break;
                }
            }
        }

        #endregion

        /// <summary>
        /// 最小化
        /// </summary>
        private void ImageMin_OnMouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            PublicStatic.MainWindow.WindowState = WindowState.Minimized;
        }
        /// <summary>
        /// 关闭
        /// </summary>
        private void ImageClose_OnMouseLeftButtonDown(object sender, RoutedEventArgs e)
        {
            //隐藏到任务栏
            PublicStatic.MainWindow.WindowState = WindowState.Minimized;
        }


        /// <summary>
        /// 显示用户登录窗口
        /// </summary>
        public void ShowUserLoginWindow()
        {
            // A manual startup location with the main window's Top and Left places the dialog at
            // the main window's top-left corner. The handler is attached before ShowDialog, which
            // blocks until the dialog closes.
            var win = new UserLoginWindow()
            {
                Top = PublicStatic.MainWindow.Top,
                Left = PublicStatic.MainWindow.Left,
                WindowStartupLocation = WindowStartupLocation.Manual
            };
            win.LoginClick += LoginControl_OnLoginClick;
            win.ShowDialog();
        }
        private void LoginControl_OnLoginClick(object sender, LoginControlForPage.LoginControlEventArgs e)
        {
            // On success the user is read from PublicStatic.NowUserInfo, not from the event args,
            // so it must already be filled when LoginClick fires. A failed login leaves the page
            // unchanged. The body mirrors the logged-in branch of MainWindow_Loaded.
            if (e.IsSuccess)
            {
                area_UserUnLogin.Visibility = Visibility.Collapsed;
                
                UserImage.UserImage = PublicStatic.NowUserInfo.face;
                UserName.Text = PublicStatic.NowUserInfo.name;

                area_UserLogined.Visibility = Visibility.Visible;
            }
        }
        public void LoginOut()
        {
            // Clears the avatar and name before swapping areas, so a later login does not briefly
            // show the previous user.
            UserImage.UserImage = string.Empty;
            UserName.Text = string.Empty;

            area_UserLogined.Visibility = Visibility.Collapsed;
            area_UserUnLogin.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 显示用户注册窗口
        /// </summary>
        public void ShowUserRegisterWindow()
        {
            var win = new UserRegisterWindow()
            {
                Top = PublicStatic.MainWindow.Top,
                Left = PublicStatic.MainWindow.Left,
                WindowStartupLocation = WindowStartupLocation.Manual
            };
            // Registration reuses the login handler, so a successful sign-up switches the header
            // to the logged-in area the same way.
            win.LoginClick += LoginControl_OnLoginClick;
            win.ShowDialog();
        }


        /// <summary>
        /// The private setter means only this class can replace the list, so bindings see the list
        /// built in the field initializer.
        /// </summary>
        public List<SettingItem> SettingItemList
        {
            get { return settingItemList; }
            private set { settingItemList = value; }
        }
        /// <summary>
        /// 单击设置菜单索引改变
        /// </summary>
        private void lv_Setting_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // ShowDialog blocks, so the index is reset to -1 only after the chosen window closes.
            // The reset raises SelectionChanged again with -1, which matches no case, and it lets
            // the same row be picked again later.
            switch (lv_Setting.SelectedIndex) {
                case 0:
                    {
                        //触发后台检查更新
                        var win = new CheckUpdateForWindow(false, null);
                        win.ShowDialog();
                    }
                    break;
                case 1: {
                    //触发反馈
                    var win = new FeedbackForWindow();
                    win.ShowDialog();
                }
                    break;
                case 2: {
                    //关于我们
                    var win = new AboutUsWindow();
                    win.ShowDialog();
                }
                    break;
            }
            lv_Setting.SelectedIndex = -1;
        }



        #region 用户更多菜单
        /// <summary>
        /// Uses the same index-based mapping as the settings list: index 0 opens UserMedalWindow
        /// and index 1 opens UserCheckInWindow, whatever the Id.
        /// </summary>
        private List<UserMoreItem> userMoreItemList =new List<UserMoreItem>()
        {
            new UserMoreItem()
            {
                Id = 1,
                Name = "领取勋章"
            },
            new UserMoreItem()
            {
                Id = 2,
                Name = "签到"
            }
        };
        public List<UserMoreItem> UserMoreItemList
        {
            get { return userMoreItemList; }
            private set { userMoreItemList = value; }
        }

        private void lv_UserMore_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            switch (lv_UserMore.SelectedIndex)
            {
                case 0:
                {
                    //触发领取勋章
                    var win = new UserMedalWindow();
                    win.ShowDialog();
                }
                    break;
                case 1:
                {
                    //触发签到
                    var win = new UserCheckInWindow();
                    win.ShowDialog();
                }
                    break;
            }
            lv_UserMore.SelectedIndex = -1;
        }

        #endregion


        private void ImageSetting_Click(object sender, RoutedEventArgs e)
        {
            popup_Setting.IsOpen = true;
        }


        private void BtnForUserMore_Click(object sender, RoutedEventArgs e)
        {
            popup_UserMore.IsOpen = true;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
        }
    }

    /// <summary>
    /// Row model for the user-more popup. The selection handler uses only the row's position.
    /// </summary>
    public class UserMoreItem
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
    /// <summary>
    /// Row model for a settings popup entry: a normal icon, a highlighted icon and the row text.
    /// </summary>
    public class SettingItem
    {
        public int Id { get; set; }
        public System.Windows.Media.Imaging.BitmapImage Image { get; set; }
        public System.Windows.Media.Imaging.BitmapImage ImageHl { get; set; }
        public string Desc { get; set; }
    }
}
