/*
 * Provides the user-center side navigation. A fixed list of eight entries is bound to a list box
 * once the control has loaded. Choosing an entry, by click or through SetCurrentSeclection, raises
 * NavClick with that entry's UserCenterType. Entries are matched by NavItemType rather than by
 * position, so display order can differ from the enum's order. The log-out area clears the shared
 * login state and user cache, tells the desktop main page to log out, and sends its frame to a new
 * recommendation page.
 */
namespace NorleDex.Controls
{
    using Common;
    using Expand;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using NorleDex.Common.Expand;
    using NorleDex.Models;
    using NorleDex.WindowViews;

    public partial class NavForUserCenterWindow : UserControl
    {
        /// <summary>
        /// Raised from the list box's selection handler with the ListBox as sender, so handlers
        /// should read the chosen section from UserCenterEventArgs.NowNavType.
        /// </summary>
        public event EventHandler<UserCenterEventArgs> NavClick;

        /// <summary>
        /// List order is display order; each entry pairs a normal and an active icon loaded from
        /// relative asset paths, and Count starts out null.
        /// </summary>
        public List<NavItemForUserCenter> NavItemForUserCenterList = new List<NavItemForUserCenter>()
        {
            new NavItemForUserCenter(){Name="帖子管理",Image=new System.Windows.Media.Imaging.BitmapImage(new Uri("../Assets/UserCenter/tiezi.png",UriKind.Relative)),ImageActive=new System.Windows.Media.Imaging.BitmapImage(new Uri("../Assets/UserCenter/tiezi_s.png",UriKind.Relative)),NavItemType=UserCenterType.Tiezi},
            new NavItemForUserCenter(){Name="我的收藏",Image=new System.Windows.Media.Imaging.BitmapImage(new Uri("../Assets/UserCenter/shoucang.png",UriKind.Relative)),ImageActive=new System.Windows.Media.Imaging.BitmapImage(new Uri("../Assets/UserCenter/shoucang_s.png",UriKind.Relative)),NavItemType=UserCenterType.Collect},
            new NavItemForUserCenter(){Name="已下载",Image=new System.Windows.Media.Imaging.BitmapImage(new Uri("../Assets/UserCenter/xiazai.png",UriKind.Relative)),ImageActive=new System.Windows.Media.Imaging.BitmapImage(new Uri("../Assets/UserCenter/xiazai_s.png",UriKind.Relative)),NavItemType=UserCenterType.Download},
            new NavItemForUserCenter(){Name="已分享",Image=new System.Windows.Media.Imaging.BitmapImage(new Uri("../Assets/UserCenter/fenxiang.png",UriKind.Relative)),ImageActive=new System.Windows.Media.Imaging.BitmapImage(new Uri("../Assets/UserCenter/fenxiang_s.png",UriKind.Relative)),NavItemType=UserCenterType.Share},
            new NavItemForUserCenter(){Name="收件箱",Image=new System.Windows.Media.Imaging.BitmapImage(new Uri("../Assets/UserCenter/xinxiang.png",UriKind.Relative)),ImageActive=new System.Windows.Media.Imaging.BitmapImage(new Uri("../Assets/UserCenter/xinxiang_s.png",UriKind.Relative)),NavItemType=UserCenterType.Email},
            new NavItemForUserCenter(){Name="我关注的人" ,Image=new System.Windows.Media.Imaging.BitmapImage(new Uri("../Assets/UserCenter/guanzhu.png",UriKind.Relative)),ImageActive=new System.Windows.Media.Imaging.BitmapImage(new Uri("../Assets/UserCenter/guanzhu_s.png",UriKind.Relative)),NavItemType=UserCenterType.Attention},
            new NavItemForUserCenter(){Name="关注我的人",Image=new System.Windows.Media.Imaging.BitmapImage(new Uri("../Assets/UserCenter/fensi.png",UriKind.Relative)),ImageActive=new System.Windows.Media.Imaging.BitmapImage(new Uri("../Assets/UserCenter/fensi_s.png",UriKind.Relative)),NavItemType=UserCenterType.Fans},
            new NavItemForUserCenter(){Name="我的积分",Image=new System.Windows.Media.Imaging.BitmapImage(new Uri("../Assets/UserCenter/jifen.png",UriKind.Relative)),ImageActive=new System.Windows.Media.Imaging.BitmapImage(new Uri("../Assets/UserCenter/jifen_s.png",UriKind.Relative)),NavItemType=UserCenterType.Integral},
        };

