/*
 * Desktop discussion page. It loads post categories once, then fetches the selected category's
 * posts ten at a time and appends further pages as the list is scrolled to its bottom. Category,
 * order and best-only filter live in fields that every request reads, and a change to any of them
 * reloads from page one. Posting goes through a static delegate that checks login first.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NorleDex.Common;
using NorleDex.Common.Expand;
using NorleDex.Common.Models;
using NorleDex.Common.Models.Bbs;
using NorleDex.Models;

namespace NorleDex.PC_Pages.Bbs
{
    /// <summary>
    /// 桌面模式讨论区：分类、排序（最新、最热、精华）与分页的帖子列表，帖子详情在本页内打开
    /// </summary>
    public partial class BbsMainPageForWindow : System.Windows.Controls.Page
    {
        /// <summary>
        /// Set to the most recently constructed page, and PostPopup likewise points at that page's
        /// ShowPostPopup.
        /// </summary>
        public static BbsMainPageForWindow BbsMainPage;
        public static event EventHandler MoveToTop;
        public static Action PostPopup;

        /// <summary>
        /// Bound once in the constructor; refreshes clear and refill this same collection, so the
        /// binding never changes.
        /// </summary>
        private readonly ObservableCollection<ItemForBbsList> listForBbsList = new ObservableCollection<ItemForBbsList>();
        private string cid;
        private string order = "addtime";
        private string is_best = "0";
        /// <summary>
        /// The next page to request and the server's page count; loading more stops once nextPage
        /// exceeds totalPages.
        /// </summary>
        private int nextPage = 1;
        private int totalPages;
        private bool isLoading;

        public BbsMainPageForWindow()
        {
            InitializeComponent();
            BbsMainPage = this;
            PublicStatic.CurrentPageKey = "BbsMain";
            ListViewForBbs.ItemsSource = listForBbsList;
            PostPopup = ShowPostPopup;
            Loaded += BbsMainPageForWindow_Loaded;
        }

        private async void BbsMainPageForWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribed first, so the category request runs only once even if the page is
            // loaded again.
            Loaded -= BbsMainPageForWindow_Loaded;
            try
            {
                var result = await HttpHelp.GetString("http://winapi.example/V2discuss/getCategoryList");
                if (result.IsNotNullOrEmpty())
                {
                    PublicStatic.PostCategory = result.Deserialize<ObservableCollection<ItemForBbsType>>();
                    lb_PostType.ItemsSource = PublicStatic.PostCategory;
                    // Selecting the first category raises SelectionChanged, which starts the first
                    // post load.
                    lb_PostType.SelectedIndex = 0;
                }
            }
            catch
            {
                ToastHelp.ShowPadToast("网络连接出错，请稍后重试", 2);
            }
        }

        private async Task GetBbsList(bool isRefresh)
        {
            // A call made while another load runs is dropped, even a refresh for a new filter, and
            // nothing loads before a category has set cid.
            if (isLoading || string.IsNullOrEmpty(cid)) return;
            isLoading = true;
            BusyForGet.Visibility = Visibility.Visible;
            try
            {
                if (isRefresh) nextPage = 1;
                var result = await HttpHelp.GetString(string.Format("http://winapi.example/V2discuss/getlist?order={0}&cid={1}&is_best={2}&page={3}&page_size=10",
                    order, cid, is_best, nextPage));
                if (result.IsNotNullOrEmpty())
                {
                    var list = result.Deserialize<JsonForBbsList>();
                    // The list is cleared only after a non-empty response, so a failed refresh
                    // keeps the old posts.
                    if (isRefresh) listForBbsList.Clear();
                    if (list.page != null)
                    {
                        // Example: a response with current 3 and totalPages 5 sets nextPage to 4.
                        // Scrolling then loads pages 4 and 5, after which nextPage 6 stops further
                        // loads.
                        nextPage = list.page.current + 1;
                        totalPages = list.page.totalPages;
                    }
                    if (list.items != null)
                    {
                        foreach (var item in list.items)
                        {
                            listForBbsList.Add(item);
                        }
                    }
                }
            }
            catch
            {
            }
            finally
            {
                // Reset in finally, so errors, which are otherwise ignored here, never leave
                // loading stuck.
                isLoading = false;
                BusyForGet.Visibility = Visibility.Collapsed;
            }
        }

        private async void lb_PostType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var item = lb_PostType.SelectedItem as ItemForBbsType;
            if (item != null)
            {
                cid = item.id;
                await GetBbsList(true);
            }
        }

        private async void Order_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var postOrder = (PostOrder)Enum.Parse(typeof(PostOrder), (string)(sender as TextBlock).Tag);
            // Hot sorts by reply count, and Best keeps time order but asks for best posts only.
            order = postOrder == PostOrder.Hot ? "reply_count" : "addtime";
            is_best = postOrder == PostOrder.Best ? "1" : "0";
            await GetBbsList(true);
        }

        private async void ListViewForBbs_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Loads more only when the list scrolls down to within 2 pixels of the bottom and
            // pages remain.
            if (e.VerticalChange > 0 && e.VerticalOffset + e.ViewportHeight >= e.ExtentHeight - 2 && nextPage <= totalPages)
            {
                await GetBbsList(false);
            }
        }

        private async void BtnForPraise_Click(object sender, RoutedEventArgs e)
        {
            var item = (sender as Button).Tag as ItemForBbsList;
            try
            {
                var result = await HttpHelp.GetString(string.Format("http://winapi.example/V2discuss/addPraise?discuss_id={0}", item._id));
                var reply = result.Deserialize<BaseModelForJson>();
                // Updates the bound item in place instead of reloading; the server's message is
                // shown whatever the code is.
                if (reply.code == 1)
                {
                    item.is_praise = 1;
                    item.praise++;
                }
                ToastHelp.ShowPadToast(reply.msg, 2);
            }
            catch
            {
                ToastHelp.ShowPadToast("网络连接出错，请稍后重试", 2);
            }
        }

        private void BtnForDetails_Click(object sender, RoutedEventArgs e)
        {
            var item = (sender as Button).Tag as ItemForBbsList;
            FrameForDetails.Visibility = Visibility.Visible;
            FrameForDetails.Navigate(new BBSDetailsPageForWindow(item._id));
        }

        private void img_BackButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            FrameForDetails.Content = null;
            FrameForDetails.Visibility = Visibility.Collapsed;
            area_PostType.Visibility = Visibility.Visible;
            img_BackButton.Visibility = Visibility.Collapsed;
            BorderLine.Visibility = Visibility.Collapsed;
            //详情页固定了高度，返回时恢复自动高度
            TagPopup.Height = double.NaN;
        }

        private void BtnPost_Click(object sender, RoutedEventArgs e)
        {
            PostPopup();
        }

        /// <summary>
        /// Requires login: logged-in users get the desktop post toast, and other users get the
        /// desktop main page's login window.
        /// </summary>
        private void ShowPostPopup()
        {
            if (PublicStatic.NowCommonInfo.IsLogined)
            {
                ToastHelp.ShowDesktopPostToast();
            }
            else
            {
                PublicStatic.DesktopModeMainPage.ShowUserLoginWindow();
            }
        }
    }
}
