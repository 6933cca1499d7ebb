/*
 * Shows app search results for one query string in a list, fetching them page by page from a
 * remote search endpoint and appending each page to ListForApp. The first page loads when the
 * page's Loaded event fires. After that, scrolling the list's vertical bar near its end fetches
 * the next page until the server's page total is reached. GetSearchApp is the single loader: the
 * isLoad flag keeps it to one request at a time, and nextPage and totalPages carry the paging
 * state between calls. An empty or failed load can swap the list for a retry tip, and a download
 * button opens the app's Store page and reports the app id.
 */
using Newtonsoft.Json.Linq;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using NorleDex.Common;
using NorleDex.Common.Expand;
using NorleDex.Common.Models.RecommendSearch;
using NorleDex.Controls;
using NorleDex.Models;

namespace NorleDex.WindowViews
{
    public partial class SearchPageForWindow : BasePage
    {
        /// <summary>
        /// Items bound to ListViewForApp; the code here only appends to it, so a retry keeps
        /// whatever is already shown.
        /// </summary>
        private ObservableCollection<ItemForRecommendSearch> _listForApp = new ObservableCollection<ItemForRecommendSearch>();
        public ObservableCollection<ItemForRecommendSearch> ListForApp
        {
            get { return _listForApp; }
            set { _listForApp = value; OnNotifyPropertyChanged("ListForApp"); }
        }

        /// <summary>
        /// Retry tip, created on the first empty or failed load and reused afterwards, so its
        /// button handler is attached only once.
        /// </summary>
        private OppsControl oppsControl = null;

        /// <summary>
        /// Page number for the next request; starts at 1 and becomes pager.current + 1 after each
        /// page that contains items.
        /// </summary>
        private int nextPage = 1;
        /// <summary>
        /// True while a request is in flight; every exit path of GetSearchApp after the guard
        /// resets it.
        /// </summary>
        private bool isLoad = false;
        /// <summary>
        /// Page total reported by the server; stays 0 until a page with a pager arrives.
        /// </summary>
        private int totalPages = 0;
        private string searchTxt = null;

        public SearchPageForWindow(string txt)
        {
            InitializeComponent();

            // Kept for the later page requests and for retries.
            searchTxt = txt;
            this.Loaded += SearchPageForWindow_Loaded;
        }

        private async void SearchPageForWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The scroll handler is attached only after the first page is in, so scrolling cannot
            // trigger a load during the first request.
            await GetSearchApp(searchTxt, true);

            VisualHelp.GetVerticalScrollBar(ListViewForApp).ValueChanged += scrollBar_ValueChanged;

            // Lets the main window scroll this list back to its top.
            PublicStatic.MainPageForWindow.MoveToTop += MainPageForWindow_MoveToTop;
        }

        private void MainPageForWindow_MoveToTop(object sender, EventArgs e)
        {
            // The ScrollViewer is looked up by the name "ScrollViewer" inside the ListView's
            // visual tree; if none is found, nothing happens.
            ScrollViewer scrollViewer = VisualHelp.FindVisualChildByName<ScrollViewer>(ListViewForApp, "ScrollViewer");
            if (scrollViewer != null)
            {
                scrollViewer.ScrollToTop();
            }
        }

