/*
 * Lists the current user's shared articles page by page and shows a no-data text when the list is
 * empty. On load it fetches the first page, then hooks the list's scroll bar to fetch further
 * pages and the main page's MoveToTop event to scroll back up. GetShareList is guarded by isLoad.
 * It requests nextPage for the user id in PublicStatic.NowUserInfo, appends the items, and takes
 * the next page and page count from the response. Clicking an article stores its id in a shared
 * static field and opens a detail page, in the Pad frame when the app runs in Pad mode.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using NorleDex.Common;
using NorleDex.Common.Expand;
using NorleDex.Common.Models.UserCenter;
using NorleDex.Models;

namespace NorleDex.WindowViews.UserCenter
{
    /// <summary>
    /// UserSharePageForWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UserSharePageForWindow : BasePage
    {
        private System.Collections.ObjectModel.ObservableCollection<ItemForUserCenterRecommend> _listForArticle =
            new System.Collections.ObjectModel.ObservableCollection<ItemForUserCenterRecommend>();

        public System.Collections.ObjectModel.ObservableCollection<ItemForUserCenterRecommend> ListForArticle
        {
            get { return _listForArticle; }
            set
            {
                _listForArticle = value;
                OnNotifyPropertyChanged("ListForArticle");
            }
        }

        private bool isLoad = false;
        private int nextPage = 1;
        private int totalPages = 0;
        /// <summary>
        /// Its items are appended when a response is null or empty; the constructor creates it
        /// empty.
        /// </summary>
        private System.Collections.Generic.List<ItemForUserCenterRecommend> list;
        public UserSharePageForWindow()
        {
            this.InitializeComponent();
            this.Loaded += UserSharePageForWindow_Loaded;
            // Hooked in the constructor, before any load, so TxtNoData follows every add or clear
            // of the collection.
            ListForArticle.CollectionChanged += ListForArticle_CollectionChanged;
            list = new System.Collections.Generic.List<ItemForUserCenterRecommend>();
        }

        private void ListForArticle_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Any non-empty count hides the no-data text; an empty collection shows it.
            if (ListForArticle.Count > 0)
            {
                this.TxtNoData.Visibility = Visibility.Collapsed;
                return;
            }
            this.TxtNoData.Visibility = Visibility.Visible;
        }

        private async void UserSharePageForWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The scroll bar is hooked only after the first request completes, so paging starts
            // from the nextPage that response set.
            await GetShareList();
            VisualHelp.GetVerticalScrollBar(ListViewForArticle).ValueChanged += scrollBar_ValueChanged;
            // Skipped when no main page is set, so the page still loads without it.
            if (PublicStatic.MainPageForWindow != null) PublicStatic.MainPageForWindow.MoveToTop += MainPageForWindow_MoveToTop;
        }

        private void MainPageForWindow_MoveToTop(object sender, System.EventArgs e)
        {
            var scrollView = VisualHelp.FindVisualChildByName<ScrollViewer>(ListViewForArticle, "ScrollViewer");
            if (scrollView != null)
            {
                scrollView.ScrollToTop();
            }
        }

        private async void scrollBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            var scrollBar = sender as ScrollBar;
            // Loads the next page when the thumb is within 2 units of the maximum and pages
            // remain; repeated events during a fetch are dropped by isLoad.
            if (scrollBar != null && e.NewValue >= (scrollBar.Maximum - 2) && nextPage <= totalPages)
            {
                await GetShareList();
            }
        }

        private async Task GetShareList()
        {
            try
            {
                if (this.isLoad)
                {
                    return;
                }
                this.isLoad = true;

                // If NowUserInfo is null, this access throws, and the outer catch only clears the
                // flag and hides the indicator. The page size is fixed at 16.
                string jsonStr = await HttpHelp.GetString(string.Format("http://winapi.example/article/userindex?uid={0}&page={1}&page_size=16", PublicStatic.NowUserInfo.uid, nextPage));
                if (jsonStr.IsNotNullOrEmpty())
                {
                    try
                    {
                        var jsonModel = jsonStr.Deserialize<JsonForUserCenterRecommend>();
                        if (jsonModel != null && jsonModel.items != null && jsonModel.items.Count > 0)
                        {
                            if (jsonModel.page != null)
                            {
                                // For example, current 2 of 3 gives nextPage 3; after page 3,
                                // nextPage is 4, which exceeds 3, so scrolling stops loading.
                                nextPage = jsonModel.page.current + 1;
                                totalPages = jsonModel.page.totalPages;
                            }
                            foreach (var item in jsonModel.items)
                            {
                                ListForArticle.Add(item);
                            }
                            this.isLoad = false;
                        }
                        else
                        {
                            // An empty page clears the flag without adding anything.
                            this.isLoad = false;
                        }
                    }
                    catch
                    {
                        // A parse failure shows a toast; the steps after this block still run and
                        // hide the indicator.
                        this.isLoad = false;
                        ToastHelp.ShowPadToast("网络连接出错，请稍后重试", 2);
                    }
                }
                // An empty or null response falls back to the local list rather than leaving the
                // page unchanged, and releases the flag for the next page.
                if (!jsonStr.IsNotNullOrEmpty())
                {
                    foreach (var item in list)
                    {
                        ListForArticle.Add(item);
                    }
                    this.isLoad = false;
                }
                this.BusyForGet.Visibility = System.Windows.Visibility.Collapsed;
            }
            catch
            {
                this.isLoad = false;
                this.BusyForGet.Visibility = System.Windows.Visibility.Collapsed;
            }
            // Runs after every completed or failed request to set TxtNoData from the final count.
            // The early return for a request in flight skips it.
            if (ListForArticle == null || ListForArticle.Count <= 0)
            {
                this.TxtNoData.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                this.TxtNoData.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        private void BtnForArticleDetail_OnClick(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            if (btn != null)
            {
                var model = btn.Tag as ItemForUserCenterRecommend;
                //打开详情
                if (model != null)
                {
                    // The id is the only thing passed on; both detail pages are constructed
                    // without arguments.
                    Models.PublicStatic.NowSelectedArticleId = model.id;
                    // Pad mode, which has no desktop main page, opens the Pad detail page in its
                    // main frame.
                    if (PublicStatic.CurrentAppMode == AppMode.Pad)
                    {
                        PublicStatic.PadModeMainPage.FrameForPage.NavigationService.Navigate(new PageViews.ArticleDetailPage());
                        return;
                    }
                    var detailPage = new ArticleDetailPageForWindow();
                    // When the page is not hosted by a navigation container, NavigationService is
                    // null and the click ends here.
                    if (NavigationService != null)
                    {
                        NavigationService.Navigate(detailPage);
                    }
                }
            }
        }
    }
}
