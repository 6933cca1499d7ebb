/*
 * Runs a paged article search for the keyword given to the constructor and shows the results in a
 * list. After loading, the first page is fetched and the scroll bar and MoveToTop handlers are
 * attached, so scrolling near the bottom requests the next page. Each request uses the fields
 * nextPage and totalPages and appends to ListForArticle, and isLoad prevents overlapping requests.
 * When the list is still empty and a reply has no results or a request throws, an OppsControl
 * panel is placed in LayoutGrid, and its button removes the panel and searches again. Clicking a
 * result stores its id and navigates through this page's own NavigationService.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using NorleDex.Common;
using NorleDex.Common.Models.Search;
using NorleDex.Controls;
using NorleDex.Models;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows;
using System.Threading.Tasks;
using NorleDex.Common.Expand;

namespace NorleDex.WindowViews
{
    public partial class SearchArticlePageForWindow : BasePage
    {
        #region BindingModel
        private ObservableCollection<ItemForSearch> _listForArticle =
            new ObservableCollection<ItemForSearch>();
        public ObservableCollection<ItemForSearch> ListForArticle
        {
            get { return _listForArticle; }
            set
            {
                _listForArticle = value;
                this.OnNotifyPropertyChanged("ListForArticle");
            }
        }
        #endregion
        #region PrivateParams
        /// <summary>
        /// Created the first time it is needed, then reused with SetTip changing its text.
        /// </summary>
        private OppsControl oppsControl;
        private bool isLoad = false;
        /// <summary>
        /// Starts at 0, so no scroll-triggered request happens before the first reply with pager
        /// info.
        /// </summary>
        private int totalPages = 0;
        private int nextPage = 1;
        /// <summary>
        /// The same keyword is sent with every page request and retry.
        /// </summary>
        private string searchTxt;
        #endregion

        /// <summary>
        /// This constructor does not hook Loaded, so a page built with it never searches.
        /// </summary>
        public SearchArticlePageForWindow()
        {
            InitializeComponent();
        }

        public SearchArticlePageForWindow(string txt) : this()
        {
            searchTxt = txt;
            // Hooking Loaded here means the search starts only once the page is shown.
            Loaded += SearchArticlePageForWindow_Loaded;
        }

        #region Event
        private async void SearchArticlePageForWindow_Loaded(object sender, RoutedEventArgs e)
        {

            await this.GetSearchArticle(searchTxt);
            // Handlers are attached after the first request finishes, so paging by scrolling
            // starts only then.
            VisualHelp.GetVerticalScrollBar(ListViewForArticle).ValueChanged += scrollBar_ValueChanged;
            NorleDex.Models.PublicStatic.MainPageForWindow.MoveToTop += MainPageForWindow_MoveToTop;
        }
        private void MainPageForWindow_MoveToTop(object sender, EventArgs e)
        {
            var scrollViewer = VisualHelp.FindVisualChildByName<ScrollViewer>(this.ListViewForArticle, "ScrollViewer");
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
                // Same threshold as elsewhere: within 2 units of Maximum counts as the bottom.
                if (e.NewValue >= scrollBar.Maximum - 2)
                {
                    // The page number is not passed in; GetSearchArticle reads nextPage itself.
                    if (nextPage <= totalPages)
                    {
                        await GetSearchArticle(this.searchTxt);
                    }
                }
            }
        }

        /// <summary>
        /// 查询文章
        /// </summary>
        private async Task GetSearchArticle(string strKey)
        {
            try
            {
                // A second trigger while a request is running is dropped, not queued.
                if (isLoad)
                {
                    return;
                }
                isLoad = true;
                // Page size is fixed at 16. The keyword is escaped for the query string.
                var url = String.Format("http://winapi.example/search/article?k={0}&page={1}&page_size={2}", Uri.EscapeDataString(strKey),nextPage,16);
                string jsonStr = null;
                // A null or empty reply only clears isLoad and shows no panel.
                jsonStr = await HttpHelp.GetString(url);
                if (jsonStr.IsNotNullOrEmpty())
                {
                    var jsonObj =
                       ExpandForConvert.Deserialize<JsonForSearch>(jsonStr);
                    if (jsonObj != null && jsonObj.applist!=null && jsonObj.applist.Count > 0)
                    {

                        // Without pager info, nextPage and totalPages keep their old values.
                        if (jsonObj.pager != null)
                        {
                            nextPage = jsonObj.pager.current + 1;
                            totalPages = jsonObj.pager.totalPages;
                        }
                        foreach (var search in jsonObj.applist)
                        {
                            ListForArticle.Add(search);
                        }
                        isLoad = false;
                    }
                    else
                    {
                        isLoad = false;
                        // The panel appears only when nothing is listed; an empty later page
                        // leaves earlier results alone.
                        if (ListForArticle.Count <= 0)
                        {
                            if (oppsControl == null)
                            {
                                // This is the tip text for a reply with no items.
                                oppsControl = new OppsControl("暂无数据");
                                oppsControl.OppsButtonEvent += BtnRefresh_Click;
                            }
                            else
                            {
                                oppsControl.SetTip("暂无数据");
                            }
                            // Like the catch block, the panel is added only when it is not in the
                            // grid yet.
                            if (!LayoutGrid.Children.Contains(oppsControl))
                            {
                                LayoutGrid.Children.Add(oppsControl);
                            }
                        }
                    }
                }
                else
                {
                    isLoad = false;
                }
                BusyForGet.Visibility = Visibility.Collapsed;

            }
            catch
            {
                isLoad = false;
                BusyForGet.Visibility = Visibility.Collapsed;

                // As with an empty reply, the panel is shown only when the list is empty.
                if (ListForArticle.Count <= 0)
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
                    if (!LayoutGrid.Children.Contains(oppsControl))
                    {
                        LayoutGrid.Children.Add(oppsControl);
                    }
                }
                // The toast is shown on every failure, even when results are already listed.
                ToastHelp.ShowPadToast("网络异常,请稍候重试", 2);
            }
        }

        private async void BtnRefresh_Click(object sender, EventArgs e)
        {

            // The panel is removed before retrying, so the retry can add it again if it fails.
            if (LayoutGrid.Children.Contains(oppsControl))
            {
                LayoutGrid.Children.Remove(oppsControl);
            }
            await this.GetSearchArticle(searchTxt);
        }

        private void BtnForArticleDetail_OnClick(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            if (button != null)
            {
                var search = button.Tag as ItemForSearch;
                if (search != null)
                {
                    PublicStatic.NowSelectedArticleId = search.id;
                    var articleDetailPage = new ArticleDetailPageForWindow();
                    // NavigationService is null when the page is not hosted in a navigator; then
                    // the click does nothing.
                    if (NavigationService!=null)
                    {
                        this.NavigationService.Navigate(articleDetailPage);
                    }
                }
            }
        }
        #endregion
    }
}
