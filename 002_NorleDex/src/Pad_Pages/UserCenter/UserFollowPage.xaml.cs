/*
 * Shows one user's followed users or fans, picked by the is_follow value given to the constructor.
 * On Loaded, an empty list is filled by GetFollowList. That method fetches the whole list in one
 * unpaged request and replaces the contents, and the isLoaded flag blocks overlapping calls.
 * ViewUserInfoCommand opens PersonCenterPage for the clicked user.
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
using System.Collections.ObjectModel;
using NorleDex.Common;
using System.Windows.Input;
namespace NorleDex.Pad_Pages.UserCenter
{
    public partial class UserFollowPage : BasePage
    {

        private ObservableCollection<ItemForUserFollow> _ListForUserFollow = new ObservableCollection<ItemForUserFollow>();

        /// <summary>
        /// Sent as the is_follow query value; the constructor replaces the default "1".
        /// </summary>
        private string is_follow = "1";

        /// <param name="is_follow">1:关注,2:粉丝</param>
        public UserFollowPage(string is_follow)
        {
            InitializeComponent();
            this.is_follow = is_follow;
            ViewUserInfoCommand = new DelegateCommand(ViewUserInfo);
            DataContext = this;
            Loaded += UserFollowPageForWindow_Loaded;
            // Sized once from the main window, e.g. height 1080 gives 830.
            ListViewForUserFollow.Height = PublicStatic.MainWindow.Height - 250;
            ListViewForUserFollow.Width = PublicStatic.MainWindow.Width - 148;
        }

        async void UserFollowPageForWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // A list that already has items is kept when Loaded fires again.
            if (ListForUserFollow.Count <= 0)
            {
                await GetFollowList();
            }
        }


        public ObservableCollection<ItemForUserFollow> ListForUserFollow
        {
            get
            {
                return _ListForUserFollow;
            }
            set
            {
                _ListForUserFollow = value;
                OnNotifyPropertyChanged("ListForUserFollow");
            }
        }
        #region 点击查看用户详情
        void ViewUserInfo(object obj)
        {
            // A null parameter or one of another type does nothing.
            ItemForUserFollow itemForUserFollow = obj as ItemForUserFollow;
            if (null != itemForUserFollow)
            {
                DebugHelper.PrintMsgInConsole("点击用户详情," + itemForUserFollow.username);
                // Navigation uses uid; username only appears in the log line.
                PublicStatic.PadModeMainPage.FrameForPage.NavigationService.Navigate(new PersonCenterPage(itemForUserFollow.uid));
            }
        }
        #endregion
        public DelegateCommand ViewUserInfoCommand { get; set; }

        private bool isLoaded;

        private async Task GetFollowList()
        {
            // A second call during a request returns at once, before the try, so the finally block
            // of the running request alone resets the flag and hides the busy indicator.
            if (isLoaded)
            {
                return;
            }
            isLoaded = true;
            try
            {
                BusyForGet.Visibility = System.Windows.Visibility.Visible;
                string resultString =
                    await HttpHelp.GetString(string.Format("http://winapi.example/usercenter/follow_user?is_follow={0}", is_follow));
                if (resultString.IsNotNullOrEmpty())
                {
                    JsonForUserFollow jsonForUserFollow = resultString.Deserialize<JsonForUserFollow>();
                    // Non-null data, even if empty, clears and refills the list; null data, an
                    // empty response or an exception keeps the previous items.
                    if (null != jsonForUserFollow && null != jsonForUserFollow.data)
                    {
                        ListForUserFollow.Clear();
                        foreach (var itemForUserFollow in jsonForUserFollow.data)
                        {
                            ListForUserFollow.Add(itemForUserFollow);
                        }
                    }
                }
            }
            catch
            {
            }
            finally
            {
                // Runs whether the request succeeds or throws, so later calls are not blocked.
                isLoaded = false;
                BusyForGet.Visibility = System.Windows.Visibility.Hidden;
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
                ListViewForUserFollow.IsHitTestVisible = false;
                DebugHelper.PrintMsgInConsole("SViewer Hor");
            }
            //360滑动结束时停留的点在orign点上下150像素就是上下滑动
            else if (Math.Abs(OldX - NewX) <= 150 && Math.Abs(OldY - NewY) >= 150)
            {
                ListViewForUserFollow.IsHitTestVisible = true;
                DebugHelper.PrintMsgInConsole("SViewer Ver");
            }
        }

    }
}
