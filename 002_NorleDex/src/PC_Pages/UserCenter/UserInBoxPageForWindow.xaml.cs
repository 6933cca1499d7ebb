/*
 * Lists the user's inbox page by page into ListForUserInbox, which is bound through the page's own
 * DataContext. The first page loads on Loaded, and further pages load when the list's vertical
 * scroll bar nears its end, all through GetInboxList. In that method, isLoaded allows one request
 * at a time, and nextPage and totalPages carry paging state. The item commands either open a modal
 * reply window for the item's _id or navigate the shared UserCenterFrame to
 * UserInboxDetailsPageForWindow for that _id.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using NorleDex.Common;
using NorleDex.Common.Expand;
using NorleDex.Common.Models.UserCenter;
using NorleDex.WindowViews.UserCenter;

namespace NorleDex.PC_Pages.UserCenter
{
    /// <summary>
    /// UserInBoxPageForWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UserInBoxPageForWindow : Page, INotifyPropertyChanged
    {
        /// <summary>
        /// True while a request runs. GetInboxList returns at once when it is set, so repeated
        /// scroll events cannot stack requests.
        /// </summary>
        private bool isLoaded;

        //临时记录总页数
        int totalPages;

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnNotifyPropertyChanged([CallerMemberName]string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private ObservableCollection<ItemForUserInbox> _ListForUserInbox = new ObservableCollection<ItemForUserInbox>();
        public ObservableCollection<ItemForUserInbox> ListForUserInbox
        {
            get { return _ListForUserInbox; }
            set { _ListForUserInbox = value; OnNotifyPropertyChanged("ListForUserInbox"); }
        }

        public DelegateCommand UserInboxReplyCommand { get; set; }
        public DelegateCommand UserInboxDetailsCommand { get; set; }

        /// <summary>
        /// Next page to request, starting at 1 and advanced only by successful responses with page
        /// data.
        /// </summary>
        int nextPage = 1;
        public UserInBoxPageForWindow()
        {
            InitializeComponent();
            // Lets the XAML bind to ListForUserInbox and both commands on this instance.
            this.DataContext = this;

            UserInboxReplyCommand = new DelegateCommand(UserInboxReply);
            UserInboxDetailsCommand = new DelegateCommand(UserInboxDetails);

            Loaded += UserInBoxPageForWindow_Loaded;
        }

        private async void UserInBoxPageForWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // An instance that already has items keeps them when Loaded fires again instead of
            // fetching page 1 anew.
            if (ListForUserInbox.Count <= 0)
            {
                await GetInboxList(true, nextPage);
            }
            //获得listbox内置scrollviewer的引用,注册滚动条滚动事件
            var scrollBar = VisualHelp.GetVerticalScrollBar(ListViewForUserInBox);
            if (scrollBar != null)
            {
                scrollBar.ValueChanged += scrollBar_ValueChanged;
            }
        }

        //滚动条滚动事件
        private async void scrollBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            ScrollBar scrollBar = sender as ScrollBar;
            if (scrollBar != null)
            {
                // Fires within 2 units of the scroll maximum while nextPage does not exceed
                // totalPages. Since totalPages starts at zero, no scroll load happens before a
                // response sets it.
                if ((e.NewValue >= scrollBar.Maximum - 2) && nextPage <= totalPages)
                {
                    await GetInboxList(false, nextPage);
                }
            }
        }

        private void UserInboxReply(object obj)
        {
            var item = obj as ItemForUserInbox;
            if (item != null)
            {
                UserInboxReplyWindow replyWindow = new UserInboxReplyWindow(item._id);
                // The list is not reloaded after the dialog closes, whatever it returns.
                replyWindow.ShowDialog();
            }
        }

        private void UserInboxDetails(object obj)
        {
            var item = obj as ItemForUserInbox;
            if (item != null)
            {
                DebugHelper.PrintMsgInConsole("详情：" + item._id);
                // Each call creates a new details page, so every opened thread starts with empty
                // state and loads its own first page.
                UserCenterPageForWindow.UserCenterFrame.NavigationService.Navigate(new UserInboxDetailsPageForWindow(item._id));
            }
        }

        private async Task GetInboxList(bool isRefresh, int pageIndex)
        {
            if (isLoaded == true) return;
            try
            {
                isLoaded = true;
                BusyForGet.Visibility = Visibility.Visible;

                string url = string.Format("http://winapi.example/inbox/index?page={0}&page_size=10", pageIndex);
                string str = await HttpHelp.GetString(url);   //通过请求获取服务器数据

                if (str.IsNotNullOrEmpty())
                {
                    var jsonModel = str.Deserialize<JsonForUserInbox>();
                    // A null or empty body, or one with no items, changes neither the list nor the
                    // paging fields.
                    if (jsonModel != null && jsonModel.items != null && jsonModel.items.Count > 0)
                    {
                        //刷新则先清除原数据
                        if (isRefresh)
                        {
                            // Clearing waits until new items have arrived, so a refresh that
                            // returns nothing keeps the old list on screen.
                            ListForUserInbox.Clear();
                        }

                        if (jsonModel.page != null)
                        {
                            // Example: a response for page 1 of 5 sets nextPage to 2 and
                            // totalPages to 5. Without page data, both keep their old values.
                            nextPage = jsonModel.page.current + 1;
                            totalPages = jsonModel.page.totalPages;
                        }
                        foreach (var item in jsonModel.items)
                        {
                            ListForUserInbox.Add(item);
                        }
                    }
                }
            }
            catch
            {

            }
            finally
            {
                // Always runs, including after exceptions discarded by the empty catch, so the
                // busy indicator hides and the next scroll can fetch again.
                isLoaded = false;
                BusyForGet.Visibility = Visibility.Hidden;
            }
        }
    }
}
