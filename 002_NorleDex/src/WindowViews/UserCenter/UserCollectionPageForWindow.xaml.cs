/*
 * Shows the signed-in user's saved items in two tabs, app articles and forum posts, each held in
 * an observable list bound to its own list view. GetCollectList and GetBbsList each fetch a tab's
 * next page, append the returned items, and move that tab's cursor and total to the server's page
 * info. On Loaded the first article page is fetched and both list views' scroll bars are hooked,
 * so reaching the bottom of a list asks for more. tbtn_Checked swaps the visible list and loads a
 * tab's first page while its list is empty. Delete buttons drop a row only when the server answers
 * with the expected code, and detail buttons navigate to the article or post page.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using NorleDex.Common;
using NorleDex.Common.Expand;
using NorleDex.Common.Models;
using NorleDex.Common.Models.Bbs;
using NorleDex.Common.Models.UserCenter;
using NorleDex.Controls;
using NorleDex.Models;
using NorleDex.PC_Pages.UserCenter;

namespace NorleDex.WindowViews.UserCenter
{
    /// <summary>
    /// 我的收藏
    /// </summary>
    public partial class UserCollectionPageForWindow : BasePage
    {
        private ObservableCollection<ItemForUserCenterCollection> _listForArticle = new ObservableCollection<ItemForUserCenterCollection>();
        /// <summary>
        /// The setter raises the change notification so bindings follow a replaced collection; the
        /// loaders and the delete handler otherwise add and remove rows in place, and the
        /// collection reports those changes itself.
        /// </summary>
        public ObservableCollection<ItemForUserCenterCollection> ListForArticle
        {
            get { return _listForArticle; }
            set
            {
                _listForArticle = value;
                OnNotifyPropertyChanged("ListForArticle");
            }
        }

        private ObservableCollection<ItemForBbsList> _listForBbsList = new ObservableCollection<ItemForBbsList>();
        /// <summary>
        /// Post-tab counterpart of ListForArticle: filled by GetBbsList and trimmed by
        /// btn_PostDelete_Click.
        /// </summary>
        public ObservableCollection<ItemForBbsList> ListForBbsList
        {
            get { return _listForBbsList; }
            set
            {
                _listForBbsList = value;
                OnNotifyPropertyChanged("ListForBbsList");
            }
        }

        /// <summary>
        /// Busy flag of the app tab. While a GetCollectList call is in flight, another one returns
        /// at once, so a scroll event during a request cannot issue a second page request.
        /// </summary>
        private bool isLoaded;
        /// <summary>
        /// Page cursor of the app tab. tbtn_Checked resets it to 1 when the tab's list is empty,
        /// and each successful load sets it to the server's current page plus one.
        /// </summary>
        private int nextPage = 1;
        /// <summary>
        /// Last page number the server reported for the app tab. Scroll loading only runs while
        /// nextPage &lt;= totalPages, so it stays 0 and blocks scroll loading until a load succeeds
        /// with page info.
        /// </summary>
        private int totalPages;
        //帖子收藏列表的加载状态与页数
        private bool isLoadedForBbsList;
        private int nextPageForBbsList = 1;
        /// <summary>
        /// Same roles as isLoaded, nextPage and totalPages, kept separate so paging one tab never
        /// moves the other's cursor.
        /// </summary>
        private int totalPagesForBbsList;

        public UserCollectionPageForWindow()
        {
            InitializeComponent();
            // Loading and event hookup wait for the Loaded handler rather than running in the
            // constructor.
            Loaded += UserCollectionPageForWindow_Loaded;
        }

        //初始化
        private async void UserCollectionPageForWindow_Loaded(object sender, RoutedEventArgs e)
        {
            //初次加载
            await GetCollectList(true);
            // If a scroll bar cannot be found, that list is never extended by scrolling and keeps
            // only its first page.
            ScrollBar scrollBar = VisualHelp.GetVerticalScrollBar(ListViewForArticle);
            if (scrollBar != null)
            {
                scrollBar.ValueChanged += scrollBar_ValueChanged;
            }

            // 获取ScrollBar的引用
            var verticalScrollBar2 = VisualHelp.GetVerticalScrollBar(ListViewForBbsList);
            // 注册滚动事件
            if (verticalScrollBar2 != null)
            {
                verticalScrollBar2.ValueChanged += scrollBar2_ValueChanged;
            }

            if (PublicStatic.MainPageForWindow != null)
            {
                // The main page's MoveToTop request scrolls only the article list view.
                PublicStatic.MainPageForWindow.MoveToTop += MainPageForWindow_MoveToTop;
            }
        }

        //回到顶部
        private void MainPageForWindow_MoveToTop(object sender, EventArgs e)
        {
            // Looks for a descendant ScrollViewer named "ScrollViewer" inside the article list; if
            // none is found the request is ignored.
            ScrollViewer scrollViewer = VisualHelp.FindVisualChildByName<ScrollViewer>(ListViewForArticle, "ScrollViewer");
            if (scrollViewer != null)
            {
                scrollViewer.ScrollToTop();
            }
        }

        //滚动加载
        private async void scrollBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            ScrollBar scrollBar = sender as ScrollBar;
            if (scrollBar != null)
            {
                // Fires within 2 units of the end. With Maximum 500, a value of 498 triggers a
                // load and 497.5 does not. The event repeats while the user drags near the bottom,
                // and GetCollectList's busy flag drops the overlapping calls.
                if (e.NewValue >= scrollBar.Maximum - 2)
                {
                    if (nextPage <= totalPages)
                    {
                        await GetCollectList(false);
                    }
                }
            }
        }

        // 定义滚动事件处理程序
        private async void scrollBar2_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            ScrollBar scrollBar = sender as ScrollBar;
            if (scrollBar != null)
            {
                // Same bottom-of-list test as the article list, at a 2-unit margin.
                if (e.NewValue >= scrollBar.Maximum - 2)
                {
                    // The post tab keeps its own page cursor and total.
                    if (nextPageForBbsList <= totalPagesForBbsList)
                    {
                        await GetBbsList(false);
                    }
                }
            }
        }

        //获取APP收藏
        private async Task GetCollectList(bool isRefresh)
        {
            // The isLoaded check sits outside the try, so an early return leaves the running
            // request's flag and busy indicator to its own finally.
            if (isLoaded)
            {
                return;
            }
            // Set before the first await, so a scroll event raised while the request is pending
            // sees the flag and returns.
            isLoaded = true;
            try
            {
                if (BusyForGet != null)
                {
                    BusyForGet.Visibility = Visibility.Visible;
                }
                // Requests page nextPage with 16 items for the current user's uid.
                string getString = await HttpHelp.GetString("http://winapi.example/articlefav/getlist?uid=" + PublicStatic.NowUserInfo.uid + "&page=" + nextPage + "&page_size=" + 16);
                if (getString.IsNotNullOrEmpty())
                {
                    JsonForUserCenterCollection jsonResult = getString.Deserialize<JsonForUserCenterCollection>();
                    // An empty, unparsable or item-less reply leaves the list and the cursor
                    // unchanged, so the next scroll asks for the same page again.
                    if (jsonResult != null && jsonResult.items != null && jsonResult.items.Count > 0)
                    {
                        if (jsonResult.page != null)
                        {
                            // The cursor follows the server's current page rather than a local
                            // count. A reply with current 2 and totalPages 5 sets nextPage to 3,
                            // and scrolling keeps loading until page 5 makes nextPage 6.
                            nextPage = jsonResult.page.current + 1;
                            totalPages = jsonResult.page.totalPages;
                        }
                        // Items go after the existing rows, because this method never clears the
                        // list; tbtn_Checked only asks for page one while the list is empty.
                        foreach (ItemForUserCenterCollection itemForUserCenterCollection in jsonResult.items)
                        {
                            ListForArticle.Add(itemForUserCenterCollection);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure, from the request or from parsing, shows a toast. The finally still
                // releases the busy flag.
                ToastHelp.ShowPadToast("网络或数据异常，请稍后重试", 2);
            }
            finally
            {
                // Resetting here, on success and failure alike, lets a later scroll retry after an
                // error.
                isLoaded = false;
                BusyForGet.Visibility = Visibility.Hidden;
            }
        }

        //获取帖子收藏
        private async Task GetBbsList(bool isRefresh)
        {
            if (isLoadedForBbsList)
            {
                return;
            }
            // Same busy-flag guard as GetCollectList, for the post tab; the post request asks for
            // 10 items per page.
            isLoadedForBbsList = true;
            try
            {
                BusyForGet.Visibility = Visibility.Visible;
                string getString = await HttpHelp.GetString($"http://winapi.example/V2discuss/getFavoriteList?page={nextPageForBbsList}&page_size=10");
                if (getString.IsNotNullOrEmpty())
                {
                    JsonForMyBbsList jsonResult = getString.Deserialize<JsonForMyBbsList>();
                    // The reply must carry code 1 and at least one item; otherwise the rows and
                    // the cursor stay as they are.
                    if (jsonResult != null && jsonResult.code == 1 && jsonResult.data.items != null && jsonResult.data.items.Count > 0)
                    {
                        if (isRefresh)
                        {
                            // On a refresh the old rows are dropped only once a usable reply has
                            // arrived, so a failed refresh keeps what was shown.
                            ListForBbsList.Clear();
                        }
                        if (jsonResult.data.page != null)
                        {
                            // A reply with current 1 and totalPages 3 gives nextPageForBbsList 2,
                            // and scroll loading stops once it passes 3.
                            nextPageForBbsList = jsonResult.data.page.current + 1;
                            totalPagesForBbsList = jsonResult.data.page.totalPages;
                        }
                        foreach (ItemForBbsList itemForBbsList in jsonResult.data.items)
                        {
                            ListForBbsList.Add(itemForBbsList);
                        }
                    }
                }
            }
            catch (Exception e)
            {
            }
            finally
            {
                isLoadedForBbsList = false;
                BusyForGet.Visibility = Visibility.Hidden;
            }
        }

        //收藏应用详细
        private void BtnForArticleDetail_OnClick(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            if (button != null)
            {
                ItemForUserCenterCollection selectedItem = button.Tag as ItemForUserCenterCollection;
                if (selectedItem != null)
                {
                    // The chosen article id goes through the shared NowSelectedArticleId field and
                    // is set before the detail page is created.
                    PublicStatic.NowSelectedArticleId = selectedItem.id;
                    ArticleDetailPageForWindow page = new ArticleDetailPageForWindow();
                    // Uses this page's own NavigationService; when the page is not hosted by a
                    // navigator it is null and the click does nothing.
                    if (NavigationService != null)
                    {
                        NavigationService.Navigate(page);
                    }
                }
            }
        }

        //删除APP收藏
        private async void BtnForDelete_OnClick(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            if (button != null)
            {
                ItemForUserCenterCollection seletedItem = button.Tag as ItemForUserCenterCollection;
                if (seletedItem != null)
                {
                    try
                    {
                        // Sends the favourite's id to the delete endpoint. The row stays unless
                        // the reply's code is the string "1", and a reply with another code gives
                        // no message.
                        var getHttpResult = await HttpHelp.GetString("http://winapi.example/articlefav/del?id="+seletedItem.id);
                        if (getHttpResult.IsNotNullOrEmpty())
                        {
                            HttpResult resultInfo = getHttpResult.Deserialize<HttpResult>();
                            if (resultInfo.code == "1")
                            {
                                ListForArticle.Remove(seletedItem);
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        ToastHelp.ShowPadToast("网络连接出错，请稍后重试", 2); 
                    }
                }
            }
        }

        //删除BBS收藏
        private async void btn_PostDelete_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            if (button != null)
            {
                ItemForBbsList seletedItem = button.Tag as ItemForBbsList;
                if (seletedItem != null)
                {
                    try
                    {
                        // Removes the post from favourites by its _id.
                        var getString = await HttpHelp.GetString("http://winapi.example/discuss/discussFavorite?discuss_id=" + seletedItem._id);
                        if (getString.IsNotNullOrEmpty())
                        {
                            HttpResult httpResult = getString.Deserialize<HttpResult>();
                            // Code "97" removes the row locally; any other code leaves the row and
                            // shows the server's msg in a toast.
                            if (httpResult.code == "97")
                            {
                                ListForBbsList.Remove(seletedItem);
                            }
                            else
                            {
                                ToastHelp.ShowPadToast(httpResult.msg, 2);
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        ToastHelp.ShowPadToast("网络连接出错，请稍后重试", 2); 
                    }
                }
            }
        }

        private void btn_PostDetails_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            if (button != null)
            {
                ItemForBbsList seletedItem = button.Tag as ItemForBbsList;
                if (seletedItem != null)
                {
                    Common.DebugHelper.PrintMsgInConsole("点击帖子详情,"+seletedItem._id);
                    // Unlike the article details, this goes through the shared UserCenterFrame,
                    // and the post id is passed to the details page's constructor.
                    UserCenterPageForWindow.UserCenterFrame.NavigationService.Navigate(new BBSDetailsPageForWindow_UserC(seletedItem._id));
                }
            }
        }

        /// <summary>
        /// Picks the tab by the toggle button's Name; other names fall through with no effect.
        /// </summary>
        private async void tbtn_Checked(object sender, RoutedEventArgs e)
        {
            ToggleButton tbtn = sender as ToggleButton;
            if (tbtn != null)
            {
                switch (tbtn.Name)
                {
                    case "tbtn_App":
                        if (ListViewForBbsList != null)
                        {
                            ListViewForBbsList.Visibility = Visibility.Hidden;
                            ListViewForArticle.Visibility = Visibility.Visible;
                        }
                        // A tab's data is fetched only while its list is empty, from page one.
                        // Switching back does not refresh rows that are already shown.
                        if (ListForArticle.Count <= 0)
                        {
                            nextPage = 1;
                            await GetCollectList(true);
                        }
                        break;
                    case "tbtn_Post":
                        ListViewForArticle.Visibility = Visibility.Hidden;
                        ListViewForBbsList.Visibility = Visibility.Visible;
                        if (ListForBbsList.Count <= 0)
                        {
                            // GetBbsList(true) also clears the list on success, so the post tab
                            // starts from page one.
                            nextPageForBbsList = 1;
                            await GetBbsList(true);
                        }
                        break;
                }
            }
        }
    }
}
