/*
 * Shows a paged list of recommended articles and lets the user open an article or an app page from
 * it. When the page loads with an empty list, GetData(true, 1) first shows the page saved in the
 * local cache, then asks the server and replaces the list with the reply. Scrolling near the
 * bottom of the list's vertical scroll bar calls GetData(false, nextPage), which appends the next
 * page. The fields nextPage and totalPages come from the last reply's page info, and isLoad keeps
 * requests from overlapping. Item buttons store the selection in PublicStatic before navigating
 * the shared RecommendPageFrame.
 */
using System;
using System.Collections.ObjectModel;
using NorleDex.Common;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using NorleDex.Common.Models.PersonRecommend;
using NorleDex.Models;
using System.Threading.Tasks;
using NorleDex.Common.Expand;

namespace NorleDex.WindowViews
{
    public partial class PersonRecommendPageForWindow : BasePage
    {
        #region BindingModel
        /// <summary>
        /// Bound item source; GetData adds to or clears this same collection rather than assigning
        /// a new one.
        /// </summary>
        private ObservableCollection<ItemForPersonRecommend> _listForArticle =
            new ObservableCollection<ItemForPersonRecommend>();
        public ObservableCollection<ItemForPersonRecommend> ListForArticle
        {
            get { return _listForArticle; }
            set
            {
                _listForArticle = value;
                // Raises change notification so bindings pick up a replaced collection.
                this.OnNotifyPropertyChanged("ListForArticle");
            }
        }
        #endregion

        #region PrivateParams
        /// <summary>
        /// True while a server request is running; GetData returns before its request while this is
        /// set.
        /// </summary>
        private bool isLoad = false;
        /// <summary>
        /// Starts at 0, so scroll paging does nothing until a reply with page info arrives:
        /// nextPage 1 &lt;= 0 is false.
        /// </summary>
        private int totalPages = 0;
        /// <summary>
        /// Set to the reply's current page plus one. For example, current 2 with totalPages 5 gives
        /// nextPage 3, and scrolling keeps loading until nextPage reaches 6.
        /// </summary>
        private int nextPage = 1;
        #endregion

        public PersonRecommendPageForWindow()
        {
            InitializeComponent();
            // The frame keeps this instance when navigating away, so the list survives and the
            // Count check in the Loaded handler skips refetching on return.
            KeepAlive = true;
            PublicStatic.CurrentPageKey = "AppUserRecommend";
            Loaded += PersonRecommendPageForWindow_Loaded;
        }

        #region Event
        private async void PersonRecommendPageForWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if(AppRecommendMainPage.RecommendPageFrame!=null)
            {
                // The back stack is cleared first, so CanGoBack below reflects what is left after
                // clearing.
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
            // Fetch only when nothing is shown yet; this is also the refresh path that reads and
            // writes the cache.
            if (ListForArticle.Count<=0)
            {
                await GetData(true,nextPage);
            }
            // The scroll bar can be missing, and then paging by scrolling is not hooked up.
            ScrollBar scrollBar = VisualHelp.GetVerticalScrollBar(ListViewForPersonRecommend);
            if (scrollBar!=null)
            {
                scrollBar.ValueChanged += scrollBar_ValueChanged;
            }
            Models.PublicStatic.MainPageForWindow.MoveToTop += MainPageForWindow_MoveToTop;
        }
        private void MainPageForWindow_MoveToTop(object sender, EventArgs e)
        {
            var scrollViewer = VisualHelp.FindVisualChildByName<ScrollViewer>(this.ListViewForPersonRecommend, "ScrollViewer");
            if (scrollViewer != null)
            {
                scrollViewer.ScrollToTop();
            }
        }
        async void scrollBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            var scrollBar = sender as ScrollBar;
            if (scrollBar != null)
            {
                // Fires within 2 units of the end. With Maximum 100, any NewValue of 98 or more
                // loads more.
                if (e.NewValue >= scrollBar.Maximum - 2)
                {
                    if (this.nextPage <= this.totalPages)
                    {
                       await this.GetData(false,this.nextPage);
                    }
                }
            }
        }

