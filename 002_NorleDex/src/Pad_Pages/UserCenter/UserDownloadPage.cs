/*
 * Lists the user's download history in a horizontally scrolling list, fetching pages of 16 from a
 * JSON endpoint and appending them to an observable collection bound to the view. Loading the page
 * fetches the first page and then hooks the scroll bar, so that nearing its end fetches the next
 * page. A next-page and total-page counter pair decides when paging stops. A delete image asks the
 * server to remove an entry and drops it locally on success. A tap copies the entry into the
 * shared selected-app object before opening the app page.
 */
using Newtonsoft.Json;
using NorleDex.Common;
using NorleDex.Common.Expand;
using NorleDex.Common.Models;
using NorleDex.Common.Models.UserCenter;
using NorleDex.Models;
using NorleDex.PageViews;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace NorleDex.Pad_Pages.UserCenter
{
    public partial class UserDownloadPage : BasePage
    {
        private ObservableCollection<ItemForDownLoad> _listForDownLoad = new ObservableCollection<ItemForDownLoad>();

        public ObservableCollection<ItemForDownLoad> ListForDownLoad
        {
            get { return _listForDownLoad; }
            set
            {
                _listForDownLoad = value;
                OnNotifyPropertyChanged("ListForDownLoad");
            }
        }

        private int nextPageForDownLoad = 1;
        /// <summary>
        /// The page size is kept as text and formatted straight into the query string.
        /// </summary>
        private string pageSizeForDown = "16";
        private int totalPagesForDownLoad;
        private bool isLoadForDownLoad;

        public UserDownloadPage()
        {
            this.InitializeComponent();
            this.Loaded += UserDownloadPage_Loaded;
        }

        private async void UserDownloadPage_Loaded(object sender, RoutedEventArgs e)
        {
            // The first page is awaited before the scroll handler is attached. There is no refresh
            // path here: every call appends the next page to whatever is already listed.
            await GetDownLoadList();
            var scrollBarForDownload = VisualHelp.GetHorizontalScrollBar(this.ListViewForDownload);
            if (scrollBarForDownload != null)
            {
                scrollBarForDownload.ValueChanged += this.scrollBarForDownload_ValueChanged;
            }
        }

        /// <summary>
        /// Asks for more when the scroll value is within two units of Maximum, and only while
        /// nextPage is at most totalPages. totalPages starts at 0, so nothing loads from scrolling
        /// before a first page has set it.
        /// </summary>
        private async void scrollBarForDownload_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            var scrollBar = sender as ScrollBar;
            if (scrollBar != null && e.NewValue >= scrollBar.Maximum - 2)
            {
                //加载更多
                if (nextPageForDownLoad <= totalPagesForDownLoad)
                {
                    await GetDownLoadList();
                }
            }
        }

        /// <summary>
        /// 获取下载列表
        /// </summary>
        private async Task GetDownLoadList()
        {
            try
            {
                // The busy flag is checked inside the outer try. An early return here skips every
                // reset below and leaves the running load to clear the flag.
                if (isLoadForDownLoad)
                {
                    return;
                }
                isLoadForDownLoad = true;
                var json =
                    await
                        HttpHelp.GetString(
                            String.Format("http://api.example/history/glist?page={0}&page_size={1}", nextPageForDownLoad, pageSizeForDown));
                if (json.IsNotNullOrEmpty())
                {
                    // Parse errors are swallowed by this inner catch, so the outer catch and its
                    // toast are reached only by failures outside it, such as the request itself.
                    try
                    {
                        JsonForDownLoad result = ExpandForConvert.Deserialize<JsonForDownLoad>(json);
                        if (result != null && result.list != null && result.list.Count > 0)
                        {
                            // Example: a page reporting current 1 of 3 sets next to 2 and total to
                            // 3. Without page info the counters stay put, so the same page number
                            // is requested again.
                            if (result.page != null)
                            {
                                nextPageForDownLoad = result.page.current + 1;
                                totalPagesForDownLoad = result.page.totalPages;
                            }
                            foreach (var model in result.list)
                            {
                                ListForDownLoad.Add(model);
                            }
                        }
                    }
                    catch
                    {
                    }
                    finally
                    {
                        isLoadForDownLoad = false;
                    }
                }
                // The flag is cleared on each path a started load can take: by the inner finally
                // after parsing, here when the response is empty, and by the outer catch when the
                // request throws.
                isLoadForDownLoad = false;
                PublicStatic.PadModeMainPage.BusyForGet.Visibility = Visibility.Hidden;
            }
            catch
            {
                isLoadForDownLoad = false;
                PublicStatic.PadModeMainPage.BusyForGet.Visibility = Visibility.Hidden;
                ToastHelp.ShowPadToast("网络连接出错，请稍后重试", 2);
            }
        }

        /// <summary>
        /// 删除软件
        /// </summary>
        private async void ImageForDownLoadDelete_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var image = sender as Image;
            if (image != null)
            {
                // Marking the event handled stops the tap from bubbling further up the element
                // tree, where an enclosing Grid's handler could also open the app page.
                e.Handled = true;
                var seletedItem = image.Tag as ItemForDownLoad;
                if (seletedItem != null)
                {
                    try
                    {
                        var json =
                            await HttpHelp.GetString("http://api.example/history/del?app_id=" + seletedItem.id);
                        if (json.IsNotNullOrEmpty())
                        {
                            HttpResult result = ExpandForConvert.Deserialize<HttpResult>(json);
                            // Code "1" removes the entry locally; any other code shows the
                            // server's msg and keeps the entry.
                            if (result.code == "1")
                            {
                                ListForDownLoad.Remove(seletedItem);
                                return;
                            }
                            ToastHelp.ShowPadToast(result.msg, 2);
                        }
                    }
                    catch
                    {
                        ToastHelp.ShowPadToast("网络连接出错，请稍后重试", 2);
                    }
                }
            }
        }

        private void Grid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var sendItem = sender as Grid;
            if (sendItem != null)
            {
                ItemForDownLoad item = sendItem.Tag as ItemForDownLoad;
                if (item != null)
                {
                    // The four fields are written into the existing shared NowSelectedShareApp
                    // object. RecommendAppPage is created without arguments, so this object is how
                    // the chosen app reaches it.
                    PublicStatic.NowSelectedShareApp.id = item.id;
                    PublicStatic.NowSelectedShareApp.logo = item.logo;
                    PublicStatic.NowSelectedShareApp.ms_id = item.ms_id;
                    PublicStatic.NowSelectedShareApp.title = item.title;
                    RecommendAppPage page = new RecommendAppPage();
                    PublicStatic.PadModeMainPage.FrameForPage.NavigationService.Navigate(page);
                }
            }
        }
    }
}
