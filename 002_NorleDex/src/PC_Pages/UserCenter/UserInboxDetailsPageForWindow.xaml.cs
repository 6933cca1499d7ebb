/*
 * Shows one conversation thread, fetched page by page for the id given to the constructor, and
 * appends each page to ListForUserInbox, which the page binds to through its own DataContext.
 * Loading starts on Loaded and continues when the list's vertical scroll bar nears its end. A
 * reply dialog that closes with true resets to page 1 and reloads. GetInboxList is the single
 * fetch path: isLoaded keeps only one request running, and nextPage and totalPages carry paging
 * state between calls. After each fetch, the first item's reply button is revealed and the title
 * is taken from that item.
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
using System.Windows.Input;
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
    /// UserInboxDetailsPageForWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UserInboxDetailsPageForWindow : Page, INotifyPropertyChanged
    {
        /// <summary>
        /// Set while a request is in flight. GetInboxList returns at once when it is true, so
        /// scroll events fired during a fetch never start a second request.
        /// </summary>
        private bool isLoaded;

        //临时记录总页数
        int totalPages;

        /// <summary>
        /// Conversation id sent as the id query value of every request.
        /// </summary>
        private int id;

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
            // Replacing the collection raises the change notice so bindings switch to the new
            // instance. GetInboxList only clears and adds to the existing one.
            set { _ListForUserInbox = value; OnNotifyPropertyChanged("ListForUserInbox"); }
        }

        public DelegateCommand UserInboxReplyCommand { get; set; }

        /// <summary>
        /// Page index the next request asks for. GetInboxList sets it to the response's current
        /// page plus one, e.g. after page 2 of 3 it becomes 3. totalPages stays zero until a
        /// response carries page data, so scrolling loads nothing before then.
        /// </summary>
        int nextPage = 1;
        public UserInboxDetailsPageForWindow(int id)
        {
            InitializeComponent();
            this.id = id;
            // Binding the page to itself lets the XAML reach ListForUserInbox and
            // UserInboxReplyCommand.
            this.DataContext = this;

            UserInboxReplyCommand = new DelegateCommand(UserInboxReply);

            Loaded += UserInboxDetailsPageForWindow_Loaded;
        }

        private async void UserInboxDetailsPageForWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Skips the first fetch when Loaded fires on an instance that already holds items, so
            // they are not fetched again.
            if (ListForUserInbox.Count <= 0)
            {
                await GetInboxList(true, nextPage);
            }
            //获得listbox内置scrollviewer的引用,注册滚动条滚动事件
            var scrollBar = VisualHelp.GetVerticalScrollBar(ListViewForUserInBoxDetails);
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
                // Loads more only when the thumb is within 2 units of the bottom and pages remain.
                // With totalPages 3 and nextPage 4, nothing is requested.
                if ((e.NewValue >= scrollBar.Maximum - 2) && nextPage <= totalPages)
                {
                    await GetInboxList(false, nextPage);
                }
            }
        }

        private async void UserInboxReply(object obj)
        {
            var item = obj as ItemForUserInbox;
            if (item != null)
            {
                UserInboxReplyWindow replyWindow = new UserInboxReplyWindow(item._id);

                // The thread is reloaded from page 1 only when the dialog returns true. The
                // refresh replaces the current items once the first page arrives.
                if ((bool)replyWindow.ShowDialog())
                {
                    nextPage = 1;
                    await GetInboxList(true, nextPage);
                }
            }
        }

        private async Task GetInboxList(bool isRefresh, int pageIndex)
        {
            if (isLoaded == true) return;
            try
            {
                isLoaded = true;
                BusyForGet.Visibility = Visibility.Visible;
                //通过page_size设置分页大小
                string url = string.Format("http://winapi.example/inbox/detail?id={0}&page={1}&page_size=10", id, pageIndex);
                string str = await HttpHelp.GetString(url);   //通过请求获取服务器数据

                // A null or empty response, or one without items, leaves the list and paging state
                // unchanged, so a failed refresh keeps the old items.
                if (str.IsNotNullOrEmpty())
                {
                    var jsonModel = str.Deserialize<JsonForUserInbox>();
                    if (jsonModel != null && jsonModel.items != null && jsonModel.items.Count > 0)
                    {
                        if (isRefresh)
                        {
                            ListForUserInbox.Clear();
                        }

                        if (jsonModel.page != null)
                        {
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
                // Runs even when the request or parsing throws and the exception is discarded by
                // the empty catch. This means the flag and busy indicator are always reset and
                // later scrolls can load again.
                isLoaded = false;
                BusyForGet.Visibility = Visibility.Hidden;
            }

            //追加完数据后再显示回复按钮
            if (ListForUserInbox.Count > 0)
            {
                // Runs after every fetch, failed ones included, as long as items are shown. Only
                // the first item's BtnReply is made visible.
                DisplayRelpyButton();

                // The title is set once, from the first item's message_t, and kept through later
                // pages and refreshes.
                if (string.IsNullOrEmpty(PageTitle.Text))
                {
                    PageTitle.Text = ListForUserInbox[0].message_t;
                }
            }
        }

        //点此返回按钮返回上一界面
        private void img_BackButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Goes back through the shared UserCenterFrame, the frame the inbox list navigates
            // into when it opens this page.
            if (UserCenterPageForWindow.UserCenterFrame.NavigationService.CanGoBack)
            {
                UserCenterPageForWindow.UserCenterFrame.NavigationService.GoBack();
            }
        }

        //显示回复按钮
        private void DisplayRelpyButton()
        {
            // Right after items are added, the container for item 0 may not exist yet. Forcing a
            // layout pass generates it so its button can be found.
            ListBoxItem targetListboxItem = ListViewForUserInBoxDetails.ItemContainerGenerator.ContainerFromIndex(0) as ListBoxItem;
            if (targetListboxItem == null)
            {
                //如果第一项为空尝试刷新
                ListViewForUserInBoxDetails.UpdateLayout();
                targetListboxItem = ListViewForUserInBoxDetails.ItemContainerGenerator.ContainerFromIndex(0) as ListBoxItem;
            }

            if (targetListboxItem != null)
            {
                // Searches the item's visual tree for a Button named BtnReply. If none is found,
                // nothing changes.
                var BtnReply = VisualHelp.FindVisualChildByControlName<Button>(targetListboxItem, "BtnReply");
                if (BtnReply != null)
                {
                    BtnReply.Visibility = Visibility.Visible;
                }
            }
        }
    }
}
