/*
 * Lists the user's download history in one list view with scroll loading and per-row delete and
 * recommend actions. GetSearchApp fetches 16 records per page, with nextPage as cursor and isLoad
 * as busy flag. A refresh restarts at page one and replaces the rows, while a scroll call appends.
 * The Loaded handler fetches the first page and then hooks the list's scroll bar and the main
 * page's MoveToTop event. A CollectionChanged handler shows or hides the empty-state text as the
 * row count changes.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using NorleDex.Common;
using NorleDex.Common.Expand;
using NorleDex.Common.Models;
using NorleDex.Common.Models.UserCenter;
using NorleDex.Controls;
using NorleDex.Models;
using NorleDex.PC_Pages.UserCenter;

namespace NorleDex.WindowViews.UserCenter
{
    /// <summary>
    /// 下载记录
    /// </summary>
    public partial class UserDownloadPageForWindow : BasePage
    {
        private ObservableCollection<ItemForDownLoad> _listForApp = new ObservableCollection<ItemForDownLoad>();
        public ObservableCollection<ItemForDownLoad> ListForApp
        {
            get { return _listForApp; }
            set
            {
                _listForApp = value;
                OnNotifyPropertyChanged("ListForApp");
            }
        }

        /// <summary>
        /// Busy flag: while a GetSearchApp call is pending, further calls return at once.
        /// </summary>
        private bool isLoad;
        private int nextPage = 1;
        /// <summary>
        /// Scroll loading runs only while nextPage &lt;= totalPages; it stays 0 until a load
        /// succeeds with page info.
        /// </summary>
        private int totalPages;

        public UserDownloadPageForWindow()
        {
            InitializeComponent();
            // Subscribes to the collection made by the field initializer, so adds, removes and
            // clears on it update the empty-state text.
            ListForApp.CollectionChanged += ListForApp_CollectionChanged;
            Loaded += UserDownloadPageForWindow_Loaded;
        }

        private void ListForApp_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Clear raises a reset with Count 0, so a refresh shows the text briefly until the new
            // rows are added.
            if (ListForApp.Count <= 0)
            {
                TxtNoData.Visibility = Visibility.Visible;
            }
            else
            {
                TxtNoData.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// The scroll handler is attached only after the first page has been awaited.
        /// </summary>
        private async void UserDownloadPageForWindow_Loaded(object sender, RoutedEventArgs e)
        {
            //初次加载
            await GetSearchApp(true);
            //滚动加载
            VisualHelp.GetVerticalScrollBar(ListViewForApp).ValueChanged += scrollBar_ValueChanged;
            //通知滚动
            if (PublicStatic.MainPageForWindow != null) PublicStatic.MainPageForWindow.MoveToTop += MainPageForWindow_MoveToTop;
        }
        //回到顶部
        private void MainPageForWindow_MoveToTop(object sender, EventArgs e)
        {
            ScrollViewer scrollViewer = VisualHelp.FindVisualChildByName<ScrollViewer>(ListViewForApp, "ScrollViewer");
            if (scrollViewer != null)
            {
                scrollViewer.ScrollToTop();
            }
        }
        //滚动加载
        private async void scrollBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            ScrollBar scrollBar = sender as ScrollBar;
            if (scrollBar != null)
            {
                // Loads when within 2 units of the end, for example value 498 with Maximum 500.
                if (e.NewValue >= scrollBar.Maximum - 2)
                {
                    if (nextPage <= totalPages)
                    {
                        await GetSearchApp(false);
                    }
                }
            }
        }

        private async Task GetSearchApp(bool isRefresh)
        {
            try
            {
                // The busy check sits inside the try with no finally. An early return leaves the
                // flag and busy indicator to the call already running, and each branch below
                // resets them itself.
                if (isLoad)
                {
                    return;
                }
                isLoad = true;
                BusyForGet.Visibility = Visibility.Visible;
                //刷新时从第一页重新加载
                if (isRefresh)
                {
                    // A refresh always restarts at page one, whatever the cursor held.
                    nextPage = 1;
                }
                string getString = await HttpHelp.GetString($"http://winapi.example/history/glist?page={nextPage}&page_size={16}");
                if (getString.IsNotNullOrEmpty())
                {
                    JsonForDownLoad jsonResult = getString.Deserialize<JsonForDownLoad>();
                    if (jsonResult != null && jsonResult.list != null && jsonResult.list.Count > 0)
                    {
                        if (isRefresh)
                        {
                            // Old rows are cleared only once a non-empty page has arrived.
                            ListForApp.Clear();
                        }
                        if (jsonResult.page != null)
                        {
                            // Current 1 with totalPages 4 gives nextPage 2; after page 4, nextPage
                            // is 5 and scrolling stops.
                            nextPage = jsonResult.page.current + 1;
                            totalPages = jsonResult.page.totalPages;
                        }
                        foreach (ItemForDownLoad itemForClassification in jsonResult.list)
                        {
                            ListForApp.Add(itemForClassification);
                        }
                        isLoad = false;
                    }
                    else
                    {
                        // An empty first page hides the list view and shows the empty text; an
                        // empty page from scrolling changes neither.
                        if (isRefresh)
                        {
                            TxtNoData.Visibility = Visibility.Visible;
                            ListViewForApp.Visibility = Visibility.Hidden;
                        }
                        isLoad = false;
                    }
                    BusyForGet.Visibility = Visibility.Hidden;
                }
                else
                {
                    isLoad = false;
                    BusyForGet.Visibility = Visibility.Hidden;
                }
            }
            catch (Exception e)
            {
                isLoad = false;
                BusyForGet.Visibility = Visibility.Hidden;
                ToastHelp.ShowPadToast("网络异常", 2);
            }
        }

        //删除记录
        private async void BtnForDelete_OnClick(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            if (button != null)
            {
                var seletedItem = button.Tag as ItemForDownLoad;
                if (seletedItem != null)
                {
                    try
                    {
                        // The row is removed before the request is sent and the reply is not read,
                        // so the list does not wait on the server. A thrown error only shows a
                        // toast.
                        ListForApp.Remove(seletedItem);
                        await HttpHelp.GetString("http://winapi.example/history/del?app_id=" + seletedItem.id);
                    }
                    catch (Exception exception)
                    {
                        ToastHelp.ShowPadToast("网络连接出错，请稍后重试", 2); 
                    }
                }
            }
        }

        //详情推荐
        private void BtnForRecommend_OnClick(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            if (button != null)
            {
                var seletedItem = button.Tag as ItemForDownLoad;
                if (seletedItem != null)
                {
                    // Copies the row's id, logo, ms_id and title into the shared
                    // NowSelectedShareApp object, which must already exist, before navigating.
                    PublicStatic.NowSelectedShareApp.id = seletedItem.id;
                    PublicStatic.NowSelectedShareApp.logo = seletedItem.logo;
                    PublicStatic.NowSelectedShareApp.ms_id = seletedItem.ms_id;
                    PublicStatic.NowSelectedShareApp.title = seletedItem.title;
                    RecommendAppPageForWindow recommendAppPage = new RecommendAppPageForWindow();
                    // Navigation goes through the shared UserCenterFrame; when it is null the
                    // click does nothing.
                    if (UserCenterPageForWindow.UserCenterFrame != null)
                    {
                        UserCenterPageForWindow.UserCenterFrame.NavigationService.Navigate(recommendAppPage);
                    }
                }
            }
        }
    }
}
