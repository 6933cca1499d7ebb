/*
 * Lets the user search apps, starting from a panel of hot keywords and switching to a paged result
 * list. On load it fetches the hot keywords into lv_HotSearch, then starts watching the result
 * collection and the main page's MoveToTop event. Picking a keyword or pressing the search button
 * stores the text in searchTxt and calls GetSearchApp as a refresh, which clears the results,
 * resets paging and removes any earlier notice. Scrolling near the bottom calls it again for
 * nextPage with the same text. isLoad blocks overlapping requests, and when a refresh finds
 * nothing or a request fails, an OppsControl notice with a retry action takes the list's place.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using NorleDex.Common;
using NorleDex.Common.Expand;
using NorleDex.Common.Models.RecommendSearch;
using NorleDex.Controls;
using NorleDex.WindowViews;

namespace NorleDex.PC_Pages
{
    /// <summary>
    /// RecommendSearchPageForWindow.xaml 的交互逻辑
    /// </summary>
    public partial class RecommendSearchPageForWindow : Models.BasePage
    {
        /// <summary>
        /// Created on the first empty or failed search and reused afterwards. Its button is wired
        /// to BtnRefresh_Click once, when it is created.
        /// </summary>
        private OppsControl oppsControl;

        private System.Collections.ObjectModel.ObservableCollection<ItemForRecommendSearch> _listForDownloadApp =
            new System.Collections.ObjectModel.ObservableCollection<ItemForRecommendSearch>();
        public System.Collections.ObjectModel.ObservableCollection<ItemForRecommendSearch> ListForDownloadApp
        {
            get { return _listForDownloadApp; }
            set
            {
                _listForDownloadApp = value;
                OnNotifyPropertyChanged("ListForDownloadApp");
            }
        }

        /// <summary>
        /// Guards GetSearchApp against overlapping requests; each path after it is set clears it
        /// again.
        /// </summary>
        private bool isLoad = false;
        //结果列表的滚动条是否已挂接
        private bool isScrollBarHooked = false;
        /// <summary>
        /// nextPage is reset to 1 on each refresh. totalPages keeps the previous search's count
        /// until a new response replaces it, and starts at 0, so no paging happens before the first
        /// results.
        /// </summary>
        int nextPage = 1;
        int totalPages = 0;
        /// <summary>
        /// Text of the current search, reused for paging and retry. Later edits to the text box do
        /// not change the query until a new search starts.
        /// </summary>
        string searchTxt;
        public RecommendSearchPageForWindow()
        {
            InitializeComponent();
            this.Loaded += RecommendSearchPageForWindow_Loaded;
        }

        private async void RecommendSearchPageForWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The hot keyword request finishes, or fails silently, before the result collection
            // and MoveToTop are hooked.
            await GetHotKeyData();
            ListForDownloadApp.CollectionChanged += ListForDownloadApp_CollectionChanged;
            Models.PublicStatic.MainPageForWindow.MoveToTop += MainPageForWindow_MoveToTop;
        }

        /// <summary>
        /// Only switches to results once items exist; clearing the list never brings back the
        /// hot-search panel. The list's scroll bar exists only once the list has been laid out, so
        /// it is hooked after the first layout that shows items.
        /// </summary>
        private void ListForDownloadApp_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (ListForDownloadApp.Count > 0)
            {
                this.StackPanelHotSearch.Visibility = Visibility.Collapsed;
                if (!isScrollBarHooked)
                {
                    isScrollBarHooked = true;
                    this.GridSearchResult.Visibility = Visibility.Visible;
                    Dispatcher.BeginInvoke(new System.Action(() =>
                    {
                        VisualHelp.GetVerticalScrollBar(ListViewForApp).ValueChanged += scrollBar_ValueChanged;
                    }), System.Windows.Threading.DispatcherPriority.Loaded);
                }
            }
        }

        private async Task GetHotKeyData()
        {
            // Any network or parse failure is swallowed, so the hot-search list stays empty and
            // loading continues.
            try
            {
                string jsonStr = await HttpHelp.GetString("http://winapi.example/search/hotSearch");
                if (jsonStr.IsNotNullOrEmpty())
                {
                    // The response is a plain array of keyword strings; each one is wrapped in a
                    // HotSearchItem for binding.
                    var jsonModel = jsonStr.Deserialize<string[]>();
                    if (jsonModel != null)
                    {
                        List<HotSearchItem> source = new List<HotSearchItem>();
                        foreach (var item in jsonModel)
                        {
                            source.Add(new HotSearchItem()
                            {
                                HotKey = item
                            });
                        }
                        this.lv_HotSearch.ItemsSource = source;
                    }
                }
            }
            catch
            { }
        }

        private async void lv_HotSearch_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var item = (sender as ListView).SelectedItem as HotSearchItem;
            if (item != null && !string.IsNullOrEmpty(item.HotKey))
            {
                // The keyword fills the text box and becomes searchTxt, so paging and retry reuse
                // it.
                this.tb_SearchText.Text = searchTxt = item.HotKey;
                await GetSearchApp(searchTxt, true);
            }
        }


        private async void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            // An empty box does nothing. The text is not trimmed, so whitespace-only input still
            // searches.
            if (!string.IsNullOrEmpty(tb_SearchText.Text))
            {
                searchTxt = tb_SearchText.Text;
                await GetSearchApp(searchTxt, true);
            }
        }

        private void MainPageForWindow_MoveToTop(object sender, System.EventArgs e)
        {
            var scrollView = VisualHelp.FindVisualChildByName<ScrollViewer>(ListViewForApp, "ScrollViewer");
            if (scrollView != null)
            {
                scrollView.ScrollToTop();
            }
        }


        private async void scrollBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            //向下拖动滚动条执行事件
            ScrollBar scrollBar = sender as ScrollBar;
            // Same trigger as a scroll near the bottom while pages remain; events that fire during
            // a fetch are dropped by isLoad.
            if (scrollBar != null && e.NewValue >= (scrollBar.Maximum - 2) && nextPage <= totalPages)
            {
                await GetSearchApp(searchTxt, false);
            }
        }

        private async Task GetSearchApp(string strKey, bool isRefresh)
        {
            try
            {
                if (isLoad)
                {
                    return;
                }
                isLoad = true;
                this.BusyForGet.Visibility = Visibility.Visible;
                // Clearing raises CollectionChanged with a count of 0, which that handler ignores,
                // so the panels keep their current visibility.
                if (isRefresh)
                {
                    ListForDownloadApp.Clear();
                    nextPage = 1;
                    //移除上次搜索留下的提示
                    if (GridSearchResult.Children.Contains(oppsControl))
                    {
                        GridSearchResult.Children.Remove(oppsControl);
                    }
                }
                // The keyword is escaped, so characters like & or spaces reach the server as typed.
                string jsonStr = await HttpHelp.GetString(string.Format("http://winapi.example/search/app?k={0}&page={1}&page_size={2}", System.Uri.EscapeDataString(strKey), nextPage, 16));
                if (jsonStr.IsNotNullOrEmpty())
                {
                    var jsonModel = jsonStr.Deserialize<JsonForRecommendSearch>();
                    if (jsonModel != null && jsonModel.applist != null && jsonModel.applist.Count > 0)
                    {
                        if (jsonModel.pager != null)
                        {
                            nextPage = jsonModel.pager.current + 1;
                            totalPages = jsonModel.pager.totalPages;
                        }
                        // Shows the list again in case an earlier empty search hid it.
                        ListViewForApp.Visibility = Visibility.Visible;
                        foreach (var item in jsonModel.applist)
                        {
                            ListForDownloadApp.Add(item);
                        }
                        isLoad = false;
                    }
                    else
                    {
                        //没有搜索出任何结果
                        if (isRefresh)
                        {
                            // The list is hidden and the notice added to the same grid, which is
                            // shown in place of the hot-search panel; BtnRefresh_Click and the next
                            // search undo both.
                            ListViewForApp.Visibility = Visibility.Collapsed;
                            if (ListForDownloadApp.Count <= 0)
                            {
                                if (oppsControl == null)
                                {
                                    // The first empty result creates the notice and wires its
                                    // retry; later ones only change its text.
                                    oppsControl = new OppsControl("暂无数据");
                                    oppsControl.OppsButtonEvent += BtnRefresh_Click;
                                }
                                else
                                {
                                    oppsControl.SetTip("暂无数据");
                                }
                                // Add is called on every empty refresh; each search or retry
                                // removes the notice first, so it is added only once per attempt.
                                this.StackPanelHotSearch.Visibility = Visibility.Collapsed;
                                this.GridSearchResult.Visibility = Visibility.Visible;
                                GridSearchResult.Children.Add(oppsControl);
                            }
                        }
                        // Also reached for an empty later page, which only clears the flag and
                        // leaves the list as it was.
                        isLoad = false;
                    }
                    this.BusyForGet.Visibility = Visibility.Collapsed;
                }
                else
                {
                    // A null or empty response clears the flag and hides the indicator, but
                    // changes nothing in the result area and adds no notice.
                    isLoad = false;
                    this.BusyForGet.Visibility = Visibility.Collapsed;
                }
            }
            catch
            {
                isLoad = false;
                this.BusyForGet.Visibility = Visibility.Collapsed;
                // With nothing listed, the error notice is created or retitled and shown in the
                // result grid, so the user can retry.
                if (ListForDownloadApp.Count <= 0)
                {
                    if (oppsControl == null)
                    {
                        oppsControl = new OppsControl("网络异常,请稍候重试");
                        oppsControl.OppsButtonEvent += BtnRefresh_Click;
                    }
                    else
                    {
                        oppsControl.SetTip("网络异常,请稍候重试");
                    }
                    // The Contains check keeps the notice from being added to the grid twice.
                    if (!GridSearchResult.Children.Contains(oppsControl))
                    {
                        this.StackPanelHotSearch.Visibility = Visibility.Collapsed;
                        this.GridSearchResult.Visibility = Visibility.Visible;
                        GridSearchResult.Children.Add(oppsControl);
                    }
                }
                // The toast appears on every failure, even when items are already listed and no
                // notice is added.
                ToastHelp.ShowPadToast("网络异常", 2);
            }
        }

        /// <summary>
        /// Retry from the notice: removes it, shows the list again, and repeats the last search
        /// text as a fresh search.
        /// </summary>
        private async void BtnRefresh_Click(object sender, System.EventArgs e)
        {
            if (GridSearchResult.Children.Contains(oppsControl))
            {
                GridSearchResult.Children.Remove(oppsControl);
            }
            ListViewForApp.Visibility = Visibility.Visible;
            await GetSearchApp(searchTxt, true);
        }

        private void BtnForRecommend_OnClick(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            if (btn != null)
            {
                var model = btn.Tag as ItemForRecommendSearch;
                if (model != null)
                {
                    // Only the shared record carries the chosen item; the detail page is
                    // constructed without arguments.
                    Models.PublicStatic.NowSelectedShareApp.id = model.id;
                    Models.PublicStatic.NowSelectedShareApp.logo = model.logo;
                    Models.PublicStatic.NowSelectedShareApp.title = model.title;
                    AppRecommendAppPageForWindow detailPage = new AppRecommendAppPageForWindow();
                    if (AppRecommendMainPage.RecommendPageFrame != null)
                    {
                        AppRecommendMainPage.RecommendPageFrame.NavigationService.Navigate(detailPage);
                    }
                }
            }
        }
    }
    #region 热门搜索
    /// <summary>
    /// Wraps one keyword string so the hot-search list can bind to its HotKey property.
    /// </summary>
    public class HotSearchItem
    {
        public string HotKey
        {
            get;
            set;
        }
    }
    #endregion
}
