/*
 * Runs two horizontally scrolling paged lists, one of user-recommended articles and one of
 * recommended install history, with the same loading scheme. The first page is fetched on Loaded,
 * and further pages are fetched as the horizontal scroll bar nears its end. An isLoad flag blocks
 * overlapping requests, and nextPage and totalPages are taken from each response's page header.
 * The article list also toggles praise and opens an article's detail page through two commands.
 * The history list copies the chosen app into shared static state and navigates to the recommend
 * page.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls.Primitives;
using Windows.Data.Json;
using NorleDex.Common;
using NorleDex.Common.Expand;
using NorleDex.Common.Models.PersonRecommend;
using NorleDex.Controls;
using NorleDex.Models;

namespace NorleDex.PageViews
{
    /// <summary>
    /// 个人推荐文章列表页面
    /// </summary>
    public partial class ArticleListPage
    {
        #region 配置属性

        /// <summary>
        /// 文章资源列表
        /// </summary>
        private ObservableCollection<ItemForPersonRecommend> _listForArticle =
            new ObservableCollection<ItemForPersonRecommend>();

        /// <summary>
        /// 文章资源列表
        /// </summary>
        public ObservableCollection<ItemForPersonRecommend> ListForArticle
        {
            get { return _listForArticle; }
            set
            {
                _listForArticle = value;
                OnNotifyPropertyChanged("ListForArticle");
            }
        }

        /// <summary>
        /// 点赞命令
        /// </summary>
        public DelegateCommand PraiseCommand { get; set; }

        /// <summary>
        /// 查看详情命令
        /// </summary>
        public DelegateCommand ViewDetailsCommand { get; set; }

        /// <summary>
        /// 下一页
        /// </summary>
        private int nextPage = 1;

        /// <summary>
        /// 是否加载
        /// </summary>
        private bool isLoad;

        /// <summary>
        /// 总页数
        /// </summary>
        private int totalPages;

        #endregion

        #region 基本方法

        /// <summary>
        /// 初始化一个新的实例
        /// </summary>
        public ArticleListPage()
        {
            InitializeComponent();

            PublicStatic.PadModeMainPage.SetNavControlMenuType(NavControlForPage.MenuType.BtnForRecommend);
            PublicStatic.CurrentPageKey = "AppUserRecommend";

            // Each command receives an item as its parameter, and Praise and ViewDetails ignore
            // anything that is not an ItemForPersonRecommend.
            PraiseCommand = new DelegateCommand(Praise);

            ViewDetailsCommand = new DelegateCommand(ViewDetails);

            Loaded += ArticleListPage_Loaded;
        }

        /// <summary>
        /// 查看详情事件
        /// </summary>
        private void ViewDetails(object obj)
        {
            var item = obj as ItemForPersonRecommend;
            if (item != null)
            {
                // The article id is stored in shared static state before the detail page is
                // created and navigated to. The selection is then cleared so the same article can
                // be opened again.
                PublicStatic.NowSelectedArticleId = item.id;
                var detailPage = new ArticleDetailPage();
                PublicStatic.PadModeMainPage.FrameForPage.NavigationService.Navigate(detailPage);
                ListViewForArticle.SelectedItem = null;
            }
        }

        /// <summary>
        /// 点赞
        /// </summary>
        private async void Praise(object obj)
        {
            var item = obj as ItemForPersonRecommend;
            if (item != null)
            {
                // Any exception, whether from the request, the JSON parsing, a missing field or a
                // non-numeric count, is swallowed here, and then no toast is shown.
                try
                {
                    var str =
                        await HttpHelp.GetString(string.Format("http://winapi.example/articleheat/addheat?id={0}",
                            item.id));
                    if (str.IsNotNullOrEmpty())
                    {
                        var jsonObject = JsonObject.Parse(str);
                        var code = jsonObject.GetNamedNumber("code");
                        // The server answers with a code. A code of 1 means the praise was added,
                        // so the flag is set and the count string rises by one ("7" becomes "8").
                        // A code of 2 means it was removed, so the flag is cleared and the count
                        // drops by one. Any other code changes nothing, but the server message is
                        // still shown as a toast.
                        if (code == 1)
                        {
                            item.is_praise = 1;
                            item.top_count = (Convert.ToInt32(item.top_count) + 1).ToString();
                        }
                        else if (code == 2)
                        {
                            item.is_praise = 0;
                            item.top_count = (Convert.ToInt32(item.top_count) - 1).ToString();
                        }
                        ToastHelp.ShowPadToast(jsonObject.GetNamedString("msg"), 2);
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// 页面加载完毕
        /// </summary>
        private async void ArticleListPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Only an empty list triggers the first-page fetch, with isRefresh true. The scroll
            // hook is attached only after that fetch completes.
            if (ListForArticle.Count <= 0)
                await GetData(true, nextPage);

            // Paging follows the list's horizontal scroll bar. If none is found, only the first
            // page is ever loaded.
            var scrollBar = ListViewForArticle.GetHorizontalScrollBar();
            if (scrollBar != null) scrollBar.ValueChanged += scrollBar_ValueChanged;
        }

        /// <summary>
        /// 滚动条滚动时
        /// </summary>
        private async void scrollBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            var scrollBar = sender as ScrollBar;
            if (scrollBar != null)
            {
                // Loads the next page when the value is within 2 units of Maximum and pages
                // remain. For example, a response with current 3 and totalPages 5 sets nextPage to
                // 4. Loading continues through page 5, after which nextPage is 6, which exceeds 5,
                // so scrolling stops loading. totalPages stays 0 until a page header arrives, so
                // nextPage 1 fails the check before that.
                if ((e.NewValue >= scrollBar.Maximum - 2) && nextPage <= totalPages)
                {
                    await GetData(false, nextPage);
                }
            }
        }

        /// <summary>
        /// 当前页面获取数据
        /// </summary>
        private async Task GetData(bool isRefresh, int pageIndex)
        {
            try
            {
                // The check and set of isLoad guard against overlapping loads from bursts of
                // scroll events. The flag is reset on every exit path below so a later scroll can
                // load again.
                if (isLoad) return;
                isLoad = true;
                PublicStatic.PadModeMainPage.BusyForGet.Visibility = Visibility.Visible;
                var str =
                    await HttpHelp.GetString(string.Format("http://winapi.example/article/index?page={0}&page_size=10",
                        pageIndex));
                if (str.IsNotNullOrEmpty())
                {
                    try
                    {
                        var apps = str.Deserialize<JsonForPersonRecommend>();
                        // A refresh clears the list only once a non-empty page has arrived, so a
                        // failed or empty refresh keeps the items already shown.
                        if (apps != null && apps.items != null && apps.items.Count > 0)
                        {
                            if (isRefresh) ListForArticle.Clear();
                            if (apps.page != null)
                            {
                                // Paging state advances only when the response carries a page
                                // header. Without one, nextPage is unchanged and the same page
                                // would be requested again.
                                nextPage = apps.page.current + 1;
                                totalPages = apps.page.totalPages;
                            }
                            foreach (var itemApp in apps.items)
                            {
                                ListForArticle.Add(itemApp);
                            }
                            isLoad = false;
                        }
                        else isLoad = false;
                    }
                    catch
                    {
                        isLoad = false;
                        PublicStatic.PadModeMainPage.BusyForGet.Visibility = Visibility.Collapsed;
                    }
                }
                // An empty response string also ends here, so isLoad is reset for later scroll
                // loads.
                isLoad = false;
                PublicStatic.PadModeMainPage.BusyForGet.Visibility = Visibility.Collapsed;
            }
            catch
            {
                isLoad = false;
                PublicStatic.PadModeMainPage.BusyForGet.Visibility = Visibility.Collapsed;
            }
        }

        #endregion
    }

    /// <summary>
    /// 推荐的安装历史页面
    /// </summary>
    public partial class DownloadAppsForRecommendPage
    {
        #region 配置属性

        /// <summary>
        /// 应用资源列表
        /// </summary>
        private ObservableCollection<Common.Models.UserCenter.ItemForDownLoad> _listForApp =
            new ObservableCollection<Common.Models.UserCenter.ItemForDownLoad>();

        /// <summary>
        /// 应用资源列表
        /// </summary>
        public ObservableCollection<Common.Models.UserCenter.ItemForDownLoad> ListForApp
        {
            get { return _listForApp; }
            set
            {
                _listForApp = value;
                OnNotifyPropertyChanged("ListForApp");
            }
        }

        /// <summary>
        /// 下一页
        /// </summary>
        private int nextPage = 1;

        /// <summary>
        /// 是否加载
        /// </summary>
        private bool isLoad;

        /// <summary>
        /// 总页数
        /// </summary>
        private int totalPages;

        #endregion

        #region 基本方法

        /// <summary>
        /// 初始化一个新的实例
        /// </summary>
        public DownloadAppsForRecommendPage()
        {
            // Unlike the article list, this constructor sets no navigation menu state or page key.
            // It only wires the Loaded handler.
            InitializeComponent();

            Loaded += DownloadAppsForRecommendPage_Loaded;
        }

        /// <summary>
        /// 页面加载完毕
        /// </summary>
        private async void DownloadAppsForRecommendPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Uses the same scheme as the article list: the first page is fetched only while the
            // list is empty, and scroll-driven paging is attached afterwards.
            if (ListForApp.Count <= 0)
                await GetData(true, nextPage);

            var scrollBar = ListViewForApp.GetHorizontalScrollBar();
            if (scrollBar != null) scrollBar.ValueChanged += scrollBar_ValueChanged;
        }

        /// <summary>
        /// 滚动条滚动时
        /// </summary>
        private async void scrollBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            var scrollBar = sender as ScrollBar;
            if (scrollBar != null)
            {
                // The same threshold and page bound as the article list apply here, with nextPage
                // and totalPages kept per page instance.
                if ((e.NewValue >= scrollBar.Maximum - 2) && nextPage <= totalPages)
                {
                    await GetData(false, nextPage);
                }
            }
        }

        /// <summary>
        /// 当前页面获取数据
        /// </summary>
        private async Task GetData(bool isRefresh, int pageIndex)
        {
            try
            {
                if (isLoad) return;
                isLoad = true;
                PublicStatic.PadModeMainPage.BusyForGet.Visibility = Visibility.Visible;
                // The page size is fixed at 10. The response carries its entries in list rather
                // than items, but the page header is handled the same way.
                var str =
                    await HttpHelp.GetString(String.Format("http://winapi.example/history/glist?page={0}&page_size={1}", pageIndex, 10));
                if (str.IsNotNullOrEmpty())
                {
                    try
                    {
                        var apps = str.Deserialize<Common.Models.UserCenter.JsonForDownLoad>();
                        if (apps != null && apps.list != null && apps.list.Count > 0)
                        {
                            if (isRefresh) ListForApp.Clear();
                            if (apps.page != null)
                            {
                                nextPage = apps.page.current + 1;
                                totalPages = apps.page.totalPages;
                            }
                            foreach (var itemApp in apps.list)
                            {
                                ListForApp.Add(itemApp);
                            }
                            isLoad = false;
                        }
                        else isLoad = false;
                    }
                    catch
                    {
                        isLoad = false;
                        PublicStatic.PadModeMainPage.BusyForGet.Visibility = Visibility.Collapsed;
                    }
                }
                isLoad = false;
                PublicStatic.PadModeMainPage.BusyForGet.Visibility = Visibility.Collapsed;
            }
            catch
            {
                isLoad = false;
                PublicStatic.PadModeMainPage.BusyForGet.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 应用选择改变
        /// </summary>
        private void ListViewForArticle_OnSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            var item = ListViewForApp.SelectedItem as Common.Models.UserCenter.ItemForDownLoad;
            if (item != null)
            {
                // The chosen app's id, logo, ms_id and title are copied field by field into the
                // shared NowSelectedShareApp object. This happens before the recommend page is
                // created, so that state is already filled when the page is constructed.
                PublicStatic.NowSelectedShareApp.id = item.id;
                PublicStatic.NowSelectedShareApp.logo = item.logo;
                PublicStatic.NowSelectedShareApp.ms_id = item.ms_id;
                PublicStatic.NowSelectedShareApp.title = item.title;
                var shareAppsInStallPage = new RecommendAppPage();
                PublicStatic.PadModeMainPage.FrameForPage.NavigationService.Navigate(shareAppsInStallPage);
            }
        }

        #endregion
    }
}
