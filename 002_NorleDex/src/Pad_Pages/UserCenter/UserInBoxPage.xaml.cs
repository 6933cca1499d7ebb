/*
 * Shows inbox messages in a list that is fetched ten per page and extended as the user scrolls
 * near the bottom. On Loaded, the first page is fetched if the list is empty, and the list's
 * vertical scroll bar is then hooked so that reaching its end fetches nextPage. GetInboxList is
 * the single loader. It shares nextPage, totalPages and the isLoaded flag with the scroll handler,
 * which keeps one fetch running at a time and stops paging once nextPage passes totalPages. The
 * two commands are bound through DataContext: one opens a modal reply window, the other navigates
 * the user-centre frame to the message's detail page.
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
using NorleDex.Controls;
using NorleDex.Models;
using NorleDex.PC_Pages;
using NorleDex.PC_Pages.UserCenter;

namespace NorleDex.Pad_Pages.UserCenter
{
    /// <summary>
    /// 站内消息
    /// /// </summary>
    public partial class UserInBoxPage : BasePage
    {
        /// <summary>
        /// The setter replaces the whole collection and raises change notification so bindings
        /// follow the new instance. Loading never replaces it; it clears and adds to the existing
        /// one.
        /// </summary>
        public ObservableCollection<ItemForUserInbox> ListForUserInbox
        {
            get { return _ListForUserInbox; }
            set
            {
                _ListForUserInbox = value;
                OnNotifyPropertyChanged("ListForUserInbox");
            }
        }
        /// <summary>
        /// 消息列表
        /// </summary>
        ObservableCollection<ItemForUserInbox> _ListForUserInbox = new ObservableCollection<ItemForUserInbox>();
        /// <summary>
        /// Page index the next fetch asks for. It is taken from the server's reported current page
        /// plus one, not counted locally.
        /// </summary>
        private int nextPage = 1;
        private bool isLoaded = false;
        /// <summary>
        /// Stays 0 until a response carries page data, so the scroll handler cannot fetch before a
        /// first load succeeds.
        /// </summary>
        private int totalPages = 0;

        /// <summary>
        /// 回复命令
        /// </summary>
        public DelegateCommand UserInboxReplyCommand { set; get; }
        /// <summary>
        /// 详细回复命令
        /// </summary>
        public DelegateCommand UserInboxDetailsCommand { set; get; }

        public UserInBoxPage()
        {
            InitializeComponent();
            // The page is its own DataContext, so the XAML binds directly to ListForUserInbox and
            // the two commands.
            DataContext = this;
            UserInboxReplyCommand = new DelegateCommand(UserInboxReply);
            UserInboxDetailsCommand = new DelegateCommand(UserInboxDetails);
            this.Loaded += UserInBoxPage_Loaded;

            // The list is sized once from the main window at construction, 250 pixels shorter and
            // 148 narrower.
            ListViewForUserInBox.Height = PublicStatic.MainWindow.Height - 250;
            ListViewForUserInBox.Width = PublicStatic.MainWindow.Width - 148;
        }



        async void UserInBoxPage_Loaded(object sender, RoutedEventArgs e)
        {
            // If Loaded runs again on a page whose list is already filled, the existing messages
            // are kept instead of being refetched.
            if (ListForUserInbox.Count <= 0)
                await GetInboxList(true, nextPage);

           
            // The scroll bar comes from the list's visual tree, so it is looked up after the first
            // fetch. A null result means scrolling never loads more pages.
            ScrollBar scrollBar = VisualHelp.GetVerticalScrollBar(ListViewForUserInBox);
            if (scrollBar != null)
                scrollBar.ValueChanged += scrollBar_ValueChanged;

        }
        async void scrollBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            var scrollBar = sender as ScrollBar;
            // Fires within 2 units of the bottom. Example: after page 2 of 3 arrives, nextPage is
            // 3 and a fetch runs; after page 3, nextPage is 4, which exceeds totalPages, so
            // scrolling stops fetching.
            if (scrollBar != null && e.NewValue >= scrollBar.Maximum - 2 && nextPage <= totalPages)
                await GetInboxList(false, nextPage);
        }

        void UserInboxReply(object obj)
        {
            ItemForUserInbox selectedItem = obj as ItemForUserInbox;

            if (selectedItem != null)
            {
                // The reply window is modal, and its result is ignored here, so the inbox list is
                // not reloaded after a reply.
                var inReplyWindow = new UserInboxReplyWindow(selectedItem._id) { WindowState = WindowState.Maximized };
                inReplyWindow.ShowDialog();
                
            }
        }

        /// <summary>
        /// 消息详情
        /// </summary>
        /// <param name="obj"></param>
        void UserInboxDetails(object obj)
        {
            ItemForUserInbox selectedItem = obj as ItemForUserInbox;

            if (selectedItem != null)
            {
                DebugHelper.PrintMsgInConsole("详情："+ selectedItem._id);

                // Navigation happens in the user-centre page's frame, and only the message id is
                // passed; the details page fetches its own data from it.
                PageViews.UserCenterPage.UCPadFrame.NavigationService.Navigate(new UserInboxDetailsPage(selectedItem._id));
            }

        }



        /// <summary>
        /// When isRefresh is true the list is cleared, but only if the response has items, so an
        /// empty or failed refresh keeps the old messages.
        /// </summary>
        private async System.Threading.Tasks.Task GetInboxList(bool isRefresh, int pageIndex)
        {
            string result = null;
            // Outside the try, so a call made while a fetch runs leaves its flag and busy control
            // alone; the finally belongs to the running fetch.
            if (isLoaded) return;
            isLoaded = true;
            try
            {
                BusyForGet.Visibility = Visibility.Visible;

                // Requests page pageIndex with ten messages per page.
                result = await HttpHelp.GetString(string.Format("http://winapi.ixrelor.com/inbox/index?page={0}&page_size=10", pageIndex));

                if (result.IsNotNullOrEmpty())
                {
                    var userInbox = result.Deserialize<JsonForUserInbox>();
                    if (userInbox != null && userInbox.items != null && userInbox.items.Count > 0)
                    {
                        if (isRefresh) ListForUserInbox.Clear();

                        // Without page data, nextPage and totalPages keep their old values, so the
                        // next scroll can request the same page again.
                        if (userInbox.page != null)
                        {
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
                // Reset in finally so that an exception or an empty reply still hides the busy
                // indicator and allows the next fetch.
                isLoaded = false;
                BusyForGet.Visibility = Visibility.Collapsed;
            }
        }


        private void SViewer_TouchDown(object sender, TouchEventArgs e)
        {
          
        }

        private void SViewer_TouchLeave(object sender, TouchEventArgs e)
        {
            // Compares the recorded start and end touch points. A move of at least 150
            // horizontally and at most 150 vertically disables hit testing on the list, and the
            // reverse enables it. Example: (0,0) to (200,50) disables it; a 100 by 100 move
            // matches neither branch and leaves it unchanged; exactly 150 by 150 takes the first
            // branch.
            if (Math.Abs(OldX - NewX) >= 150 && Math.Abs(OldY - NewY) <= 150)
            {
                ListViewForUserInBox.IsHitTestVisible = false;
                DebugHelper.PrintMsgInConsole("SViewer Hor");
            }
            else if (Math.Abs(OldX - NewX) <= 150 && Math.Abs(OldY - NewY) >= 150)
            {
                ListViewForUserInBox.IsHitTestVisible = true;
                DebugHelper.PrintMsgInConsole("SViewer Ver");
            }


        }


        #region 成员
        /// <summary>
        /// Touch start (Old) and end (New) coordinates that SViewer_TouchLeave compares.
        /// </summary>
        public double OldX;
        public double OldY;
        public double NewX;
        public double NewY;

        #endregion
    }
}
