/*
 * Hosts the community area: post categories shown as coloured tiles, the newest, hot and best sort
 * labels, and an inner frame that shows a category's posts. On first Loaded it fetches the
 * categories and colours each generated tile. It then selects the first tile, whose selection
 * handler navigates the inner frame to a BbsListPage for that category. Tapping a sort label
 * raises the static PostOrderChanged event that list pages subscribe to. The static fields hold
 * the latest instance and its frame, which list pages use to open post details.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Windows.Data.Json;
using NorleDex.Common;
using NorleDex.Common.Expand;
using NorleDex.Common.Models.Bbs;
using NorleDex.Controls;
using NorleDex.Models;
using NorleDex.PC_Pages.Bbs;

namespace NorleDex.Pad_Pages.Bbs
{
    /// <summary>
    /// 社区界面点击会话，进入该界面
    /// </summary>
    public partial class BbsMainPage : Page, INotifyPropertyChanged
    {
        private ObservableCollection<ItemForBbsType> _listForBbsType = new ObservableCollection<ItemForBbsType>();

        /// <summary>
        /// Every constructor sets this to its own FrameForPage, so it points at the most recently
        /// built main page. BbsListPage navigates through it.
        /// </summary>
        public static Frame BbsPageFrame;
        public static BbsMainPage _BbsMianPage;
        /// <summary>
        /// Whether the tile list is expanded past its collapsed height of 96.
        /// </summary>
        private bool isMoreOpen;

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnNotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public BbsMainPage()
        {
            InitializeComponent();

            PublicStatic.PadModeMainPage.SetNavControlMenuType(NavControlForPage.MenuType.BtnForCommunity);

            PublicStatic.CurrentPageKey = "BbsMain";
            _BbsMianPage = this;

            DataContext = this;
            BbsPageFrame = FrameForPage;
            // The shared search/setting bar may not exist yet. When it does, this page hides its
            // recommend and search buttons and shows the post button.
            if (SearchOrSettingControlForPage._SearchOrSettingControlForPage != null)
            {
                SearchOrSettingControlForPage._SearchOrSettingControlForPage.BtnForRecommend.Visibility = Visibility.Collapsed;
                SearchOrSettingControlForPage._SearchOrSettingControlForPage.BtnForSearch.Visibility = Visibility.Collapsed;
                SearchOrSettingControlForPage._SearchOrSettingControlForPage.BtnForPost.Visibility = Visibility.Visible;
            }

            this.Loaded += BbsMainPage_Loaded;
        }

        private async void BbsMainPage_Loaded(object sender, RoutedEventArgs e)
        {
            HeaderGrid.Visibility = Visibility.Visible;
            HeaderSt.Visibility = Visibility.Visible;

            // Categories are fetched once per page instance. Returning to a page that already has
            // them does not reload.
            if (ListForBbsType.Count <= 0)
            {
                await GetDataForBbsType();
            }
        }

        #region 绑定数据源
        /// <summary>
        /// 始终显示的帖子分类类型列表
        /// </summary>
        public ObservableCollection<ItemForBbsType> ListForBbsType
        {
            get { return _listForBbsType; }
            set
            {
                _listForBbsType = value;
                OnNotifyPropertyChanged();
            }
        }
        #endregion

        #region 获取帖子分类列表

        private async Task GetDataForBbsType()
        {
            try
            {
                var result = await HttpHelp.GetString("http://winapi.example/V2discuss/getCategoryList");
                if (result.IsNotNullOrEmpty())
                {
                    // Replaces the whole collection and raises PropertyChanged so the tiles
                    // rebind. The same collection is also stored in PublicStatic.PostCategory.
                    ListForBbsType = result.Deserialize<ObservableCollection<ItemForBbsType>>();
                    PublicStatic.PostCategory = ListForBbsType;
                }
            }
            catch { }

            // Runs even after a failed fetch. In that case the list is empty and nothing happens.
            if (lb_PostType.Items != null && lb_PostType.Items.Count > 0)
            {
                // The waits give the list time to generate tile containers before they are
                // coloured, and then before the first tile is selected. Selecting index 0 fires
                // lb_PostType_SelectionChanged, which opens that category's posts.
                await Task.Delay(50);
                UpdateListBoxForPostTypeStyle();
                await Task.Delay(300);
                lb_PostType.SelectedIndex = 0;
            }
        }

        private void UpdateListBoxForPostTypeStyle()
        {
            for (int i = 0; i < lb_PostType.Items.Count; i++)
            {
                // A container is null until layout has generated it. UpdateLayout forces
                // generation and the lookup is tried once more; a tile that still has no container
                // stays uncoloured.
                var listBoxItem = lb_PostType.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                if (listBoxItem == null)
                {
                    lb_PostType.UpdateLayout();
                    listBoxItem = lb_PostType.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                }
                if (listBoxItem != null)
                {
                    // Looks for the element named "border" inside the tile's template.
                    var border = VisualHelp.FindVisualChildByControlName<Border>(listBoxItem, "border");
                    if (border != null)
                    {
                        // Six colours repeat by position. For example, the seventh tile has index
                        // 6, and 6 % 6 = 0 gives it the same green as the first tile.
                        switch (i % 6)
                        {
                            case 0:
                                border.Background = new SolidColorBrush(Color.FromRgb(88, 150, 22));
                                break;
                            case 1:
                                border.Background = new SolidColorBrush(Color.FromRgb(249, 134, 97));
                                break;
                            case 2:
                                border.Background = new SolidColorBrush(Color.FromRgb(99, 189, 221));
                                break;
                            case 3:
                                border.Background = new SolidColorBrush(Color.FromRgb(117, 199, 190));
                                break;
                            case 4:
                                border.Background = new SolidColorBrush(Color.FromRgb(117, 199, 132));
                                break;
                            case 5:
                                border.Background = new SolidColorBrush(Color.FromRgb(239, 144, 144));
                                break;
                        }
                    }
                }
            }
        }

        #endregion

        private async void lb_PostType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var listBox = sender as ListBox;
            if (listBox != null)
            {
                // Skips -1, which occurs when the selection is cleared, and any index past the
                // bound collection.
                if (listBox.SelectedIndex > -1 && listBox.SelectedIndex < ListForBbsType.Count)
                {
                    var item = ListForBbsType[listBox.SelectedIndex];

                    await Task.Delay(300);

                    BbsPageFrame.NavigationService.Navigate(new BbsListPage(item.id));
                    CommonHelper.ClearFrameBackStack(ref BbsPageFrame);
                }
            }
        }

        #region 最新、最热、精华事件
        /// <summary>
        /// The event is static, so every subscribed BbsListPage receives the choice, whichever main
        /// page instance raised it.
        /// </summary>
        public delegate void PostOrderChangedEvent(PostOrderChangedArgs args);
        public static event PostOrderChangedEvent PostOrderChanged;

        /// <summary>
        /// All three sort labels share this handler. The tapped label turns green, the others are
        /// set back to gray by InitTextBlockColor, and the matching order is then raised.
        /// </summary>
        private void UIElement_OnMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var textBlock = sender as TextBlock;
            if (textBlock != null)
            {
                InitTextBlockColor();
                textBlock.Foreground = new SolidColorBrush(Color.FromArgb(255, 88, 150, 22));

                // Matches on the displayed label text, so changing a label's text in XAML stops
                // its event from being raised.
                switch (textBlock.Text)
                {
                    case "最新":
                        if (PostOrderChanged != null)
                        {
                            PostOrderChanged(new PostOrderChangedArgs(PostOrder.New));
                        }
                        break;
                    case "最热":
                        if (PostOrderChanged != null)
                        {
                            PostOrderChanged(new PostOrderChangedArgs(PostOrder.Hot));
                        }
                        break;
                    case "精华":
                        if (PostOrderChanged != null)
                        {
                            PostOrderChanged(new PostOrderChangedArgs(PostOrder.Best));
                        }
                        break;
                }
            }
        }

        private void InitTextBlockColor()
        {
            tb_New.Foreground = new SolidColorBrush(Colors.Gray);
            tb_Hot.Foreground = new SolidColorBrush(Colors.Gray);
            tb_Best.Foreground = new SolidColorBrush(Colors.Gray);
        }

        #endregion

        private void BorderMore_OnMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // When expanded, a click collapses the list: it runs the StoryboardMoreOpen resource
            // and restores the 96 cap and its label. Otherwise it runs StoryboardMoreClose and
            // lifts the cap to the page's height, so all tiles can show.
            if (isMoreOpen)
            {
                var sb = (System.Windows.Media.Animation.Storyboard)Resources["StoryboardMoreOpen"];
                sb.Begin();
                TextBlockMore.Text = "显示更多";
                lb_PostType.MaxHeight = 96;
                isMoreOpen = false;
            }
            else
            {
                var sb = (System.Windows.Media.Animation.Storyboard)Resources["StoryboardMoreClose"];
                sb.Begin();
                TextBlockMore.Text = "关闭更多";
                // ActualHeight is read once at click time, so a later resize doesn't change the
                // cap.
                lb_PostType.MaxHeight = ActualHeight;
                isMoreOpen = true;
            }
        }
    }
}
