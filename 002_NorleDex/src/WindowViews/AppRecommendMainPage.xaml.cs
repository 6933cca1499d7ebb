/*
 * Hosts the recommendation section: a left menu with daily, community, app and game entries, and a
 * frame on the right that shows sub-pages. On load, it either restores the sub-page saved for the
 * current "App" page key or opens the daily page. It then fetches counts and category lists from
 * the web service and fills the two bound collections. Menu clicks go through SetNavState, which
 * resets every entry with InitVerNav before highlighting one, and then either navigate the frame
 * or expand a category list. Every frame navigation runs NavigationService_Navigated, which
 * updates the back button, the title and the visibility of the search box and floating buttons.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using NorleDex.Common;
using NorleDex.Common.Expand;
using NorleDex.Common.Models.AppType;
using NorleDex.PC_Pages;
using NorleDex.Models;

namespace NorleDex.WindowViews
{
    /// <summary>
    /// AppRecommendMainPage.xaml 的交互逻辑
    /// </summary>
    public partial class AppRecommendMainPage : Page, INotifyPropertyChanged
    {
        /// <summary>
        /// 主窗体
        /// </summary>
        public static AppRecommendMainPage Current;
        /// <summary>
        /// Static handle to the frame of the most recently constructed page, set in the
        /// constructor; every navigation in this class goes through it, so a second instance
        /// replaces the first one's frame here.
        /// </summary>
        public static Frame RecommendPageFrame;
        /// <summary>
        /// 游戏类型
        /// </summary>
        private ObservableCollection<ItemForType> _listForGameType = new ObservableCollection<ItemForType>();
        /// <summary>
        /// 应用类型
        /// </summary>
        private ObservableCollection<ItemForType> _listForSoftType = new ObservableCollection<ItemForType>();

        private List<string> listBox1 = new List<string>();

        // ReSharper disable once InconsistentNaming
        private const string PROGRAM_User_INSTALL_KEY = @"SOFTWARE\Microsoft\Installer\Products";
        // ReSharper disable once InconsistentNaming
        private const string PROGRAM_EveryOne_INSTALL_KEY = @"SOFTWARE\Classes\Installer\Products";

        #region Notify

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// ListBoxForGame binds to this through DataContext = this; replacing the collection raises
        /// PropertyChanged so the binding picks up the new instance, while items added later show
        /// up through ObservableCollection's own notifications.
        /// </summary>
        public ObservableCollection<ItemForType> ListForGameType
        {
            get { return _listForGameType; }
            set
            {
                _listForGameType = value;
                OnNotifyPropertyChanged("ListForGameType");
            }
        }

        /// <summary>
        /// Source of ListBoxForSoft, updated the same way as ListForGameType.
        /// </summary>
        public ObservableCollection<ItemForType> ListForSoftType
        {
            get { return _listForSoftType; }
            set
            {
                _listForSoftType = value;
                OnNotifyPropertyChanged("ListForSoftType");
            }
        }

        /// <summary>
        /// Passing the default empty name signals WPF bindings that every property on this object
        /// may have changed.
        /// </summary>
        public void OnNotifyPropertyChanged(string propertyName = "")
        {
            // ReSharper disable once UseNullPropagation
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region 构造函数
        /// <summary>
        /// InitializeComponent must come first so FrameForPage exists before its NavigationService
        /// is hooked; setting DataContext to the page itself is what lets the XAML bindings to
        /// ListForSoftType and ListForGameType resolve.
        /// </summary>
        public AppRecommendMainPage()
        {
            InitializeComponent();
            Current = this;
            RecommendPageFrame = FrameForPage;
            // Hooked in the constructor rather than in Loaded, so the very first navigation made
            // in Loaded already updates the back button and title.
            RecommendPageFrame.NavigationService.Navigated += NavigationService_Navigated;
            this.DataContext = this;
            this.Loaded += AppRecommendMainPage_Loaded;
            Environment.ExpandEnvironmentVariables(@"%appdata%\microsoft\windows\start menu\programes\startup");
        }

        /// <summary>
        /// 析构函数
        /// </summary>
        ~AppRecommendMainPage()
        {
            //只清除指向本实例的引用，较新的实例保持不变
            if (Current == this)
            {
                Current = null;
            }
        }

        #endregion

        #region 代理命令

        /// <summary>
        /// 页面加载后执行
        /// </summary>
        private async void AppRecommendMainPage_Loaded(object sender, RoutedEventArgs e)
        {
            NorleDex.Models.PublicStatic.MainPageForWindow = this;
            // The saved setting is read under the current page key plus "_D" and used as a
            // relative page URI, but only when the key starts with "App". For example, key
            // "AppUserRecommend" with a saved page path highlights the community entry and reopens
            // that page; an empty value or any other key falls back to the daily page.
            string key = NorleDex.Expand.ExpandForSetting.GetValue(NorleDex.Models.PublicStatic.CurrentPageKey + "_D");
            if (!string.IsNullOrEmpty(key) && NorleDex.Models.PublicStatic.CurrentPageKey.StartsWith("App"))
            {
                Uri url = new Uri(key, UriKind.Relative);
                // The page key is passed straight through, so a key that matches none of
                // SetNavState's four cases leaves every menu entry in its reset, unhighlighted
                // state.
                SetNavState(NorleDex.Models.PublicStatic.CurrentPageKey);
                RecommendPageFrame.NavigationService.Navigate(url);
            }
            else
            {
                Uri url = new Uri("/WindowViews/EveryDayRecommendPageForWindow.xaml", UriKind.Relative);
                SetNavState("AppEveryDayRecommend");
                RecommendPageFrame.NavigationService.Navigate(url);
            }
            // Awaited only after navigation has started, so the sub-page loads while the counts
            // are fetched; until this finishes, typeCount is still the empty TypeCount created
            // with the field.
            await GetAppTypeData();
        }

        /// <summary>
        /// 导航页面完成
        /// </summary>
        private void NavigationService_Navigated(object sender, NavigationEventArgs e)
        {
            // The back button is shown only when the frame's journal holds a page to return to,
            // and this check is repeated after every navigation.
            if (RecommendPageFrame.NavigationService.CanGoBack)
            {
                this.img_BackButton.Visibility = Visibility.Visible;
            }
            else
            {
                this.img_BackButton.Visibility = Visibility.Collapsed;
            }
            // Daily and community pages get their plain name as the title, replacing the
            // name-plus-count title SetNavState wrote before navigating; other pages keep whatever
            // title was set before the navigation, such as a category's title and count.
            var page1 = RecommendPageFrame.NavigationService.Content as EveryDayRecommendPageForWindow;
            if (page1 != null)
            {
                TxtTitle.Text = "每日推荐";
            }
            var page2 = RecommendPageFrame.NavigationService.Content as PersonRecommendPageForWindow;
            if (page2 != null)
            {
                TxtTitle.Text = "大家推荐";
            }
            // These four pages hide the search box and the floating recommend and top buttons; any
            // other content, including search results and category lists, shows them again.
            if (RecommendPageFrame.NavigationService.Content is RecommendTypePageForWindow ||
                RecommendPageFrame.NavigationService.Content is RecommendSearchPageForWindow ||
                RecommendPageFrame.NavigationService.Content is RecommendDownloadPageForWindow ||
                RecommendPageFrame.NavigationService.Content is AppRecommendAppPageForWindow)
            {
                GridSearchBox.Visibility = Visibility.Collapsed;
                GridPcMainButton.Visibility = Visibility.Collapsed;
            }
            else
            {
                GridSearchBox.Visibility = Visibility.Visible;
                GridPcMainButton.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// 获取软件和游戏的类型
        /// </summary>
        private async Task GetAppTypeData()
        {
            try
            {
                // Any failure in the request, deserialization or the steps below is swallowed by
                // the empty catch, which leaves the counts blank and the category lists unfilled.
                string result = await HttpHelp.GetString("http://api.example/article/getCategory");
                if (result.IsNotNullOrEmpty())
                {
                    JsonForAppType item;
                    item = result.Deserialize<JsonForAppType>();

                    if (item != null)
                    {
                        CountForEveryRecommend.Text = item.total.everyday;
                        CountForPersonRecommend.Text = item.total.users;
                        CountForSoft.Text = item.total.soft;
                        CountForGame.Text = item.total.game;
                        // Kept so SetNavState can append the daily and community counts to the
                        // title on later menu clicks.
                        typeCount = item.total;
                        await InitTypeData(item);
                    }
                }
            }
            catch
            {
                // ignored
            }
        }
        /// <summary>
        /// Starts as a new TypeCount, so SetNavState can format a title before the service has
        /// answered.
        /// </summary>
        private TypeCount typeCount = new TypeCount();
        /// <summary>
        /// 填充类型数据
        /// </summary>
        private async Task InitTypeData(JsonForAppType listForTypeList)
        {
            //游戏
            foreach (var game in listForTypeList.game)
            {
                // Items are appended without clearing the collections, so each call adds to
                // whatever earlier calls added; an exception here reaches the catch in
                // GetAppTypeData.
                ListForGameType.Add(game);
            }
            //应用
            foreach (var soft in listForTypeList.soft)
            {
                ListForSoftType.Add(soft);
            }
        }

        #endregion

        #region 内部功能性函数

        /// <summary>
        /// 设置左侧导航栏的显示状态
        /// </summary>
        private void SetNavState(string type)
        {
            // Every entry is reset first so that at most one is highlighted afterwards; an unknown
            // type leaves all of them reset and both category lists collapsed.
            InitVerNav();
            switch (type)
            {
                case "AppEveryDayRecommend":
                    this.ImageForEveryRecommend.Source = new BitmapImage(new Uri("../Assets/MainWindow/1g.png", UriKind.Relative));
                    this.TxtForEveryRecommend.Foreground = new SolidColorBrush(Colors.Black);
                    this.BtnForEveryRecommend.Background = new SolidColorBrush(Colors.White);
                    // Two spaces separate name and count; for example, an everyday count of "12"
                    // gives the daily name followed by "  12".
                    TxtTitle.Text = String.Format("{0}  {1}", "每日推荐", this.typeCount.everyday);
                    break;
                case "AppUserRecommend":
                    this.ImageForPersonRecommend.Source = new BitmapImage(new Uri("../Assets/MainWindow/2g.png", UriKind.Relative));
                    this.TxtForPersonRecommend.Foreground = new SolidColorBrush(Colors.Black);
                    this.BtnForPersonRecommend.Background = new SolidColorBrush(Colors.White);
                    TxtTitle.Text = String.Format("{0}  {1}", "大家推荐", this.typeCount.users);
                    break;
                case "AppSoftwareRecommend":
                    this.ImageForSoft.Source = new BitmapImage(new Uri("../Assets/MainWindow/4g.png", UriKind.Relative));
                    this.TxtForSoft.Foreground = new SolidColorBrush(Colors.Black);
                    this.BtnForSoft.Background = new SolidColorBrush(Colors.White);
                    // Only the app and game entries expand a list, and because InitVerNav
                    // collapses both lists, opening one category closes the other.
                    this.ListBoxForSoft.Visibility = Visibility.Visible;
                    break;
                case "AppGameRecommend":
                    this.ImageForGame.Source = new BitmapImage(new Uri("../Assets/MainWindow/5g.png", UriKind.Relative));
                    this.TxtForGame.Foreground = new SolidColorBrush(Colors.Black);
                    this.BtnForGame.Background = new SolidColorBrush(Colors.White);
                    this.ListBoxForGame.Visibility = Visibility.Visible;
                    break;
            }
        }

        /// <summary>
        /// 左侧导航栏点击
        /// </summary>
        private void BtnForVerNav_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The Border's Name picks the case; senders that are not Borders, or have other names,
            // do nothing.
            var border = sender as Border;
            if (border != null)
            {
                string tag = border.Name;
                switch (tag)
                {
                    case "BtnForEveryRecommend":
                        SetNavState("AppEveryDayRecommend");
                        RecommendPageFrame.NavigationService.Navigate(new Uri("/WindowViews/EveryDayRecommendPageForWindow.xaml", UriKind.Relative));
                        break;
                    case "BtnForPersonRecommend":
                        SetNavState("AppUserRecommend");
                        RecommendPageFrame.NavigationService.Navigate(new Uri("/WindowViews/PersonRecommendPageForWindow.xaml", UriKind.Relative));
                        break;
                    // Category entries do not navigate; they only expand their list and restyle
                    // its edge rows, and navigation happens when an item in that list is selected.
                    case "BtnForSoft":
                        SetNavState("AppSoftwareRecommend");
                        UpdateListBoxForSoftStyle();
                        break;
                    case "BtnForGame":
                        SetNavState("AppGameRecommend");
                        UpdateListBoxForGameStyle();
                        break;
                }
            }

        }

        /// <summary>
        ///  初始化左侧导航栏
        /// </summary>
        void InitVerNav()
        {
            // Unselected look: dark gray background, gray-blue text and the plain icons;
            // SetNavState marks the selected entry with a white background, black text and the
            // icon whose name ends in "g".
            this.BtnForEveryRecommend.Background = new SolidColorBrush(Color.FromArgb(255, 51, 51, 51));
            this.BtnForPersonRecommend.Background = new SolidColorBrush(Color.FromArgb(255, 51, 51, 51));
            this.BtnForSoft.Background = new SolidColorBrush(Color.FromArgb(255, 51, 51, 51));
            this.BtnForGame.Background = new SolidColorBrush(Color.FromArgb(255, 51, 51, 51));

            this.ImageForEveryRecommend.Source = new BitmapImage(new Uri("../Assets/MainWindow/1.png", UriKind.Relative));
            this.TxtForEveryRecommend.Foreground = new SolidColorBrush(Color.FromRgb(121, 138, 162));

            this.ImageForPersonRecommend.Source = new BitmapImage(new Uri("../Assets/MainWindow/2.png", UriKind.Relative));
            this.TxtForPersonRecommend.Foreground = new SolidColorBrush(Color.FromRgb(121, 138, 162));

            this.ImageForSoft.Source = new BitmapImage(new Uri("../Assets/MainWindow/4.png", UriKind.Relative));
            this.TxtForSoft.Foreground = new SolidColorBrush(Color.FromRgb(121, 138, 162));

            this.ImageForGame.Source = new BitmapImage(new Uri("../Assets/MainWindow/5.png", UriKind.Relative));
            this.TxtForGame.Foreground = new SolidColorBrush(Color.FromRgb(121, 138, 162));

            this.ListBoxForGame.Visibility = Visibility.Collapsed;
            this.ListBoxForSoft.Visibility = Visibility.Collapsed;
        }

        //ListBox点击事件
        void ListBoxForSoft_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The null check skips the SelectionChanged raised when the selection is cleared;
            // since the selection is never reset here, choosing the already-selected item raises
            // no event and does not navigate again.
            ItemForType item = ((ListBox)sender).SelectedItem as ItemForType;
            if (item != null)
            {
                TxtTitle.Text = String.Format("{0}  {1}", item.title, item.count);
                // The category id goes into the shared PublicStatic.NowSelectedAppTypeId before a
                // new list page is created and navigated to.
                PublicStatic.NowSelectedAppTypeId = item.id;
                var p = new AppListPageForWindow();
                RecommendPageFrame.NavigationService.Navigate(p);
            }
        }

        /// <summary>
        /// Same steps as the app list handler, applied to a game category.
        /// </summary>
        private void ListBoxForGame_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ItemForType item = ((ListBox)sender).SelectedItem as ItemForType;
            if (item != null)
            {
                TxtTitle.Text = String.Format("{0}  {1}", item.title, item.count);
                PublicStatic.NowSelectedAppTypeId = item.id;
                var p = new AppListPageForWindow();
                RecommendPageFrame.NavigationService.Navigate(p);
            }
        }


        private void img_BackButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // GoBack throws when the journal has no back entry, so it is called only when
            // CanGoBack is true.
            if (RecommendPageFrame.NavigationService.CanGoBack)
            {
                RecommendPageFrame.NavigationService.GoBack();
            }
        }

        /// <summary>
        /// 修改软件的ListBox的间距
        /// </summary>
        private void UpdateListBoxForSoftStyle()
        {
            // Hides the top separator of the first row and the bottom separator of the last row,
            // so the expanded list has no lines at its edges. Right after the list becomes
            // visible, its row containers may not exist yet, so UpdateLayout forces them to be
            // generated and the lookup is retried once. With a single item, both separators of
            // that one row are hidden.
            var item = ListBoxForSoft.ItemContainerGenerator.ContainerFromIndex(0) as ListBoxItem;
            if (item == null)
            {
                ListBoxForSoft.UpdateLayout();
                item = ListBoxForSoft.ItemContainerGenerator.ContainerFromIndex(0) as ListBoxItem;
            }
            if (item != null)
            {
                var topBorder = VisualHelp.FindVisualChildByControlName<Border>(item, "TopLine");
                if (topBorder != null)
                {
                    topBorder.Visibility = Visibility.Collapsed;
                }
            }
            var bottomItem = ListBoxForSoft.ItemContainerGenerator.ContainerFromIndex(ListBoxForSoft.Items.Count - 1) as ListBoxItem;
            if (bottomItem == null)
            {
                ListBoxForSoft.UpdateLayout();
                bottomItem = ListBoxForSoft.ItemContainerGenerator.ContainerFromIndex(ListBoxForSoft.Items.Count - 1) as ListBoxItem;
            }
            if (bottomItem != null)
            {
                var bottomBorder = VisualHelp.FindVisualChildByControlName<Border>(bottomItem, "BottomLine");
                if (bottomBorder != null)
                {
                    bottomBorder.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Same steps as UpdateListBoxForSoftStyle, applied to the game list.
        /// </summary>
        private void UpdateListBoxForGameStyle()
        {
            var item = ListBoxForGame.ItemContainerGenerator.ContainerFromIndex(0) as ListBoxItem;
            if (item == null)
            {
                ListBoxForGame.UpdateLayout();
                item = ListBoxForGame.ItemContainerGenerator.ContainerFromIndex(0) as ListBoxItem;
            }
            if (item != null)
            {
                var topBorder = VisualHelp.FindVisualChildByControlName<Border>(item, "TopLine");
                if (topBorder != null)
                {
                    topBorder.Visibility = Visibility.Collapsed;
                }
            }
            var bottomItem = ListBoxForGame.ItemContainerGenerator.ContainerFromIndex(ListBoxForGame.Items.Count - 1) as ListBoxItem;
            if (bottomItem == null)
            {
                ListBoxForGame.UpdateLayout();
                bottomItem = ListBoxForGame.ItemContainerGenerator.ContainerFromIndex(ListBoxForGame.Items.Count - 1) as ListBoxItem;
            }
            if (bottomItem != null)
            {
                var bottomBorder = VisualHelp.FindVisualChildByControlName<Border>(bottomItem, "BottomLine");
                if (bottomBorder != null)
                {
                    bottomBorder.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// 搜索框中按下键时执行
        /// </summary>
        private void TextBoxForSearch_KeyUp(object sender, KeyEventArgs e)
        {
            // Only the Return key starts a search; every other key released in the box is ignored.
            if (e.Key == Key.Return)
            {
                RunSearch();
            }
        }

        /// <summary>
        /// 搜索按钮点击
        /// </summary>
        private void BtnForSearch_Click(object sender, RoutedEventArgs e)
        {
            RunSearch();
        }

        /// <summary>
        /// 执行搜索
        /// </summary>
        private void RunSearch()
        {
            // Empty text or the hint does nothing. Index 0 searches articles and index 1 searches
            // apps, matching the order of the combo box items; any other index navigates nowhere.
            if (TextBoxForSearch.Text.IsNotNullOrEmpty() && TextBoxForSearch.Text != TextBoxForSearch.Hint)
            {
                int index = ComboBoxForSearchType.SelectedIndex;
                switch (index)
                {
                    case 0:
                        var page = new SearchArticlePageForWindow(TextBoxForSearch.Text);
                        RecommendPageFrame.NavigationService.Navigate(page);
                        break;
                    case 1:
                        var page2 = new SearchPageForWindow(TextBoxForSearch.Text);
                        RecommendPageFrame.NavigationService.Navigate(page2);
                        break;
                }
            }
        }

        private void BtnRecommend_Click(object sender, RoutedEventArgs e)
        {
            // Only logged-in users reach the submission page; others get a toast asking them to
            // log in first.
            if (PublicStatic.NowCommonInfo.IsLogined)
            {
                var u = new Uri("/PC_Pages/RecommendTypePageForWindow.xaml", UriKind.RelativeOrAbsolute);
                if (RecommendPageFrame != null)
                {
                    RecommendPageFrame.NavigationService.Navigate(u);
                }
            }
            else
            {
                ToastHelp.ShowPadToast("请先登录", 2);
            }
        }

        /// <summary>
        /// Raised by the top button; the page scrolls nothing itself and leaves that to
        /// subscribers, and nothing happens when there are none.
        /// </summary>
        public event EventHandler MoveToTop;

        private void BtnForMoveToTop_Click(object sender, RoutedEventArgs e)
        {
            if (MoveToTop != null)
            {
                MoveToTop(this, new EventArgs());
            }
        }

        #endregion



    }
}
