/*
 * Shows the messages of one inbox thread, chosen by the id passed to the constructor, and lets the
 * user reply to it. Loading follows the inbox list's scheme: a fetch on Loaded when the list is
 * empty, then further pages of ten as the scroll bar nears its end. The scroll handler and
 * GetInboxList share nextPage, totalPages and isLoaded. After a fetch that leaves items in the
 * list, the first item's reply button is made visible and an empty title is filled from the first
 * message. A reply the dialog confirms resets paging and reloads the thread from page one.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using NorleDex.Common;
using NorleDex.Common.Expand;
using NorleDex.Common.Models.UserCenter;
using NorleDex.Models;
using NorleDex.PC_Pages;
using NorleDex.PC_Pages.UserCenter;

namespace NorleDex.Pad_Pages.UserCenter
{
    /// <summary>
    /// UserInboxDetailsPage.xaml 的交互逻辑
    /// </summary>
    public partial class UserInboxDetailsPage : BasePage
    {
        public ObservableCollection<ItemForUserInbox> ListForUserInbox
        {
            get { return _ListForUserInbox; }
            set
            {
                _ListForUserInbox = value;
                OnNotifyPropertyChanged("ListForUserInbox");
            }
        }
        ObservableCollection<ItemForUserInbox> _ListForUserInbox = new ObservableCollection<ItemForUserInbox>();
        private int nextPage = 1;
        private bool isLoaded = false;
        private int totalPages = 0;

        // 回复命令
        public DelegateCommand UserInboxReplyCommand { set; get; }

        /// <summary>
        /// Id of the message whose thread is shown. It is fixed for the page's lifetime and sent
        /// with every fetch.
        /// </summary>
        private int id = 0;


        public UserInboxDetailsPage(int id)
        {
            InitializeComponent();
            this.id = id;
            DataContext = this;
            UserInboxReplyCommand = new DelegateCommand(UserInboxReply);
            this.Loaded += UserInboxDetailsPage_Loaded;

            // Sized once from the main window, 300 pixels shorter and 148 narrower.
            ListViewForUserInBoxDetails.Height = PublicStatic.MainWindow.Height - 300;
            ListViewForUserInBoxDetails.Width = PublicStatic.MainWindow.Width - 148;
        }


        async void UserInboxDetailsPage_Loaded(object sender, RoutedEventArgs e)
        {
            if (ListForUserInbox.Count <= 0)
                await GetInboxList(true, nextPage);

            ScrollBar scrollBar = VisualHelp.GetVerticalScrollBar(ListViewForUserInBoxDetails);
            if (scrollBar != null)
                scrollBar.ValueChanged += scrollBar_ValueChanged;

        }
        async void scrollBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            var scrollBar = sender as ScrollBar;
            // Same paging guard as the inbox list: the scroll position is within 2 units of the
            // bottom and nextPage is at most totalPages.
            if (scrollBar != null && e.NewValue >= scrollBar.Maximum - 2 && nextPage <= totalPages)
                await GetInboxList(false, nextPage);
        }

        async void UserInboxReply(object obj)
        {
            ItemForUserInbox curitem = obj as ItemForUserInbox;

            if (curitem != null)
            {
                var inReplyWindow = new UserInboxReplyWindow(curitem._id) { WindowState = WindowState.Maximized };
                // A true dialog result resets nextPage to 1 and reloads with refresh, so the list
                // is rebuilt from the server. Any other result leaves the list as it is.
                if ((bool)inReplyWindow.ShowDialog())
                {
                    nextPage = 1;
                    await GetInboxList(true, nextPage);
                }
            }
        }


        private async System.Threading.Tasks.Task GetInboxList(bool isRefresh, int pageIndex)
        {
            string result = null;
            // Kept outside the try, so a call made while a fetch runs leaves its flag and busy
            // control alone; the finally belongs to the running fetch.
            if (isLoaded) return;
            isLoaded = true;
            try
            {
                BusyForGet.Visibility = Visibility.Visible;

                // Sends both the thread id and the page index, with ten items per page.
                result = await HttpHelp.GetString(string.Format("http://winapi.ixrelor.com/inbox/detail?id={0}&page={1}&page_size=10", id, pageIndex));

                if (result.IsNotNullOrEmpty())
                {
                    var userInbox = result.Deserialize<JsonForUserInbox>();
                    if (userInbox != null && userInbox.items != null && userInbox.items.Count > 0)
                    {
                        // Cleared only when the response has items, so a failed reload after a
                        // reply keeps the current messages.
                        if (isRefresh) ListForUserInbox.Clear();

                        if (userInbox.page != null)
                        {
                            // nextPage is the server's current page plus one. Example: current 1
                            // and totalPages 2 allow exactly one more scroll fetch.
                            nextPage = userInbox.page.current + 1;
                            totalPages = userInbox.page.totalPages;
                        }

                        foreach (var item in userInbox.items)
                        {
                            ListForUserInbox.Add(item);
                        }
                    }
                }
            }
            catch (Exception mye)
            {

            }
            finally
            {
                // Reset in finally so that a thrown request still frees the next fetch and hides
                // the busy indicator.
                isLoaded = false;
                BusyForGet.Visibility = Visibility.Collapsed;
            }

            // Runs after finally, on every call that fetched, whenever items are present.
            if (ListForUserInbox.Count > 0)
            {
                // Only the container at index 0 has its reply button shown, so the visible reply
                // action always belongs to the first message.
                DisplayRelpyButton();

                // The title is set only while it is empty, so later pages and reloads keep the
                // first title.
                if (string.IsNullOrEmpty(PageTitle.Text))
                    PageTitle.Text = ListForUserInbox[0].message_t;
            }
        }

        private void img_BackButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Goes back within the user-centre frame that the inbox list navigated in. Without
            // back history, the click does nothing.
            if (PageViews.UserCenterPage.UCPadFrame.NavigationService.CanGoBack)
                PageViews.UserCenterPage.UCPadFrame.NavigationService.GoBack();
        }

        /// <summary>
        /// 显示回复按钮
        /// </summary>
        private void DisplayRelpyButton()
        {
            // Right after items are added, the first container may not be generated yet.
            // UpdateLayout forces generation, and if the container is still missing, nothing
            // changes.
            ListBoxItem lvi = ListViewForUserInBoxDetails.ItemContainerGenerator.ContainerFromIndex(0) as ListBoxItem;
            if (lvi == null)
            {
                ListViewForUserInBoxDetails.UpdateLayout();
                lvi = ListViewForUserInBoxDetails.ItemContainerGenerator.ContainerFromIndex(0) as ListBoxItem;
            }
            if (lvi != null)
            {
                // Searches the container's visual tree for the Button named BtnReply. If no such
                // button is found, nothing is shown.
                Button target = VisualHelp.FindVisualChildByControlName<Button>(lvi, "BtnReply");
                if (target != null)
                    target.Visibility = Visibility.Visible;
            }
        }
        private void SViewer_TouchDown(object sender, TouchEventArgs e)
        {
          
        }

        private void SViewer_TouchLeave(object sender, TouchEventArgs e)
        {
           

        }


        #region 成员
        public double OldX;
        public double OldY;
        public double NewX;
        public double NewY;

        #endregion
    }
}