        public NavForUserCenterWindow()
        {
            this.InitializeComponent();
            this.Loaded += new RoutedEventHandler(this.NavForUserCenterWindow_Loaded);
        }

        private void NavForUserCenterWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Binds this same list instance, so the entries SetCurrentSeclection finds are the
            // very objects the list box holds.
            this.ListBoxForNav.ItemsSource = this.NavItemForUserCenterList;
        }

        /// <summary>
        /// Scans for the first entry whose NavItemType equals type and selects it. If that changes
        /// the selection, the SelectionChanged handler raises NavClick just as a user click would;
        /// a type with no matching entry leaves the selection as it was.
        /// </summary>
        public void SetCurrentSeclection(UserCenterType type)
        {
            foreach (NavItemForUserCenter center in this.NavItemForUserCenterList)
            {
                if (center.NavItemType == type)
                {
                    this.ListBoxForNav.SelectedItem = center;
                    break;
                }
            }
        }

        private void ListBoxForNav_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedItem is null when the selection is cleared, and then no event is raised.
            NavItemForUserCenter selectedItem = this.ListBoxForNav.SelectedItem as NavItemForUserCenter;
            if (selectedItem != null)
            {
                if (this.NavClick != null)
                {
                    this.NavClick(sender, new UserCenterEventArgs(selectedItem.NavItemType));
                }
            }
        }

        private void area_LoginOut_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The session flag, cookies and user info are reset and the client user cache is
            // cleared first, so they are already cleared when the main page's LoginOut and the
            // navigation run.
            PublicStatic.NowCommonInfo.IsLogined = false;
            PublicStatic.NowCommonInfo.CookeiCollection = null;
            PublicStatic.NowUserInfo = null;
            UserDataCacheHelper.ClearClientUsers();
            PublicStatic.DesktopModeMainPage.LoginOut();
            AppRecommendMainPage recommendPage = new AppRecommendMainPage();
            PublicStatic.DesktopModeMainPage.FrameForPage.Navigate(recommendPage);
        }

        /// <summary>
        /// View model for one nav entry. Only Count raises PropertyChanged, so changing Image,
        /// ImageActive, Name or NavItemType after binding won't refresh the displayed item.
        /// </summary>
        public class NavItemForUserCenter : INotifyPropertyChanged
        {
            private string _count;

            public event PropertyChangedEventHandler PropertyChanged;

            public string Count
            {
                get
                {
                    return this._count;
                }
                set
                {
                    // Equal values are skipped, so assigning the same count again raises no
                    // notification.
                    if (this._count != value)
                    {
                        this._count = value;
                        this.OnNotifyPropertyChanged("Count");
                    }
                }
            }

            public ImageSource Image { get; set; }

            public ImageSource ImageActive { get; set; }

            public string Name { get; set; }

            public NavForUserCenterWindow.UserCenterType NavItemType { get; set; }

            public void OnNotifyPropertyChanged(string propertyName = "")
            {
                // Checks for subscribers first because invoking a null event delegate would throw.
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
        }

        /// <summary>
        /// Values run from 0 to 7 in this order, which differs from the nav list, where Fans comes
        /// before Integral.
        /// </summary>
        public enum UserCenterType
        {
            Tiezi,
            Collect,
            Download,
            Share,
            Email,
            Attention,
            Integral,
            Fans
        }

        public class UserCenterEventArgs : EventArgs
        {
            /// <summary>
            /// Wraps the selected entry's type so NavClick subscribers know which section to show.
            /// </summary>
            public UserCenterEventArgs(NavForUserCenterWindow.UserCenterType navType)
            {
                this.NowNavType = navType;
            }

            public NavForUserCenterWindow.UserCenterType NowNavType { get; set; }
        }
    }
}
