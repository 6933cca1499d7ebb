/*
 * Shows one member's profile and their following or follower list. The page is its own data
 * context, so the XAML binds the list and the row command to members of this class. The
 * constructor stores the member's uid. On Loaded the profile is fetched, then the list if it is
 * still empty. Tapping a list row swaps uid to that member and reloads both in place instead of
 * opening another page. All three network calls share the isLoaded flag, so a call made while
 * another is running does nothing, and every request reads the current uid and is_follow fields.
 */
using System;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.ObjectModel;
using NorleDex.Common.Models.UserCenter;
using NorleDex.Common.Expand;
using System.Threading.Tasks;
using NorleDex.Common;
using NorleDex.Common.Models;
using NorleDex.Models;

namespace NorleDex.Pad_Pages.UserCenter
{
    /// <summary>
    /// PersonCenterPage.xaml 的交互逻辑
    /// </summary>
    public partial class PersonCenterPage : System.Windows.Controls.Page, INotifyPropertyChanged
    {
        /// <summary>
        /// Member whose profile, list and follow toggle are requested; ViewUserInfo replaces it
        /// with the tapped member.
        /// </summary>
        private string uid;
        /// <summary>
        /// GetFollowList refills this same instance rather than assigning a new one, so the bound
        /// ListView updates through collection change events.
        /// </summary>
        private ObservableCollection<ItemForUserFollow> _ListForUserFollow = new ObservableCollection<ItemForUserFollow>();
        /// <summary>
        /// Busy guard shared by GetPersonInfo, GetFollowList and SetFollowState. It is set for the
        /// length of one request and cleared in finally, so an overlapping call returns at once
        /// without fetching.
        /// </summary>
        private bool isLoaded = false;


        #region 用户关注信息列表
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
        #endregion
        #region 视图命令
        /// <summary>
        /// 视图命令
        /// </summary>
        public DelegateCommand ViewUserInfoCommand { get; set; }
        #endregion

