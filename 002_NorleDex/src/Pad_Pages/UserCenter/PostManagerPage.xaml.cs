/*
 * Shows the user's posts ("0") or replies ("1") in a paged list bound to ListForUserPostList.
 * GetPostList fetches one page of JSON for the current type and page index, deserializes it, and
 * appends the items, clearing the list first on a refresh. The Loaded handler loads page 1 and
 * hooks the list's vertical scroll bar, whose handler asks for nextPage when scrolled near the
 * bottom. The tab handler resets the type and paging. All loading paths share the isLoaded flag,
 * so only one request runs at a time.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Windows.UI.Input;
using NorleDex.Common.Expand;
using NorleDex.Common.Models.UserCenter;
using NorleDex.Models;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Collections.ObjectModel;
using NorleDex.Common;
using System.Windows.Input;
namespace NorleDex.Pad_Pages.UserCenter
{
    public partial class PostManagerPage : BasePage
    {

        /// <summary>
        /// Items are cleared and added in place, so ObservableCollection change events, not the
        /// setter, update the bound list during loading.
        /// </summary>
        private ObservableCollection<ItemForUserPost> _ListForUserPostList = new ObservableCollection<ItemForUserPost>();


        public ObservableCollection<ItemForUserPost> ListForUserPostList
        {
            get
            {
                return _ListForUserPostList;
            }
            set
            {
                _ListForUserPostList = value;
                // Replacing the whole collection raises a notification so bindings re-read the new
                // instance.
                OnNotifyPropertyChanged("ListForUserPostList");
            }
        }

        public PostManagerPage()
        {
            InitializeComponent();
            // Points XAML bindings at this page, so they resolve ListForUserPostList and
            // ViewBbsDetailsCommand.
            DataContext = this;
            ViewBbsDetailsCommand = new DelegateCommand(ViewBbsDetails);
            Loaded += PostManagerPage_Loaded;
            // Sized once from the main window here, e.g. a 1080×1920 window gives a list of
            // 690×1772.
            ListViewForUserPostList.Height = PublicStatic.MainWindow.Height - 390;
            ListViewForUserPostList.Width = PublicStatic.MainWindow.Width - 148;
            DebugHelper.PrintMsgInConsole(PublicStatic.MainWindow.Height+"--Height");
            Console.WriteLine(PublicStatic.MainWindow.Height+"--Height");
        }

        /// <summary>
        /// Page index for the next request: it starts at 1, becomes the server's current page + 1
        /// after each non-empty response, and the tabs reset it to 1.
        /// </summary>
        private int nextPage = 1;

        /// <summary>
        /// Sent as the is_reply query value.
        /// </summary>
        private string currentListType = "0";

        #region 点击回复详情
        void ViewBbsDetails(object obj)
        {
            // The command parameter is the clicked item; null or any other type does nothing.
            ItemForUserPost itemForBBS = obj as ItemForUserPost;
            if (null != itemForBBS)
            {
                DebugHelper.PrintMsgInConsole("点击帖子详情," + itemForBBS.id);
                PublicStatic.PadModeMainPage.FrameForPage.NavigationService.Navigate(new BBSDetailsPage_UserC(itemForBBS.id));
            }
        }
        #endregion

        async void PostManagerPage_Loaded(object sender, RoutedEventArgs e)
        {
            //第一次读取
            if (ListForUserPostList.Count <= 0)
            {
                // Loaded can fire more than once; a list that already has items is kept rather
                // than fetched again.
                await GetPostList(true, currentListType, nextPage);
            }
            //滚动条值改变事件
            ScrollBar scrollBar = VisualHelp.GetVerticalScrollBar(ListViewForUserPostList);
            if (null != scrollBar)
            {
                scrollBar.ValueChanged += scrollBar_ValueChanged;
            }
        }

        async void scrollBar_ValueChanged(object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e)
        {
            ScrollBar scrollBar = sender as ScrollBar;
            if (null != scrollBar)
            {
                // Loads when within 2 units of the end, e.g. Maximum 500 and NewValue 498. Until a
                // response carries page data totalPages is 0, so no page loads; after the last
                // page, nextPage exceeds totalPages and loading stops.
                if (e.NewValue >= (scrollBar.Maximum - 2) && nextPage <= totalPages)
                {
                    await GetPostList(false, currentListType, nextPage);
                }
            }
        }

        int totalPages;

        public DelegateCommand ViewBbsDetailsCommand { get; set; }

        private bool isLoaded;

        private async Task GetPostList(bool isRefresh, string isReply, int pageIndex)
        {
            // Returns at once while a request is running, so overlapping scroll events can't load
            // the same page twice.
            if (isLoaded)
            {
                return;
            }
            try
            {
                isLoaded = true;
                if (null != BusyForGet)
                {
                    BusyForGet.Visibility = System.Windows.Visibility.Visible;
                }
                // Pages hold ten items; e.g. isReply "1", pageIndex 2 gives
                // is_reply=1&page=2&page_size=10.
                string resultString =
                    await HttpHelp.GetString(string.Format("http://winapi.example/V2discuss/userDiscuss?is_reply={0}&page={1}&page_size=10", isReply, pageIndex));
                if (resultString.IsNotNullOrEmpty())
                {
                    JsonForUserPost jsonForIntegralShop = resultString.Deserialize<JsonForUserPost>();
                    if (null != jsonForIntegralShop && null != jsonForIntegralShop.items && jsonForIntegralShop.items.Count > 0)
                    {
                        if (isRefresh)
                        {
                            // The old items are cleared only once new data has arrived, so they
                            // stay visible while a refresh loads.
                            ListForUserPostList.Clear();
                        }
                        if (null != jsonForIntegralShop.page)
                        {
                            // E.g. current 2 gives nextPage 3. Without page data, the paging
                            // fields keep their old values.
                            nextPage = jsonForIntegralShop.page.current + 1;
                            totalPages = jsonForIntegralShop.page.totalPages;
                        }
                        foreach (var itemForIntegralShop in jsonForIntegralShop.items)
                        {
                            ListForUserPostList.Add(itemForIntegralShop);
                        }
                    }
                    else if (isRefresh)
                    {
                        //该分类没有帖子时清空上一分类的列表
                        ListForUserPostList.Clear();
                    }
                }
            }
            catch
            {
            }
            finally
            {
                // Any failure is swallowed and leaves the list as it was; resetting the flag here
                // lets later calls proceed.
                isLoaded = false;
                BusyForGet.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        /// <summary>
        /// Both tabs reset to page 1 and refresh. If a load is still running, the refresh waits
        /// for it to end, so the list and paging follow the tab chosen last.
        /// </summary>
        private async void tbtn_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            ToggleButton button = sender as ToggleButton;
            while (isLoaded)
            {
                await Task.Delay(50);
            }
            if (null != button)
            {
                // Only these two button names load data; any other name does nothing.
                switch (button.Name)
                {
                    case "tbtn_Post":
                        currentListType = "0";
                        nextPage = 1;
                        await GetPostList(true, currentListType, nextPage);
                        break;
                    case "tbtn_Reply":
                        currentListType = "1";
                        nextPage = 1;
                        await GetPostList(true, currentListType, nextPage);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Start (Old) and end (New) touch coordinates that SViewer_TouchLeave compares.
        /// </summary>
        public double OldX = 0.0;
        public double OldY = 0.0;

        public double NewX = 0.0;
        public double NewY = 0.0;

        void SViewer_TouchDown(object sender, TouchEventArgs e)
        {
        }

        void SViewer_TouchLeave(object sender, TouchEventArgs e)
        {
            //360滑动届结束时停留的点在360滑动起始位置左右150像素就是横向滑动
            if (Math.Abs(OldX - NewX) >= 150 && Math.Abs(OldY - NewY) <= 150)
            {
                ListViewForUserPostList.IsHitTestVisible = false;
                DebugHelper.PrintMsgInConsole("SViewer Hor");
            }
            //360滑动结束时停留的点在orign点上下150像素就是上下滑动
            else if (Math.Abs(OldX - NewX) <= 150 && Math.Abs(OldY - NewY) >= 150)
            {
                ListViewForUserPostList.IsHitTestVisible = true;
                DebugHelper.PrintMsgInConsole("SViewer Ver");
            }
        }

    }
}
