/*
 * Shows one category's forum posts in a horizontally scrolling list and loads them page by page
 * from a web service. The constructor takes the category id, wires the like, profile and detail
 * commands, and subscribes to the main page's static sort-order event. The first page loads on
 * Loaded, and further pages load when the horizontal scroll bar nears its end. GetBbsList is the
 * only fetch path. It reads the shared order, is_best and nextPage fields, advances nextPage from
 * the server's paging info, and appends posts to ListForBbsList, which the view reaches through
 * DataContext.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Windows.Data.Json;
using NorleDex.Common;
using NorleDex.Common.Expand;
using NorleDex.Common.Models.Bbs;
using NorleDex.Models;
using NorleDex.PC_Pages.Bbs;
using NorleDex.Pad_Pages.UserCenter;

namespace NorleDex.Pad_Pages.Bbs
{
    /// <summary>
    /// 社区帖子列表界面
    /// </summary>
    public partial class BbsListPage : Page, INotifyPropertyChanged
    {
        /// <summary>
        /// Bound list of posts. A refresh clears this collection in place instead of replacing it,
        /// so the binding keeps the same instance.
        /// </summary>
        private ObservableCollection<ItemForBbsList> _listForBbsList = new ObservableCollection<ItemForBbsList>();

        /// <summary>
        /// Busy flag for GetBbsList. While a fetch runs, any further call returns at once, so
        /// scroll events that fire in quick succession don't request the same page twice.
        /// </summary>
        private bool isLoaded;
        /// <summary>
        /// Page to request next. It starts at 1 and, after each successful fetch, becomes the
        /// server's current page plus one.
        /// </summary>
        private int nextPage = 1;
        /// <summary>
        /// Total pages reported by the server. It stays 0 until the first fetch returns paging
        /// info, so scrolling can't load more before then.
        /// </summary>
        private int totalPages;
        private string cid;
        
        /// <summary>
        /// Sent as the order and is_best query values. The defaults match the newest sort.
        /// </summary>
        private string order = "addtime";
        private string is_best = "0";

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnNotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public BbsListPage(string cid)
        {
            InitializeComponent();

            PublicStatic.PadModeMainPage.SetNavControlMenuType(Controls.NavControlForPage.MenuType.BtnForCommunity);

            this.cid = cid;
            // The XAML binds to the page itself, so ListForBbsList and the three commands resolve
            // from it.
            this.DataContext = this;

            PraiseCommand = new DelegateCommand(Praise);
            ViewUserInfoCommand = new DelegateCommand(ViewUserInfo);
            ViewBbsDetailsCommand = new DelegateCommand(ViewBbsDetails);

            this.Loaded += BbsListPage_Loaded;
            this.Unloaded += BbsListPage_Unloaded;
            this.SizeChanged += BbsListPage_SizeChanged;
        }

        /// <summary>
        /// Keeps the list as tall as the page. Zero heights, as before the page is laid out, are
        /// ignored.
        /// </summary>
        private void BbsListPage_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (e.NewSize.Height > 0)
            {
                if (e.NewSize.Height != ListViewForUserInBox.Height)
                {
                    ListViewForUserInBox.Height = e.NewSize.Height;
                }
            }
        }

        /// <summary>
        /// A page that leaves stops listening to the sort labels; Loaded listens again.
        /// </summary>
        private void BbsListPage_Unloaded(object sender, RoutedEventArgs e)
        {
            BbsMainPage.PostOrderChanged -= BbsMainPage_PostOrderChanged;
        }

        private async void BbsListPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Static event raised by BbsMainPage when one of its sort labels is tapped.
            BbsMainPage.PostOrderChanged += BbsMainPage_PostOrderChanged;
            // Paging follows the horizontal scroll bar because the list scrolls sideways. If no
            // bar is found, only the first page ever loads.
            var scrollBar = VisualHelp.GetHorizontalScrollBar(ListViewForUserInBox);
            if (scrollBar != null)
            {
                scrollBar.ValueChanged += scrollBar_ValueChanged;
            }

            // Only the first Loaded fetches. A page shown again with posts already in it keeps
            // them.
            if (ListForBbsList.Count <= 0)
            {
                await GetBbsList(true, nextPage);
            }
        }

        private async void scrollBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            var scrollBar = sender as ScrollBar;

            // Being within 2 units of Maximum counts as the end. Example: after page 3 of 5
            // returns, nextPage is 4 and totalPages is 5, so reaching the end requests page 4.
            // After page 5, nextPage is 6 and nothing more is fetched.
            if (scrollBar != null && e.NewValue >= scrollBar.Maximum - 2)
            {
                //如果是底部滑动
                if (nextPage <= totalPages)
                {
                    await GetBbsList(false, nextPage);
                }
            }
        }

        private async void BbsMainPage_PostOrderChanged(PostOrderChangedArgs e)
        {
            // A fetch still running finishes first, so the refresh below is not dropped and its
            // paging is not overwritten by the older sort.
            while (isLoaded)
            {
                await Task.Delay(50);
            }
            // Reset first so the best-only filter from an earlier Best choice doesn't carry into
            // New or Hot.
            is_best = "0";

            switch (e.OrderId)
            {
                // Every choice restarts at page 1 as a refresh, so the list is replaced rather
                // than appended to.
                case PostOrder.New:
                    nextPage = 1;
                    order = "addtime";
                    await GetBbsList(true, nextPage);
                    break;
                case PostOrder.Hot:
                    nextPage = 1;
                    order = "reply_count";
                    await GetBbsList(true, nextPage);
                    break;
                case PostOrder.Best:
                    nextPage = 1;
                    order = "addtime";
                    // Best keeps the newest sort but asks only for posts flagged as best.
                    is_best = "1";
                    await GetBbsList(true, nextPage);
                    break;
            }
        }

        #region 命令列表

        public ObservableCollection<ItemForBbsList> ListForBbsList
        {
            get { return _listForBbsList; }
            set
            {
                _listForBbsList = value;
                OnNotifyPropertyChanged();
            }
        }

        public DelegateCommand PraiseCommand { get; set; }
        public DelegateCommand ViewUserInfoCommand { get; set; }
        public DelegateCommand ViewBbsDetailsCommand { get; set; }

        #endregion

        #region 点赞

        private async void Praise(object obj)
        {
            var item = obj as ItemForBbsList;
            if (item != null)
            {
                try
                {
                    var result = await HttpHelp.GetString(string.Format("http://winapi.example/V2discuss/addPraise?discuss_id={0}", item._id));
                    if (result.IsNotNullOrEmpty())
                    {
                        var jRoot = JsonObject.Parse(result);
                        // A code of 1 means the like was recorded. The item is then updated
                        // locally so the bound count rises without a reload. The server's message
                        // is toasted whatever the code.
                        if (jRoot.GetNamedNumber("code") == 1)
                        {
                            item.is_praise = 1;
                            item.praise++;
                        }
                        ToastHelp.ShowPadToast(jRoot.GetNamedString("msg"), 2);
                    }
                }
                catch { }
            }
        }

        #endregion

        #region 浏览用户详情

        private void ViewUserInfo(object obj)
        {
            var item = obj as ItemForBbsList;
            if (item != null)
            {
                DebugHelper.PrintMsgInConsole("点击用户详情," + item.username);
                // Opens the author's profile in the pad main frame, not in the community page's
                // inner frame.
                PublicStatic.PadModeMainPage.FrameForPage.NavigationService.Navigate(new PersonCenterPage(item.uid.ToString()));
            }
        }

        #endregion

        #region 进入帖子详情界面

        private void ViewBbsDetails(object obj)
        {
            var item = obj as ItemForBbsList;
            if (item != null)
            {
                // Opens the post inside BbsMainPage's inner frame, so the category tiles and sort
                // labels stay on screen.
                BbsMainPage.BbsPageFrame.NavigationService.Navigate(new BBSDetailsPage(item._id));
            }
        }

        #endregion

        #region 获取帖子列表
        /// <summary>
        /// 获取帖子列表
        /// </summary>
        /// <param name="isRefresh">是否刷新</param>
        /// <param name="pageIndex">请求页数</param>
        private async Task GetBbsList(bool isRefresh, int pageIndex)
        {
            // Does nothing while another fetch is running or when no category id was given; the
            // check stays outside the try so that the finally below belongs to the running fetch.
            if (isLoaded || string.IsNullOrEmpty(cid)) return;
            isLoaded = true;
            try
            {
                BusyForGet.Visibility = Visibility.Visible;

                // Asks for ten posts per page. pageIndex comes from the caller, and every caller
                // passes nextPage.
                var result = await HttpHelp.GetString(string.Format("http://winapi.example/V2discuss/getlist?order={0}&cid={1}&is_best={2}&page={3}&page_size=10",
                    order, cid, is_best, pageIndex));
                if (result.IsNotNullOrEmpty())
                {
                    var user = result.Deserialize<JsonForBbsList>();
                    // An empty or failed response leaves the list and the paging fields untouched,
                    // including on a refresh.
                    if (user != null && user.items != null && user.items.Count > 0)
                    {
                        // On a refresh, old posts are cleared only here, once new ones have
                        // arrived.
                        if(isRefresh) ListForBbsList.Clear();
                        if (user.page != null)
                        {
                            // For example, a response for page 2 sets nextPage to 3.
                            nextPage = user.page.current + 1;
                            totalPages = user.page.totalPages;
                        }
                        foreach (var item in user.items)
                        {
                            ListForBbsList.Add(item);
                        }
                    }
                }
            }
            catch { }
            finally
            {
                // Always reset, even after an exception, so later fetches aren't blocked and the
                // busy indicator hides.
                isLoaded = false;
                BusyForGet.Visibility = Visibility.Collapsed;
            }
        }
        #endregion
    }
}