        #region 我的属性重写，该部分不允许修改
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// 手动触发属性改变事件;简单地说，值改变的时候,手动更新UI
        /// </summary>
        /// <param name="propertyName">变量名称</param>
        public void OnNotifyPropertyChanged(string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion


        public PersonCenterPage(string uid)
        {
            InitializeComponent();
            PublicStatic.PadModeMainPage.SetNavControlMenuType(Controls.NavControlForPage.MenuType.BtnForUserCenter);
            this.uid = uid;
            ViewUserInfoCommand = new DelegateCommand(ViewUserInfo);
            // DataContext must be this page so the ListView's ItemsSource and the rows' command
            // binding, which goes through the Page's DataContext, resolve ListForUserFollow and
            // ViewUserInfoCommand.
            DataContext = this;
            Loaded += PersonCenterPageForWindow_Loaded;
            // The list is sized once from the main window at construction; a 1920 by 1080 window
            // gives a list 1772 wide and 710 high, and later window resizes are not followed.
            ListViewForPerson.Height = PublicStatic.MainWindow.Height - 370;
            ListViewForPerson.Width= PublicStatic.MainWindow.Width - 148;
        }


        /// <summary>
        /// Loaded can fire again when the page is shown again; the profile is refetched each time
        /// but the list only when empty, and awaiting each call in turn keeps the second from
        /// hitting the isLoaded guard.
        /// </summary>
        private async void PersonCenterPageForWindow_Loaded(object sender, RoutedEventArgs e)
        {
            await GetPersonInfo();
            if (ListForUserFollow.Count <= 0)
            {
                await GetFollowList();
            }
        }

        /// <summary>
        /// If the following tab is already checked, setting IsChecked again raises no Checked
        /// event, so the list is reloaded directly. Otherwise checking it raises tbtn_Checked,
        /// which sets is_follow to "1" and loads the list.
        /// </summary>
        private async void ViewUserInfo(object obj)
        {
            var item = obj as ItemForUserFollow;
            if (item != null)
            {
                DebugHelper.PrintMsgInConsole("点击用户详情," + item.username);
                uid = item.uid;
                await GetPersonInfo();
                if (tbtn_Following.IsChecked.Value)
                {
                    is_follow = "1";
                    await GetFollowList();
                }
                else
                {
                    tbtn_Following.IsChecked = true;
                }
            }
        }


        #region 获取个人信息
        private async Task GetPersonInfo()
        {
            if (isLoaded)
                return;
            try
            {
                isLoaded = true;
                BusyForGet.Visibility = Visibility.Visible;
                var response = await HttpHelp.GetString(string.Format("http://api.example/usercenter/otherUserDetail?uid={0}", uid));
                if (response.IsNotNullOrEmpty())
                {
                    DebugHelper.PrintMsgInConsole(response);
                    var m = response.Deserialize<JsonForPersonInfo>();
                    if (m != null && m.code == 1 && m.data != null)
                    {
                        img_UserImage.UserImage = m.data.face;
                        tb_UserName.Text = m.data.username;
                        run_RegeditTime.Text = m.data.reg_time;
                        // Follow codes: 1 followed, 0 not followed, 2 mutual, 3 the member is the
                        // viewer. Any other value leaves the button text from the previous
                        // profile, and btn_Follow_Click matches these exact strings.
                        if (m.data.follow == 1)
                            btn_Follow.Content = "已关注";
                        else if (m.data.follow == 0)
                            btn_Follow.Content = "关注";
                        else if (m.data.follow == 2)
                            btn_Follow.Content = "相互关注";
                        else if (m.data.follow == 3)
                            btn_Follow.Content = "自己";
                    }
                }
            }
            catch { }
            finally
            {
                isLoaded = false;
                BusyForGet.Visibility = Visibility.Collapsed;
            }
        }
        #endregion
        #region 获取用户关注信息列表
        /// <summary>
        /// Chooses which list the request returns: "1" for whom the member follows, "0" for who
        /// follows them. The default matches the following list loaded on first display.
        /// </summary>
        private string is_follow = "1";
        private async Task GetFollowList()
        {
            if (isLoaded)
                return;
            try
            {
                isLoaded = true;
                BusyForGet.Visibility = Visibility.Visible;
                var response = await HttpHelp.GetString(string.Format("http://api.example/usercenter/follow_user?is_follow={0}&uid={1}", is_follow, uid));
                if (response.IsNotNullOrEmpty())
                {
                    var m = response.Deserialize<JsonForUserFollow>();
                    if (m != null && m.data!=null)
                    {
                        // Cleared only once a response with data arrives, so an empty or failed
                        // request leaves the previous entries showing.
                        ListForUserFollow.Clear();
                        foreach (var item in m.data)
                            ListForUserFollow.Add(item);
                    }
                }
            }
            catch { }
            finally
            {
                isLoaded = false;
                BusyForGet.Visibility = Visibility.Collapsed;
            }
        }
        #endregion
        #region 关注或取消关注
        /// <summary>
        /// The same request serves both follow and unfollow, so the server decides the new state
        /// from the current one. Returns true only for code 1, and false when busy or when the
        /// response is empty or fails. No busy overlay is shown, but the server's message appears
        /// as a toast.
        /// </summary>
        private async Task<bool> SetFollowState()
        {
            if (isLoaded)
                return false;
            try
            {
                isLoaded = true;
                var response = await HttpHelp.GetString(string.Format("http://api.example/follow/follow?follow_id={0}",uid));
                if (response.IsNotNullOrEmpty())
                {
                    var m = response.Deserialize<BaseModelForJson>();
                    if (m != null)
                    {
                        ToastHelp.ShowPadToast(m.msg, 2);
                        // 关注|取消关注 成功
                        if (m.code == 1)
                            return true;
                        else
                            return false;
                    }
                        
                }
            }
            catch { }
            finally
            {
                isLoaded = false;
            }
            return false;
        }
        #endregion

        /// <summary>
        /// Both radio buttons share this handler and are told apart by their x:Name; only the newly
        /// checked button raises Checked, so one list load runs per switch.
        /// </summary>
        private async void tbtn_Checked(object sender, RoutedEventArgs e)
        {
            var tbtn = sender as System.Windows.Controls.Primitives.ToggleButton;
            if(tbtn!=null)
            {
                switch(tbtn.Name)
                {
                    case "tbtn_Following":
                        is_follow = "1";
                        await GetFollowList();
                        break;
                    case "tbtn_Followed":
                        is_follow = "0";
                        await GetFollowList();
                        break;

                }
            }
        }

        /// <summary>
        /// Picks the action from the button's current text, and the text changes only after the
        /// server reports success. Both followed states become "关注" on success, and text matching
        /// no branch does nothing.
        /// </summary>
        private async void btn_Follow_Click(object sender, RoutedEventArgs e)
        {
            // 关注
            if (btn_Follow.Content.ToString() == "关注")
            {
                var m = await SetFollowState();
                if (m)
                {
                    btn_Follow.Content = "已关注";
                }
            }
            // 取消关注
            else if (btn_Follow.Content.ToString() == "已关注")
            {
                var m = await SetFollowState();
                if (m)
                {
                    btn_Follow.Content = "关注";
                }
            }
            // 取消相互关注
            else if (btn_Follow.Content.ToString() == "相互关注")
            {
                var m = await SetFollowState();
                if (m)
                {
                    btn_Follow.Content = "关注";
                }
            }
            // 自己
            else if (btn_Follow.Content.ToString() == "自己")
            {
                ToastHelp.ShowPadToast("你不能关注你自己", 2);
            }
        }

        #region  手势操作ListView
        private void SViewer_TouchDown(object sender, TouchEventArgs e)
        {
        }
        public double OldX = 0;
        public double OldY = 0;
        public double NewX = 0;
        public double NewY = 0;
        private void SViewer_TouchLeave(object sender, TouchEventArgs e)
        {

            // A touch that moved at least 150 across and at most 150 down disables hit testing on
            // the list, and the reverse enables it. For example, Old (0,0) and New (200,40)
            // disable it. Large movement on both axes or small movement on both leaves it
            // unchanged, except exactly 150 on both, which matches the first branch.
            if (((Math.Abs(OldX - NewX) >= 150)) && (Math.Abs(OldY - NewY) <= 150))
            {
                ListViewForPerson.IsHitTestVisible = false;
                DebugHelper.PrintMsgInConsole("SViewer Hor");
            }
            else if (((Math.Abs(OldX - NewX) <= 150)) && (Math.Abs(OldY - NewY) >= 150))
            {
                ListViewForPerson.IsHitTestVisible = true;
                DebugHelper.PrintMsgInConsole("SViewer Ver");
            }
        }
        #endregion

    }
}
