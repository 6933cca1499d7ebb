/*
 * Hosts the user center. On load it fetches the user's counts, writes them into the matching items
 * of the NavForUserCenter control, then selects the Tiezi item and shows the post manager page in
 * RecommendPageFrame. A nav click maps the item type either to a page URI or, for Attention and
 * Fans, to a UserFollowPageForWindow instance, and shows it in that same frame. The frame and the
 * Integral count are also published through static fields, so code elsewhere sees whichever page
 * instance was built or loaded last.
 */
using System;
using System.Windows;
using System.Threading.Tasks;
using System.Windows.Controls;
using NorleDex.Common;
using NorleDex.Common.Expand;
using NorleDex.Common.Models.UserCenter;
using NorleDex.Controls;
using NorleDex.Models;
using NorleDex.PC_Pages.UserCenter;

namespace NorleDex.WindowViews.UserCenter
{
    /// <summary>
    /// UserCenterPageForWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UserCenterPageForWindow : Page
    {
        /// <summary>
        /// 页面框架导航
        /// </summary>
        public static Frame UserCenterFrame;

        /// <summary>
        /// Integral count as text from the most recent successful count request; it stays null
        /// until one succeeds.
        /// </summary>
        public static string UserFeng;

        /// <summary>
        /// 构造函数
        /// </summary>
        public UserCenterPageForWindow()
        {
            InitializeComponent();
            PublicStatic.CurrentPageKey = "UserMain";
            // Static reference that lets other code navigate this page's inner frame; each new
            // instance overwrites it.
            UserCenterFrame = this.RecommendPageFrame;

            Loaded += UserCenterPageForWindow_Loaded;
        }

        private async void UserCenterPageForWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The counts request is awaited first, so the default selection and first navigation
            // happen only after it finishes or fails. A failure never blocks them because
            // GetUserInfoCount swallows every exception.
            await GetUserInfoCount();
            NavForUserCenter.SetCurrentSeclection(NavForUserCenterWindow.UserCenterType.Tiezi);
            this.RecommendPageFrame.NavigationService.Navigate(new Uri(@"/PC_Pages/UserCenter/PostManagerPageForWindow.xaml", UriKind.Relative));
        }

        /// <summary>
        /// 获取用户中心数量
        /// </summary>
        /// <returns></returns>
        private bool isLoaded = false;
        private async Task GetUserInfoCount()
        {
            if (isLoaded)
            {
                return;
            }
            // The flag is set before the await and cleared in finally, so it only turns away a
            // call made while a request is still in flight; a later Loaded event fetches again.
            isLoaded = true;
            try
            {
                // There are no format arguments, so the URL is used exactly as written.
                string response = await HttpHelp.GetString(string.Format("http://winapi.portal.example/usercenter/detail"));
                // A null or empty response, or one without data, leaves every count as it was.
                if (response.IsNotNullOrEmpty())
                {
                    DebugHelper.PrintMsgInConsole(response);
                    JsonForUserDataCount jsonForCount = response.Deserialize<JsonForUserDataCount>();
                    if (jsonForCount != null && jsonForCount.data != null)
                    {
                        // Each nav item is matched by its type; items of other types, such as
                        // Tiezi or Collect, keep their count untouched.
                        for (int index = 0; index < this.NavForUserCenter.NavItemForUserCenterList.Count; index++)
                        {
                            switch (this.NavForUserCenter.NavItemForUserCenterList[index].NavItemType)
                            {
                                case NavForUserCenterWindow.UserCenterType.Email:
                                    {
                                        this.NavForUserCenter.NavItemForUserCenterList[index].Count = jsonForCount.data.inbox.ToString();
                                        break;
                                    }
                                case NavForUserCenterWindow.UserCenterType.Attention:
                                    {
                                        this.NavForUserCenter.NavItemForUserCenterList[index].Count = jsonForCount.data.following.ToString();
                                        break;
                                    }
                                case NavForUserCenterWindow.UserCenterType.Fans:
                                    {
                                        this.NavForUserCenter.NavItemForUserCenterList[index].Count = jsonForCount.data.fans.ToString();
                                        break;
                                    }
                                case NavForUserCenterWindow.UserCenterType.Integral:
                                    {
                                        // Integral is the only case that also stores its value in
                                        // a static field.
                                        UserFeng = jsonForCount.data.feng.ToString();
                                        this.NavForUserCenter.NavItemForUserCenterList[index].Count = jsonForCount.data.feng.ToString();
                                        break;
                                    }
                                default:
                                    break;
                            }
                        }
                    }
                }
            }
            catch
            {

            }
            finally
            {
                isLoaded = false;
            }      
        }

        /// <summary>
        /// 导航按钮事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NavForUserCenter_OnNavClick(object sender, NavForUserCenterWindow.UserCenterEventArgs e)
        {
            // Stays null for Attention and Fans, which navigate to a page instance directly, so
            // the shared URI navigation at the end is skipped for them.
            Uri uri = null;
            switch (e.NowNavType)
            {
                case NavForUserCenterWindow.UserCenterType.Tiezi:
                    {
                        uri = new Uri(@"/PC_Pages/UserCenter/PostManagerPageForWindow.xaml", UriKind.Relative);
                        break;
                    }
                case NavForUserCenterWindow.UserCenterType.Collect:
                    {
                        uri = new Uri(@"/WindowViews/UserCenter/UserCollectionPageForWindow.xaml", UriKind.Relative);
                        break;
                    }
                case NavForUserCenterWindow.UserCenterType.Share:
                    {
                        uri = new Uri(@"/WindowViews/UserCenter/UserSharePageForWindow.xaml", UriKind.Relative);
                        break;
                    }
                case NavForUserCenterWindow.UserCenterType.Download:
                    {
                        uri = new Uri(@"/WindowViews/UserCenter/UserDownloadPageForWindow.xaml", UriKind.Relative);
                        break;
                    }
                case NavForUserCenterWindow.UserCenterType.Email:
                    {
                        uri = new Uri(@"/PC_Pages/UserCenter/UserInBoxPageForWindow.xaml", UriKind.Relative);
                        break;
                    }
                case NavForUserCenterWindow.UserCenterType.Attention:
                    {
                        // One page class serves both items, told apart only by the string passed
                        // in: "1" here and "0" for Fans.
                        UserFollowPageForWindow userFollowPage = new UserFollowPageForWindow("1");                                            
                        this.RecommendPageFrame.NavigationService.Navigate(userFollowPage);
                        break;
                    }
                case NavForUserCenterWindow.UserCenterType.Fans:
                    {
                        UserFollowPageForWindow userFollowPage = new UserFollowPageForWindow("0");
                        this.RecommendPageFrame.NavigationService.Navigate(userFollowPage);
                        break;
                    }

                case NavForUserCenterWindow.UserCenterType.Integral:
                    {                        
                        uri = new Uri(@"/PC_Pages/UserCenter/UserIntegralPageForWindow.xaml", UriKind.Relative);
                        break;
                    }
                default:
                    // Unknown types fall back to the post manager page, the same page as Tiezi.
                    uri = new Uri(@"/PC_Pages/UserCenter/PostManagerPageForWindow.xaml", UriKind.Relative);
                    break;
            }
            if (uri != null)
            {
                // Skips navigating when the frame already shows this source, so clicking the
                // active item neither reloads it nor adds a history entry.
                if (this.RecommendPageFrame.NavigationService.CurrentSource != uri)
                {
                    this.RecommendPageFrame.NavigationService.Navigate(uri);
                }
            }
        }

    }
}
