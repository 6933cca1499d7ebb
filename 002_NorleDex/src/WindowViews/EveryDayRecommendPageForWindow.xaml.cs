/*
 * Shows the daily recommendation feed as a paged list inside AppRecommendMainPage's frame. On load
 * it updates the host's back button, fills the list through GetData from a cached first page and
 * then from the network, and hooks the list's hidden vertical scrollbar so reaching the bottom
 * fetches the next page. nextPage and totalPages carry paging state between calls, and isLoad
 * keeps network requests from overlapping. Clicking an article or an app stores its identity in
 * PublicStatic and navigates the recommend frame to a new detail page.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Navigation;
using NorleDex.Common;
using NorleDex.Common.Expand;
using NorleDex.Common.Models.EveryDayRecommend;
using NorleDex.Models;

namespace NorleDex.WindowViews
{
    /// <summary>
    /// EveryDayRecommendPageForWindow.xaml 的交互逻辑
    /// </summary>
    public partial class EveryDayRecommendPageForWindow: BasePage
    {
        /// <summary>
        /// The setter raises change notification, so bindings update when the whole collection is
        /// replaced. Add and Clear on the existing collection notify through ObservableCollection
        /// itself.
        /// </summary>
        private ObservableCollection<EveryDayArticle> _listForEveryDayArticles = new ObservableCollection<EveryDayArticle>(); public ObservableCollection<EveryDayArticle> ListForEveryDayArticles
        {
            get { return _listForEveryDayArticles; }
            set
            {
                _listForEveryDayArticles = value;
                OnNotifyPropertyChanged("ListForEveryDayArticles");
            }
        }

        /// <summary>
        /// True while a network request is in flight. Every exit path of GetData sets it back to
        /// false.
        /// </summary>
        private bool isLoad = false;

        /// <summary>
        /// nextPage is the page the next load asks for. totalPages stays 0 until a response carries
        /// page data, so scroll loading does nothing before that.
        /// </summary>
        private int nextPage = 1;
        private int totalPages = 0;
        
        public EveryDayRecommendPageForWindow()
        {
            InitializeComponent();
            // KeepAlive keeps this instance when the frame navigates away and back, so the list
            // and paging state survive, and Loaded runs again on return.
            KeepAlive = true;

            // Recorded at construction; DesktopModeMainPage matches its "App" prefix to reopen
            // AppRecommendMainPage.
            PublicStatic.CurrentPageKey = "AppEveryDayRecommend";

            Loaded += EveryDayRecommendPageForWindow_Loaded;
        }

        private async void EveryDayRecommendPageForWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (AppRecommendMainPage.RecommendPageFrame != null)
            {
                CommonHelper.ClearFrameBackStack(ref AppRecommendMainPage.RecommendPageFrame);
                // After the back stack is passed to ClearFrameBackStack, CanGoBack decides whether
                // the host shows its back image.
                if (AppRecommendMainPage.RecommendPageFrame.NavigationService.CanGoBack)
                {
                    AppRecommendMainPage.Current.img_BackButton.Visibility=Visibility.Visible;
                }
                else
                {
                    if (AppRecommendMainPage.Current != null)
                    {
                        AppRecommendMainPage.Current.img_BackButton.Visibility = Visibility.Collapsed;
                    }
                }
            }

            if (App.IsFirst)
            {
                App.IsFirst = false;
            }
            
            // Loads only when the list is empty, so returning to the kept-alive page does not
            // fetch again.
            if (ListForEveryDayArticles.Count <= 0)
            {
                await GetData(true, nextPage);
            }
            
            //设置滚动条状态
            var scrollBar = VisualHelp.GetVerticalScrollBar(ListViewForEveryDay);
            if (scrollBar != null)
            {
                // The scrollbar is hidden but still tracks the scroll position, so its
                // ValueChanged event drives paging.
                scrollBar.Visibility = Visibility.Collapsed;
                scrollBar.ValueChanged += scrollBar_ValueChanged;
            }


            PublicStatic.MainPageForWindow.MoveToTop += MainPageForWindow_MoveToTop;
        }

        private void MainPageForWindow_MoveToTop(object sender, EventArgs e)
        {
            var sc = VisualHelp.FindVisualChildByName<ScrollViewer>(ListViewForEveryDay, "ScrollViewer");
            if (sc != null)
            {
                sc.ScrollToTop();
            }
        }

        /// <summary>
        /// 滚动到底部，加载更多
        /// </summary>
        private async void scrollBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            var scrollBar = sender as ScrollBar;
            if (scrollBar != null)
            {
                // Being within 2 units of Maximum counts as the bottom. For example, after page 3
                // of 5 nextPage is 4, so reaching the bottom loads page 4; after page 5 nextPage
                // is 6, and loading stops.
                if (e.NewValue >= scrollBar.Maximum-2)
                {
                    if (nextPage <= totalPages)
                    {
                        await GetData(false, nextPage);
                    }
                }
            }
        }


        private async Task GetData(bool isRefresh, int pageIndex)
        {
            try
            {
                if (isRefresh)
                {
                    // On refresh the cached copy is shown first, ahead of the isLoad check, so the
                    // list fills before the network answers.
                    var jsonStr = DataCacheHelper.ReadDataStringFromLocal("JsonForEveryDayArticle");
                    if (!string.IsNullOrEmpty(jsonStr))
                    {
                        var json = jsonStr.Deserialize<JsonForEveryDayArticle>();

                        if (json != null)
                        {
                            if (json.items != null && json.items.Count > 0)
                            {
                                ListForEveryDayArticles.Clear();
                                if (json.page != null)
                                {
                                    // Uses current + 1, so a response for page 1 sets nextPage to
                                    // 2.
                                    nextPage = json.page.current + 1;
                                    totalPages = json.page.totalPages;
                                }
                                foreach (var item in json.items)
                                {
                                    ListForEveryDayArticles.Add(item);
                                }
                            }
                        }
                    }
                }


                // A request already in flight makes this call return here, without a second fetch.
                if (isLoad) return;
                isLoad = true;
                BusyForLoad.Visibility = Visibility.Visible;
                var str = await HttpHelp.GetString(
                    $"http://winapi.appservice.example/recommend/glist?page={pageIndex}&page_size=10");
                // An empty response releases isLoad and hides the busy indicator below.
                if (str.IsNotNullOrEmpty())
                {
                    if (isRefresh)
                    {
                        // Only refresh responses are cached, so the cache holds the page the last
                        // refresh fetched.
                        DataCacheHelper.SaveDataStringToLocal("JsonForEveryDayArticle", str);
                    }
                    try
                    {
                        var json = str.Deserialize<JsonForEveryDayArticle>();
                        if (json != null)
                        {
                            if (json.items != null && json.items.Count > 0)
                            {
                                if (isRefresh)
                                {
                                    // A refresh clears the list again, so the cached items are
                                    // replaced by fresh ones rather than duplicated. A scroll load
                                    // appends instead.
                                    ListForEveryDayArticles.Clear();
                                }
                                if (json.page != null)
                                {
                                    nextPage = json.page.current + 1;
                                    totalPages = json.page.totalPages;
                                }
                                foreach (var item in json.items)
                                {
                                    ListForEveryDayArticles.Add(item);
                                }
                            }
                        }
                        isLoad = false;
                        BusyForLoad.Visibility = Visibility.Collapsed;
                    }
                    catch
                    {
                        isLoad = false;
                        BusyForLoad.Visibility = Visibility.Collapsed;
                    }
                }
                else
                {
                    isLoad = false;
                    BusyForLoad.Visibility = Visibility.Collapsed;
                }
            }
            catch
            {
                isLoad = false;
                BusyForLoad.Visibility = Visibility.Collapsed;
            }
        }


        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            if (btn != null)
            {
                var item = btn.Tag as EveryDayArticle;
                if (item != null)
                {
                    // The article id is stored in PublicStatic before the detail page is created,
                    // and the page is pushed onto the recommend frame.
                    PublicStatic.NowSelectedArticleId = item.id;
                    var detailPage = new ArticleDetailPageForWindow();
                    if (AppRecommendMainPage.RecommendPageFrame != null)
                    {
                        AppRecommendMainPage.RecommendPageFrame.NavigationService.Navigate(detailPage);
                    }
                }
            }
        }


        /// <summary>
        /// 单击App
        /// </summary>
        private void BtnForRecommend_OnClick(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            if (btn != null)
            {
                var item = btn.Tag as EveryDayArticle;
                if (item != null)
                {
                    // Copies id, logo and title into the existing NowSelectedShareApp object
                    // rather than replacing it.
                    PublicStatic.NowSelectedShareApp.id = item.id;
                    PublicStatic.NowSelectedShareApp.logo = item.logo;
                    PublicStatic.NowSelectedShareApp.title = item.title;
                    var detailPage = new AppRecommendAppPageForWindow();
                    if (AppRecommendMainPage.RecommendPageFrame != null)
                    {
                        AppRecommendMainPage.RecommendPageFrame.NavigationService.Navigate(detailPage);
                    }
                }
            }
        }
    }
}
