/*
 * Shows a paged list of recommended downloads that grows as the user scrolls. On load the page
 * hooks the list's vertical scroll bar and the main page's MoveToTop event, then fetches page one.
 * Every fetch goes through GetData. It uses isLoading to drop overlapping requests and records the
 * next page number and the page count from each response. The scroll handler asks for nextPage
 * only while it does not exceed totalPages. Clicking an item copies its id, logo and title into
 * the shared selected-app record, then navigates the recommend frame to a detail page.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using NorleDex.Common;
using NorleDex.Common.Expand;
using NorleDex.Common.Models.UserCenter;
using NorleDex.WindowViews;

namespace NorleDex.PC_Pages
{
    /// <summary>
    /// RecommendDownloadPageForWindow.xaml 的交互逻辑
    /// </summary>
    public partial class RecommendDownloadPageForWindow : Models.BasePage
    {
        /// <summary>
        /// GetData changes this collection in place with Clear and Add, so bindings to the current
        /// instance see each change; the setter is needed only when the whole collection is
        /// swapped.
        /// </summary>
        private ObservableCollection<ItemForDownLoad> _listForDownloadApp =
            new ObservableCollection<ItemForDownLoad>();
        public ObservableCollection<ItemForDownLoad> ListForDownloadApp
        {
            get { return _listForDownloadApp; }
            set
            {
                _listForDownloadApp = value;
                OnNotifyPropertyChanged("ListForDownloadApp");
            }
        }

        /// <summary>
        /// Set while a request is in flight. GetData returns at once while it is set, so scroll
        /// events that fire during a fetch do not start a second request.
        /// </summary>
        private bool isLoading = false;
        /// <summary>
        /// Holds the response's current page plus one. For example, current 3 of 5 gives nextPage
        /// 4; after page 5, nextPage is 6, which exceeds 5, so scrolling stops loading. totalPages
        /// starts at 0, so nothing pages until the first response sets it.
        /// </summary>
        int nextPage = 1;
        int totalPages = 0;
        public RecommendDownloadPageForWindow()
        {
            InitializeComponent();
            this.Loaded += RecommendDownloadPageForWindow_Loaded;
        }

        private async void RecommendDownloadPageForWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The scroll bar is found inside the list's visual tree, so it is looked up in Loaded
            // rather than in the constructor.
            VisualHelp.GetVerticalScrollBar(ListViewForApp).ValueChanged += scrollBar_ValueChanged;
            Models.PublicStatic.MainPageForWindow.MoveToTop += MainPageForWindow_MoveToTop;
            // The first call refreshes from page one, so a response with items replaces anything
            // already listed.
            await GetData(true, 1);
        }

        private async void scrollBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            //向下拖动滚动条执行事件
            ScrollBar scrollBar = sender as ScrollBar;
            // Loads when the thumb is within 2 units of the maximum. The several events fired near
            // the end are absorbed by the isLoading check in GetData.
            if (scrollBar != null && e.NewValue >= (scrollBar.Maximum - 2) && nextPage <= totalPages)
            {
                await GetData(false, nextPage);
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

        private async Task GetData(bool isRefresh, int pageIndex)
        {
            try
            {
                if (isLoading)
                {
                    return;
                }
                isLoading = true;
                this.BusyForGet.Visibility = Visibility.Visible;
                // The page size is fixed at 16. pageIndex is 1 on load and nextPage when
                // scrolling.
                string jsonStr = await HttpHelp.GetString(string.Format("http://winapi.example/history/glist?page={0}&page_size={1}", pageIndex, 16));
                if (jsonStr.IsNotNullOrEmpty())
                {
                    try
                    {
                        var jsonModel = jsonStr.Deserialize<JsonForDownLoad>();
                        if (jsonModel != null && jsonModel.list != null && jsonModel.list.Count > 0)
                        {
                            // The list is cleared only after a non-empty page arrives, so an empty
                            // or failed refresh keeps the items already shown.
                            if (isRefresh)
                            {
                                ListForDownloadApp.Clear();
                            }
                            if (jsonModel.page != null)
                            {
                                nextPage = jsonModel.page.current + 1;
                                totalPages = jsonModel.page.totalPages;
                            }
                            foreach (var item in jsonModel.list)
                            {
                                ListForDownloadApp.Add(item);
                            }
                            isLoading = false;
                        }
                        else
                        {
                            isLoading = false;
                        }
                    }
                    catch
                    {
                        // A response that cannot be parsed is treated like an empty one: nothing
                        // is added and the busy indicator is hidden.
                        isLoading = false;
                        this.BusyForGet.Visibility = Visibility.Collapsed;
                    }
                }

                // Reached on every path through the outer try, including an empty response, so the
                // busy indicator never stays shown and the next load can run.
                isLoading = false;
                this.BusyForGet.Visibility = Visibility.Collapsed;
            }
            catch
            {
                isLoading = false;
                this.BusyForGet.Visibility = Visibility.Collapsed;
            }
        }

        private void BtnForRecommend_OnClick(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            if (btn != null)
            {
                var model = btn.Tag as ItemForDownLoad;
                if (model != null)
                {
                    // The detail page is constructed without arguments, and the chosen item's id,
                    // logo and title are left in this shared record.
                    Models.PublicStatic.NowSelectedShareApp.id = model.id;
                    Models.PublicStatic.NowSelectedShareApp.logo = model.logo;
                    Models.PublicStatic.NowSelectedShareApp.title = model.title;
                    AppRecommendAppPageForWindow detailPage = new AppRecommendAppPageForWindow();
                    // Without a recommend frame, the click only updates the shared record.
                    if (AppRecommendMainPage.RecommendPageFrame != null)
                    {
                        AppRecommendMainPage.RecommendPageFrame.NavigationService.Navigate(detailPage);
                    }
                }
            }
        }
    }
}