        /// <summary>
        /// 获取推荐列表
        /// </summary>
        private async Task GetData(bool isRefresh,int pageIndex)
        {
            try
            {
                // Page size is fixed at 10; only the page index varies.
                string url=String.Format("http://winapi.example/article/index?page={0}&page_size=10",pageIndex);
                string jsonStr = null;
                if (isRefresh)
                {
                    // The cache is read before the isLoad check, so cached items appear even if a
                    // request is already running.
                    string localJsonStr = DataCacheHelper.ReadDataStringFromLocal("JsonForPersonRecommend");
                    
                    if (!string.IsNullOrEmpty(localJsonStr))
                    {
                        var localJson =
                            ExpandForConvert.Deserialize<JsonForPersonRecommend>(localJsonStr);
                        if (localJson != null && localJson.items!=null && localJson.items.Count > 0)
                        {
                            // The list is cleared before the cached items are added, so a refresh
                            // does not duplicate them.
                            ListForArticle.Clear();
                            if(localJson.page!=null)
                            {
                                nextPage = localJson.page.current + 1;
                                totalPages = localJson.page.totalPages;
                            }
                            foreach (var personRecommend in localJson.items)
                            {
                                ListForArticle.Add(personRecommend);
                            }
                        }
                    }
                }
                // Overlapping calls stop here, after any cached data has already been shown.
                if (isLoad)
                {
                    return;
                }
                isLoad = true;
                BusyForGet.Visibility = Visibility.Visible;
                jsonStr = await HttpHelp.GetString(url);
                if (jsonStr.IsNotNullOrEmpty())
                {
                    if (isRefresh)
                    {
                        // Only refresh replies are cached, and each one overwrites the previous
                        // cache entry.
                        DataCacheHelper.SaveDataStringToLocal("JsonForPersonRecommend",
                            jsonStr);    
                    }
                    try
                    {
                        var jsonObj =
                           ExpandForConvert.Deserialize<JsonForPersonRecommend>(jsonStr);
                        // A reply with no items leaves the list, nextPage and totalPages
                        // unchanged.
                        if (jsonObj!=null && jsonObj.items != null && jsonObj.items.Count > 0)
                        {
                            if (isRefresh)
                            {
                                
                                // On refresh, the server page replaces the cached items shown
                                // earlier; on paging, items are appended.
                                ListForArticle.Clear();
                            }
                            if (jsonObj.page != null)
                            {
                                nextPage = jsonObj.page.current + 1;
                                totalPages = jsonObj.page.totalPages;
                            }
                            foreach (var personRecommend in jsonObj.items)
                            {
                                ListForArticle.Add(personRecommend);
                            }
                            isLoad = false;
                        }
                        else
                            isLoad = false;
                    }
                    catch
                    {
                        // A reply that fails to deserialize lands here, and the list keeps
                        // whatever it showed.
                        isLoad = false;
                        BusyForGet.Visibility = Visibility.Collapsed;
                    }
                    
                }
                // An empty or null reply also ends here, so isLoad is reset for the next page.
                isLoad = false;
                BusyForGet.Visibility = Visibility.Collapsed;
            }
            catch
            {
                // A failed request also lands here, so cached items stay visible and isLoad is
                // cleared for a retry.
                isLoad = false;
                BusyForGet.Visibility = Visibility.Collapsed;
            }
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            if (button!=null)
            {
                var modelTag = button.Tag as ItemForPersonRecommend;
                if (modelTag!=null)
                {
                    // The id is set before the detail page is created and shown, since it is
                    // passed only through this shared field.
                    PublicStatic.NowSelectedArticleId = modelTag.id;
                    var articleDetailPage = new ArticleDetailPageForWindow();
                    if (AppRecommendMainPage.RecommendPageFrame != null)
                    {
                        AppRecommendMainPage.RecommendPageFrame.NavigationService.Navigate(articleDetailPage);
                    }
                }
            }
        }

        private void BtnForRecommend_OnClick(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            if (button != null)
            {
                var modelTag = button.Tag as ItemForPersonRecommend;
                if (modelTag != null)
                {
                    // Fills the fields of the shared NowSelectedShareApp object instead of
                    // replacing it, then opens the app page.
                    PublicStatic.NowSelectedShareApp.id = modelTag.id;
                    PublicStatic.NowSelectedShareApp.logo = modelTag.logo;
                    PublicStatic.NowSelectedShareApp.title = modelTag.title;
                    var appRecommendAppPage = new AppRecommendAppPageForWindow();
                    if (AppRecommendMainPage.RecommendPageFrame != null)
                    {
                        AppRecommendMainPage.RecommendPageFrame.NavigationService.Navigate(appRecommendAppPage);
                    }
                }
            }
        }
        #endregion
    }
}
