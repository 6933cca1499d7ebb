/*
 * Searches apps by keyword and lets the user pick one to review. A new search (Enter, button or
 * search image) goes through GetData with refresh on, starting at page 1. Scrolling the list's
 * horizontal bar near its end calls GetData again for the next page, using lastSearchStr. isLoad,
 * nextPage, totalPages and lastSearchStr are shared by these paths. Picking a result copies its
 * fields into PublicStatic.NowSelectedShareApp and opens RecommendAppPage, which reads them.
 */
using System;
using System.Collections.ObjectModel;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Navigation;
using Newtonsoft.Json;
using NorleDex.Common;
using NorleDex.Common.Expand;
using NorleDex.Common.Models.RecommendSearch;
using NorleDex.Models;

namespace NorleDex.PageViews
{
    /// <summary>
    /// SearchForRecommendPage.xaml 的交互逻辑
    /// </summary>
    public partial class SearchForRecommendPage : BasePage
    {

        public ObservableCollection<ItemForRecommendSearch> ListForApp
        {
            get { return _listForApp; }
            set
            {
                _listForApp = value;
                OnNotifyPropertyChanged("ListForApp");
            }
        }

        private ObservableCollection<ItemForRecommendSearch> _listForApp =
            new ObservableCollection<ItemForRecommendSearch>();

        /// <summary>
        /// isLoad blocks overlapping requests; nextPage and totalPages come from the server pager;
        /// lastSearchStr drives paging and rejects repeat searches of the same text.
        /// </summary>
        private bool isLoad = false;
        private int nextPage = 1;
        private int totalPages = 0;
        private string lastSearchStr = "";

        public SearchForRecommendPage()
        {
            InitializeComponent();
            this.Loaded += SearchForRecommendPage_Loaded;
        }

        private void SearchForRecommendPage_Loaded(object sender, RoutedEventArgs e)
        {
            //滚动条事件
            ScrollBar scrollBar = ListViewForApp.GetHorizontalScrollBar();
            // With no horizontal scroll bar found, no handler is attached and only the first page
            // of results is ever loaded.
            if (scrollBar != null)
            {
                scrollBar.ValueChanged += scrollBar_ValueChanged;
            }
            SearchTextBox.Focusable = true;
            SearchTextBox.Focus();
        }

        private async void scrollBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            ScrollBar scrollBar = sender as ScrollBar;
            if (scrollBar != null)
            {
                // Loads more when within 2 units of the end and pages remain. With pager current 3
                // and totalPages 3, nextPage is 4 and paging stops; before any search totalPages
                // is 0, so nothing loads.
                if (e.NewValue >= scrollBar.Maximum - 2 && nextPage <= totalPages)
                {
                    await GetData(false, lastSearchStr);
                }
            }
        }

        private async System.Threading.Tasks.Task GetData(bool isRefresh, string searchStr)
        {
            try
            {
                if (isLoad)
                    return;
                isLoad = true;
                PublicStatic.PadModeMainPage.BusyForGet.Visibility = Visibility.Visible;
                // A refresh empties the list and restarts from page 1; paging appends to what is
                // already shown.
                if (isRefresh)
                {
                    ListForApp.Clear();
                    nextPage = 1;
                }

                // Sixteen items per page; the keyword is escaped for the query string and null
                // becomes empty.
                string str = await HttpHelp.GetString(string.Format("http://service.example/search/app?k={0}&page={1}&page_size={2}", Uri.EscapeDataString(searchStr ?? ""), nextPage, 16));
                if (str.IsNotNullOrEmpty())
                {
                    var jsonResult = str.Deserialize<JsonForRecommendSearch>();
                    if (jsonResult != null && jsonResult.applist != null && jsonResult.applist.Count > 0)
                    {
                        //有数据
                        TxtNoData.Text = "";
                        if (jsonResult.pager != null)
                        {
                            // The next page follows the server's current page rather than a local
                            // counter.
                            nextPage = jsonResult.pager.current + 1;
                            totalPages = jsonResult.pager.totalPages;
                        }
                        foreach (ItemForRecommendSearch item in jsonResult.applist)
                        {
                            ListForApp.Add(item);
                        }
                        isLoad = false;
                    }
                    else
                    {
                        //无数据
                        isLoad = false;
                        // An empty result shows the no-data text only on a fresh search; an empty
                        // later page leaves the list and the paging state unchanged.
                        if (isRefresh)
                            TxtNoData.Text = "暂无数据";
                    }
                    PublicStatic.PadModeMainPage.BusyForGet.Visibility = Visibility.Collapsed;
                }
                else
                {
                    isLoad = false;
                    PublicStatic.PadModeMainPage.BusyForGet.Visibility = Visibility.Collapsed;
                }
            }
            catch
            {
                // Clearing isLoad here keeps both searching and scroll paging usable after a
                // failure.
                isLoad = false;
                PublicStatic.PadModeMainPage.BusyForGet.Visibility = Visibility.Collapsed;
                //搜索失败时允许再次搜索同一内容
                if (isRefresh)
                {
                    lastSearchStr = "";
                }
                ToastHelp.ShowPadToast("网络异常", 2);
            }
        }

        /// <summary>
        /// Copies the four fields into the shared selection before navigating; RecommendAppPage
        /// reads logo and title on load and id on submit.
        /// </summary>
        private void ListViewForArticle_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ItemForRecommendSearch itemFor = ListViewForApp.SelectedItem as ItemForRecommendSearch;
            if (itemFor != null)
            {
                PublicStatic.NowSelectedShareApp.id = itemFor.id;
                PublicStatic.NowSelectedShareApp.logo = itemFor.logo;
                PublicStatic.NowSelectedShareApp.ms_id = itemFor.ms_id;
                PublicStatic.NowSelectedShareApp.title = itemFor.title;
                var authPage = new RecommendAppPage();
                PublicStatic.PadModeMainPage.FrameForPage.NavigationService.Navigate(authPage);
            }
        }

        /// <summary>
        /// Same guard as RunSearch, but it leaves the on-screen keyboard as it is.
        /// </summary>
        private async void SearchImage_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            string txt = SearchTextBox.Text;
            if (!string.IsNullOrEmpty(txt) && txt != lastSearchStr && !isLoad)
            {
                lastSearchStr = txt;
                await GetData(true, txt);
            }
           
        }

        private async void SearchTextBox_KeyUp(object sender, KeyEventArgs e)
        {
            // Only the Return key starts a search; other keys just edit the text.
            if (e.Key == Key.Return)
            {
                await RunSearch();
            }
        }

        private async void BtnForSearch_Click(object sender, RoutedEventArgs e)
        {
            await RunSearch();
        }

        /// <summary>
        /// Empty text, the same text as the last search, or a search while a page loads does
        /// nothing, so repeating Enter does not reload page 1.
        /// </summary>
        private async System.Threading.Tasks.Task RunSearch()
        {
            string txt = SearchTextBox.Text;
            if (!string.IsNullOrEmpty(txt) && txt != lastSearchStr && !isLoad)
            {
                InputPanelHelper.HideInputPanel();
                lastSearchStr = txt;
                await GetData(true, txt);
            }
        }

        /// <summary>
        /// The on-screen keyboard shows on focus or touch and hides on lost focus or when a search
        /// runs.
        /// </summary>
        private void SearchTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            InputPanelHelper.ShowInputPanel();
        }

        private void SearchTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            InputPanelHelper.HideInputPanel();
        }

        private void SearchTextBox_TouchDown(object sender, TouchEventArgs e)
        {
            InputPanelHelper.ShowInputPanel();
        }
    }
}