        private async void scrollBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            ScrollBar scrollBar = sender as ScrollBar;
            if (scrollBar != null)
            {
                // Loads when the thumb is within 2 units of the end, e.g. with Maximum 500 from
                // value 498 on; the event fires repeatedly there, and isLoad drops the extra
                // calls.
                if (e.NewValue >= (scrollBar.Maximum - 2))
                {
                    // Example: after page 3 of 3, nextPage is 4 and no further request is sent.
                    if (nextPage <= totalPages)
                    {
                        await GetSearchApp(searchTxt);
                    }
                }
            }
        }

        private async Task GetSearchApp(string strKey, bool isRefresh = false)
        {
            try
            {
                // Drops calls made while a request is still running.
                if (this.isLoad == true)
                {
                    return;
                }
                this.isLoad = true;

                BusyForGet.Visibility = Visibility.Visible;

                // A null key becomes an empty query; the key is URI-escaped and each request asks
                // for 16 items of page nextPage.
                string newUrl = $"http://api.appcenter.example/search/app?k={Uri.EscapeDataString(strKey ?? "")}&page={nextPage}&page_size=16";
                string strResult = await HttpHelp.GetString(newUrl);

                if (strResult.IsNotNullOrEmpty())
                {
                    JsonForRecommendSearch jsonForRecommend = strResult.Deserialize<JsonForRecommendSearch>();
                    if (jsonForRecommend != null && jsonForRecommend.applist != null && jsonForRecommend.applist.Count > 0)
                    {
                        if (jsonForRecommend.pager != null)
                        {                           
                            // Paging state only moves forward when a page holds items; without a
                            // pager it keeps its previous values.
                            nextPage = jsonForRecommend.pager.current + 1;
                            totalPages = jsonForRecommend.pager.totalPages;
                        }
                        foreach (var item in jsonForRecommend.applist)
                        {
                            ListForApp.Add(item);
                        }
                        this.isLoad = false;
                    }
                    else
                    {
                        // An empty answer replaces the list only on a first load or retry; an
                        // empty later page just leaves the list as it is.
                        if (isRefresh)
                        {
                            ListViewForApp.Visibility = Visibility.Collapsed;
                            if (ListForApp.Count <= 0)
                            {
                                if (oppsControl == null)
                                {
                                    oppsControl = new OppsControl("暂无数据");
                                    oppsControl.OppsButtonEvent += BtnRefresh_Click;
                                }
                                else
                                {
                                    oppsControl.SetTip("暂无数据");
                                }
                                LayoutGrid.Children.Add(oppsControl);
                            }
                        }
                        this.isLoad = false;
                    }
                    BusyForGet.Visibility = Visibility.Collapsed;
                }
                else
                {
                    this.isLoad = false;
                    BusyForGet.Visibility = Visibility.Collapsed;
                }
            }
            catch
            {
                // Resets the flag and spinner first; the tip is shown only when nothing is listed,
                // so partial results stay visible, while the toast appears on every failure.
                this.isLoad = false;
                BusyForGet.Visibility = Visibility.Collapsed;
                if (ListForApp.Count <= 0)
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
                    // Adds the tip only if it is not already in the grid.
                    if (!LayoutGrid.Children.Contains(oppsControl))
                    {
                        LayoutGrid.Children.Add(oppsControl);
                    }
                }
                ToastHelp.ShowPadToast("网络异常", 2);
            }
        }

        /// <summary>
        /// Retry: removes the tip, shows the list again and reloads with isRefresh, so an empty
        /// answer brings the tip back; it requests page nextPage as that value stands.
        /// </summary>
        private async void BtnRefresh_Click(object sender, EventArgs e)
        {
            if (LayoutGrid.Children.Contains(oppsControl))
            {
                LayoutGrid.Children.Remove(oppsControl);
            }

            ListViewForApp.Visibility = Visibility.Visible;
            await GetSearchApp(searchTxt, true);
        }

        /// <summary>
        /// 点击了下载按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void BtnForDownload_OnClick(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if (btn != null)
            {
                var model = btn.Tag as ItemForRecommendSearch;
                if (model != null)
                {
                    // Opens the Store product page by ms_id when present, otherwise by productid.
                    if (!string.IsNullOrEmpty(model.ms_id))
                    {
                        await Windows.System.Launcher.LaunchUriAsync(new Uri($"ms-windows-store:PDP?appid={model.ms_id}"));
                    }
                    else
                    {
                        await Windows.System.Launcher.LaunchUriAsync(new Uri($"ms-windows-store:PDP?productid={model.productid}"));
                    }

                    // After the Store is launched, the app id is reported to the history endpoint;
                    // the response is not read.
                    await HttpHelp.GetString($"http://api.appcenter.example/history/add?id={model.id}");
                }
            }
        }
    }
}
