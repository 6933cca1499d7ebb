/*
 * Shows a paged list of articles for the selected category inside the recommend frame, and loads
 * more pages from a web endpoint as the user scrolls. On first load it shows a locally cached
 * first page at once, then fetches page one from the network and replaces the list when the
 * response has items. Scrolling near the bottom fetches the next page and appends it. One busy
 * flag keeps requests from overlapping, and nextPage and totalPages, read from each response's
 * page info, decide whether more pages are requested. The two button handlers copy the clicked
 * item into shared static state, then navigate the recommend frame.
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
using NorleDex.Common.Models.AppList;
using NorleDex.Models;

namespace NorleDex.WindowViews
{
    /// <summary>
    /// AppListPageForWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AppListPageForWindow : BasePage
    {
        /// <summary>
        /// True while a network request is running. GetData sets it before the HTTP call and clears
        /// it on each exit after that point.
        /// </summary>
        private bool isLoad;

        /// <summary>
        /// Starts at 0, so scrolling asks for no page until cached or fetched page info has set it.
        /// </summary>
        private int totalPages;

        public ObservableCollection<ItemForAppList> ListForApp
        {
            get
            {
                return this._listForApp;
            }
            set
            {
                this._listForApp = value;
                this.OnNotifyPropertyChanged("ListForApp");
            }
        }

        private ObservableCollection<ItemForAppList> _listForApp = new ObservableCollection<ItemForAppList>();

        /// <summary>
        /// Index of the page the next scroll-triggered load asks for. For example, a response with
        /// current 2 sets it to 3.
        /// </summary>
        private int nextPage = 1;

        public AppListPageForWindow()
        {
            this.InitializeComponent();

            // The page instance is kept when the frame navigates away. Loaded can fire again on
            // return, which is why the loaded handler checks whether the list is already filled.
            this.KeepAlive = true;

            this.Loaded += AppListPageForWindow_Loaded;
        }

        private void MainPageForWindow_MoveToTop(object sender, EventArgs e)
        {
            // Looks up the ScrollViewer named "ScrollViewer" inside the list's visual tree. If
            // none is found, nothing scrolls.
            var scrollViewer = VisualHelp.FindVisualChildByName<ScrollViewer>(ListViewForApp, "ScrollViewer");

            scrollViewer?.ScrollToTop();
        }

        private async void AppListPageForWindow_Loaded(object sender, RoutedEventArgs e )
        {
            if (AppRecommendMainPage.RecommendPageFrame != null)
            {
               
                // The frame's back history is cleared first, so the back button visibility set
                // below reflects the state after clearing.
                CommonHelper.ClearFrameBackStack(ref AppRecommendMainPage.RecommendPageFrame);

                if (AppRecommendMainPage.RecommendPageFrame.NavigationService.CanGoBack)
                {
                    AppRecommendMainPage.Current.img_BackButton.Visibility = Visibility.Visible;
                }
                else
                {
                    AppRecommendMainPage.Current.img_BackButton.Visibility = Visibility.Collapsed;
                }
            }
            // Only an empty list triggers a refresh load. When the kept-alive page is shown again,
            // its existing items are reused.
            if (this.ListForApp.Count <= 0)
            {
                await this.GetData(true, this.nextPage);
            }

            var scrollBar = VisualHelp.GetVerticalScrollBar(ListViewForApp);

            if (scrollBar != null)
            {
                scrollBar.ValueChanged += this.scrollBar_ValueChanged;
            }

     

            PublicStatic.MainPageForWindow.MoveToTop += MainPageForWindow_MoveToTop;
        }

        private async void scrollBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            ScrollBar scrollbar = sender as ScrollBar;
            // Fires within 2 units of the bottom: with Maximum 500, a value of 498 triggers. Once
            // current 3 of 3 has loaded, nextPage 4 exceeds totalPages 3 and paging stops. Further
            // scroll events during a request are dropped by the isLoad check in GetData.
            if (scrollbar != null && e.NewValue >= scrollbar.Maximum - 2 && this.nextPage <= this.totalPages)
            {
                await this.GetData(false, this.nextPage);
            }
        }

        private async Task GetData(bool isRefresh, int pageIndex)
        {
            try
            {
                // A refresh first fills the list from the cache, keyed by category id, so content
                // shows before the network answers.
                if (isRefresh)
                {
                    var local =
                        DataCacheHelper.ReadDataStringFromLocal("JsonForAppList" +
                                                                PublicStatic.NowSelectedAppTypeId);
                    if (!string.IsNullOrEmpty(local))
                    {
                        var json = ExpandForConvert.Deserialize<JsonForAppList>(local);

                        if (json != null && json.items != null && json.items.Count > 0)
                        {
                            this.ListForApp.Clear();
                            if (json.page != null)
                            {
                                // Cached page info also moves the paging position, so it stays
                                // consistent with the items shown.
                                this.nextPage = json.page.current + 1;
                                this.totalPages = json.page.totalPages;

                            }
                            foreach (var app in json.items)
                            {
                                this.ListForApp.Add(app);
                            }
                        }
                    }
                }

                // A request already in flight ends this call here. On a refresh, the cached items
                // above have still been shown.
                if (this.isLoad)
                {
                    return;
                }

                this.isLoad = true;
                this.BusyForGet.Visibility = Visibility.Visible;
                // Requests 30 items per page for the selected category.
                var jsonString = await HttpHelp.GetString($"http://winapi.appstore.example/article/getArticleListByCategory?id={PublicStatic.NowSelectedAppTypeId}&page={pageIndex}&page_size=30");
                if (jsonString.IsNotNullOrEmpty())
                {

                    if (isRefresh)
                    {
                        // Only the refresh (first page) response is cached. It is saved before
                        // parsing, so the cache holds the latest raw text even if that text fails
                        // to deserialize.
                        DataCacheHelper.SaveDataStringToLocal("JsonForAppList" + PublicStatic.NowSelectedAppTypeId,
                           jsonString);
                    }
                    try
                    {
                        var json = ExpandForConvert.Deserialize<JsonForAppList>(jsonString);

                        if (json != null && json.items != null && json.items.Count > 0)
                        {
                            // On a refresh the network page replaces the cached items. On paging
                            // it is appended to them.
                            if (isRefresh)
                            {
                                this.ListForApp.Clear();
                            }

                            if (json.page != null)
                            {
                                this.nextPage = json.page.current + 1;
                                this.totalPages = json.page.totalPages;
                            }
                            //加入数据
                            foreach (var app in json.items)
                            {
                                this.ListForApp.Add(app);
                            }
                        }

                        this.isLoad = false;
                        this.BusyForGet.Visibility = Visibility.Collapsed;
                    }
                    catch
                    {
                        this.isLoad = false;
                        this.BusyForGet.Visibility = Visibility.Collapsed;
                    }
                }

                // Reached after a successful parse and also when the response is empty. The outer
                // catch covers failed requests, so the busy indicator is hidden on those paths
                // too.
                this.isLoad = false;
                this.BusyForGet.Visibility = Visibility.Collapsed;
            }
            catch
            {
                this.isLoad = false;
                this.BusyForGet.Visibility = Visibility.Collapsed;
            }
        }

        private async void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            Button bt = sender as Button;
            if (bt != null)
            {
                // The item comes from the button's Tag. A Tag of any other type does nothing.
                ItemForAppList model = bt.Tag as ItemForAppList;
                if (model != null)
                {
                    // The article id is passed through shared static state and is set before the
                    // detail page is created.
                    PublicStatic.NowSelectedArticleId = model.id;
                    ArticleDetailPageForWindow page = new ArticleDetailPageForWindow();
                    // If the recommend frame is not available, the id is still stored but no
                    // navigation happens.
                    if (AppRecommendMainPage.RecommendPageFrame is Frame recommendFrame)
                    {
                        recommendFrame.NavigationService.Navigate(page);
                    }                  
                }
            }
        }

        private void BtnForRecommend_OnClick(object sender, RoutedEventArgs e)
        {
            Button bt = sender as Button;
            if (bt != null)
            {
                ItemForAppList model = bt.Tag as ItemForAppList;
                if (model != null)
                {
                    // Fields are written into the existing shared object rather than replacing it,
                    // and they are set before the share page is created.
                    PublicStatic.NowSelectedShareApp.id = model.id;
                    PublicStatic.NowSelectedShareApp.logo = model.logo;
                    PublicStatic.NowSelectedShareApp.title = model.title;
                    AppRecommendAppPageForWindow page = new AppRecommendAppPageForWindow();                  
                    if (AppRecommendMainPage.RecommendPageFrame is Frame recommendFrame)
                    {
                        recommendFrame.NavigationService.Navigate(page);
                    }    
                }

            }
        }

    

      
    }
}
