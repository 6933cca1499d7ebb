/*
 * Shows one article as a horizontally paged detail view. It fetches the article and lays its text,
 * emoticons and images into fixed-height columns, then adds a praise control, a block of praising
 * users' avatars and pages of hot comments. GetData runs on the first Loaded event, caches the
 * article in PublicStatic and calls InitArticleContentSV to build the columns; only then does it
 * fill ListForTopUsers and invoke PrasieUser, which that layout method assigns. Layout state
 * (Coloum, currentColum, currentHeight, leftHeight and the split-text buffers) lives in fields, so
 * later callbacks can keep appending after the last column. Comments arrive ten per page from
 * GetDiscuss, triggered by horizontal scrolling, the load button or a new reply.
 */
using NorleDex.Common;
using NorleDex.Common.Expand;
using NorleDex.Common.Models.ArticleDetail;
using NorleDex.Controls;
using NorleDex.Expand;
using NorleDex.Models;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Windows.System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using NorleDex.Common.Models;

namespace NorleDex.PageViews
{
    /// <summary>
    /// 文章详情界面
    /// </summary>
    public partial class ArticleDetailPage : BasePage
    {
        /// <summary>
        ///   赞用户Action
        /// </summary>
        public static Action<string> PrasieUser;

        /// <summary>
        ///   评论Action
        /// </summary>
        public static Action<string> Comments;

        /// <summary>
        ///   赞
        /// </summary>
        public static Action CommentList;

        private int btnColoum;

        /// <summary>
        ///   加载更多按钮
        /// </summary>
        private readonly Button btnLoad;

        /// <summary>
        /// Count of columns opened after the header. While it is 0, content still goes into Header;
        /// the branches that leave the header set it to 1 and set currentColum to 1 at the same
        /// time.
        /// </summary>
        private int Coloum;

        /// <summary>
        /// Index into Content.Children of the StackPanel that receives the next placed element.
        /// Each use casts the child at that index to StackPanel, so that child has to be a panel.
        /// </summary>
        private int currentColum;

        /// <summary>
        /// Pixels already counted in the current column. The starting value of 250 is charged
        /// against the first column before any article content is placed.
        /// </summary>
        private double currentHeight = 250;

        /// <summary>
        /// Height budget of one column, set to SViewer.Height - 100 when layout starts; for an 800
        /// px viewer it is 700.
        /// </summary>
        private double AllHeight;

        /// <summary>
        /// Space left in the current column. It is recomputed as AllHeight - currentHeight after
        /// every change to currentHeight, and it can go negative when an element larger than the
        /// remainder is placed anyway.
        /// </summary>
        private double leftHeight;

        public int CurrentIndex;

        /// <summary>
        ///   用户点赞
        /// </summary>
        private bool isLoadForDing;

        /// <summary>
        ///   加载
        /// </summary>
        private bool isLoad;

        #region 字符串处理，处理分列排版

        private string TextStr = string.Empty;
        /// <summary>
        /// Unplaced remainder of a text item that is being split across columns. Empty means the
        /// next text item starts fresh; non-empty means the loop revisits the same item to continue
        /// it.
        /// </summary>
        private string TextStrLeft = string.Empty;
        /// <summary>
        /// The slice cut from TextStrLeft that fills the rest of the current column before the
        /// remainder moves on.
        /// </summary>
        private string TextStrCut = string.Empty;

        #endregion

        /// <summary>
        ///   文章Id
        /// </summary>
        private readonly string nowArticleId;

        /// <summary>
        /// Estimated heights of the praise control, the praised-users block and the comment area.
        /// The constructor replaces these starting values with fractions of the content height.
        /// </summary>
        private double PraiseBtn = 160;
        private double PrasiePeople = 160;
        private double CommentHeight = 130;

        /// <summary>
        ///   判断保留是否已经填满，这个布尔几乎每次进入循环都会重新判断，所以只要其中有一列是false，就会继续分列
        /// </summary>
        private bool SVColoumisFull;

        #region 基础数据

        /// <summary>
        ///   点赞用户的列表
        /// </summary>
        private ObservableCollection<TopUsersModel> _listForTopUsers = new ObservableCollection<TopUsersModel>();

        /// <summary>
        /// Replacing the whole collection raises a change notification so bindings switch to the
        /// new instance; GetData relies on this when it takes the server's list as is.
        /// </summary>
        public ObservableCollection<TopUsersModel> ListForTopUsers
        {
            get { return _listForTopUsers; }
            set
            {
                _listForTopUsers = value;
                OnNotifyPropertyChanged("ListForTopUsers");
            }
        }

        /// <summary>
        ///   内容列表
        /// </summary>
        private ObservableCollection<ContentModel> _listForContennt = new ObservableCollection<ContentModel>();

        public ObservableCollection<ContentModel> ListForContent
        {
            get { return _listForContennt; }
            set
            {
                _listForContennt = value;
                OnNotifyPropertyChanged("ListForContent");
            }
        }

        /// <summary>
        ///   热贴评论的数据
        /// </summary>
        private ObservableCollection<DiscussContent> _listForDiscuss = new ObservableCollection<DiscussContent>();

        /// <summary>
        /// Hot comments accumulate here page by page. GetDiscuss appends to it, and a successful
        /// reply clears it before reloading from page 1.
        /// </summary>
        public ObservableCollection<DiscussContent> ListForDiscuss
        {
            get { return _listForDiscuss; }
            set
            {
                _listForDiscuss = value;
                OnNotifyPropertyChanged("ListForDiscuss");
            }
        }

        /// <summary>
        /// Next comment page to request. It starts at 1 and, after each successful load, becomes
        /// the server's current page plus one.
        /// </summary>
        private int nextPage = 1;

        /// <summary>
        /// Page count reported by the server. Starting at 1 lets the first request through; once
        /// nextPage exceeds it, scrolling and the load button stop requesting.
        /// </summary>
        private int totalPages = 1;

        /// <summary>
        /// Touch start point recorded on SViewer, compared with NewX/NewY when the touch leaves to
        /// decide which way the user swiped.
        /// </summary>
        public double OldX = 0;

        public double OldY = 0;

        public double NewX = 0;

        public double NewY = 0;

        #endregion

        /// <summary>
        ///   常量参数
        /// </summary>
        private double SetLineHeight = 20;

        /// <summary>
        ///   标志位确认载入数据
        /// </summary>
        private bool AddBtnUC;

        #region Init

        /// <summary>
        /// Copies the selected article id once, and the detail and comment requests use that copy.
        /// All sizes derive from the main window; ListViewForApp is given the full content height.
        /// </summary>
        public ArticleDetailPage()
        {
            InitializeComponent();

            PublicStatic.PadModeMainPage.SetNavControlMenuType(NavControlForPage.MenuType.BtnForRecommend);
            PublicStatic.CurrentPageKey = "AppArticle";

            nowArticleId = PublicStatic.NowSelectedArticleId;

            //设置容器的宽度是总宽度减去两侧导航条的宽度（100*2）
            SViewer.Width = PublicStatic.MainWindow.Width - 200;
            SViewer.Height = PublicStatic.MainWindow.Height - 100;

            this.Content.Height = PublicStatic.MainWindow.Height - 100;

            // Example: for a window 1280x900, SViewer is 1080x800 and Content is 800 tall, so
            // PraiseBtn and PrasiePeople are round(800 / 6.5) = 123 and CommentHeight is round(800
            // / 7.5) = 107.
            PraiseBtn = Math.Round(Content.Height / 6.5);
            PrasiePeople = Math.Round(Content.Height / 6.5);
            CommentHeight = Math.Round(Content.Height / 7.5);

            this.Loaded += ArticleDetailPage_Loaded;

            #region 初始化评论列表

            ListViewForApp.Height = Content.Height;
            #endregion

            // The load-more button is built in code with a fixed 500x40 size and the page's
            // ButtonStyle1 resource; clicking it requests the next comment page.
            btnLoad = new Button();
            btnLoad.Name = "Loading";
            btnLoad.Width = 500;
            btnLoad.Height = 40;
            btnLoad.Style = Resources["ButtonStyle1"] as Style;
            btnLoad.Foreground = new SolidColorBrush(Colors.White);
            btnLoad.Background = new SolidColorBrush(Color.FromArgb(255, 88, 150, 22));
            btnLoad.VerticalAlignment = VerticalAlignment.Bottom;
            btnLoad.Margin = new Thickness(10, 10, 10, 10);
            btnLoad.Click += btnLoad_Click;
            btnLoad.Content = "点击加载更多";

            PublicStatic.ZanTypeForPad = 0;
        }

        /// <summary>
        /// Subscribes SViewer's scroll handler on every Loaded event, but AddBtnUC limits the
        /// network loads to the first one. The article request completes before the first comment
        /// page is requested.
        /// </summary>
        private async void ArticleDetailPage_Loaded(object sender, RoutedEventArgs e)
        {
            SViewer.ScrollChanged += scrollBar_ValueChanged;

            if (!AddBtnUC)
            {
                AddBtnUC = true;

                //获取应用信息
                await GetData();
                //获取热贴
                await GetDiscuss();
            }
        }

        #endregion

        #region 热贴评论

        /// <summary>
        ///   水平滚动条的值发生改变
        /// </summary>
        private async void scrollBar_ValueChanged(object sender, ScrollChangedEventArgs e)
        {
            var scrollBar = sender as ScrollViewer;
            // Loads the next page when the horizontal offset is within 10 px of the end: with
            // ScrollableWidth 3000, any offset above 2990 triggers it. ScrollChanged fires
            // repeatedly near the end, and GetDiscuss's isLoad flag absorbs the repeats.
            if (e.HorizontalOffset > (scrollBar.ScrollableWidth - 10))
            {
                if (nextPage <= totalPages)
                {
                    await GetDiscuss();
                }
            }
        }

        /// <summary>
        ///   获取评论
        /// </summary>
        private async Task GetDiscuss()
        {
            // Fetches one page of ten comments for nowArticleId and appends them to
            // ListForDiscuss. isLoad blocks overlapping requests while one is awaited. It is
            // cleared on every path after being set, including an empty response and an exception,
            // so a failure does not block later pages.
            try
            {
                if (isLoad)
                {
                    return;
                }

                // Once past the last page, nothing is requested.
                if (nextPage > totalPages)
                {
                    return;
                }

                isLoad = true;

                var allContent = await HttpHelp.GetString(string.Format("http://winapi.example/comment/getlist?id={0}&page={1}&page_size=10", nowArticleId,
                    nextPage));

                if (allContent.IsNotNullOrEmpty())
                {
                    var apps = allContent.Deserialize<JsonForDiscussContent>();
                    if (apps != null && apps.items != null && apps.page != null)
                    {
                        foreach (var app in apps.items)
                        {
                            ListForDiscuss.Add(app);
                        }

                        // Paging advances from the page the server reports, not a local counter. A
                        // response with current 2 and totalPages 3 sets nextPage to 3; after page
                        // 3, nextPage 4 stops further loads. A response missing items or page
                        // leaves both counters unchanged, so the same page is requested next time.
                        nextPage = apps.page.current + 1;
                        totalPages = apps.page.totalPages;
                    }

                    isLoad = false;
                }
                else
                {
                    isLoad = false;
                }
            }
            catch
            {
                isLoad = false;
            }
        }

        #endregion

        #region 扒文章内容

        /// <summary>
        ///   生成热贴评论
        /// </summary>
        private StackPanel AddDiscuss(DiscussContent item)
        {
            // Builds one comment as a 500-wide card: a three-column grid with a 65 px avatar, the
            // name above the time, and the floor label, followed by the rich content capped at 75
            // px and a gray rule.
            var _stackPanel = new StackPanel
            {
                Width = 500
            };

            #region 评论内容区

            var _gridForContent = new Grid();
            var _imgUserFace = new CircleImage();

            var _stcakForDiscuss = new StackPanel();

            TextBlock txtUserName;
            TextBlock txtAddTime;
            RichContentBox txtContent;
            TextBlock txt_Floor = new TextBlock();
            Border _lineBorder;

            _gridForContent.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            _gridForContent.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            _gridForContent.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            Grid.SetColumn(_imgUserFace, 0);
            Grid.SetColumn(_stcakForDiscuss, 1);
            Grid.SetColumn(txt_Floor, 2);

            _imgUserFace.UserImage = item.face;
            _imgUserFace.Height = 65;
            _imgUserFace.Width = 65;
            _imgUserFace.Margin = new Thickness(0, 10, 10, 20);

            _stcakForDiscuss.VerticalAlignment = VerticalAlignment.Center;

            txtUserName = new TextBlock();
            var _res = new ResourceDictionary();

            // The shared style dictionary is merged into the page's resources only when the key is
            // missing, so later cards reuse it rather than loading it again.
            if (!Resources.Contains("AppTextForeground"))
            {
                _res = Application.LoadComponent(new Uri("/Resources/StyleForCommon.xaml", UriKind.Relative)) as ResourceDictionary;
                Resources.MergedDictionaries.Add(_res);
            }
            txtUserName.Foreground = Resources["AppTextForeground"] as SolidColorBrush;
            txtUserName.FontSize = 18;
            txtUserName.Text = item.username;
            txtUserName.Foreground = new SolidColorBrush(Colors.Black);

            txtAddTime = new TextBlock();
            txtAddTime.FontSize = 16;
            txtAddTime.Margin = new Thickness(0, 10, 0, 0);
            txtAddTime.Foreground = new SolidColorBrush(Color.FromArgb(255, 124, 124, 124));
            txtAddTime.Text = item.addtime_date;

            txt_Floor.Margin = new Thickness(0, 0, 20, 0);
            txt_Floor.HorizontalAlignment = HorizontalAlignment.Right;
            txt_Floor.VerticalAlignment = VerticalAlignment.Center;
            txt_Floor.FontSize = 16;
            txt_Floor.Foreground = new SolidColorBrush(Color.FromArgb(255, 88, 150, 22));
            // The floor label is item.floot followed by 楼, as two runs.
            txt_Floor.Inlines.Add(new Run { Text = item.floot });
            txt_Floor.Inlines.Add(new Run { Text = "楼" });
            txtContent = new RichContentBox();
            txtContent.MaxHeight = 75;
            txtContent.RichContent = item.content;

            _lineBorder = new Border
            {
                BorderBrush = new SolidColorBrush(Colors.LightGray),
                BorderThickness = new Thickness(1),
                Margin = new Thickness(0, 10, 0, 10)
            };

            _stcakForDiscuss.Children.Add(txtUserName);
            _stcakForDiscuss.Children.Add(txtAddTime);

            _gridForContent.Children.Add(_imgUserFace);
            _gridForContent.Children.Add(_stcakForDiscuss);
            _gridForContent.Children.Add(txt_Floor);

            #endregion

            _stackPanel.Children.Add(_gridForContent);
            _stackPanel.Children.Add(txtContent);
            _stackPanel.Children.Add(_lineBorder);

            return _stackPanel;
        }

        /// <summary>
        ///   扒数据逻辑
        /// </summary>
        private async Task GetData()
        {
            // Shows the main page's busy indicator for the length of the request and hides it both
            // on completion and on exception.
            try
            {
                PublicStatic.PadModeMainPage.BusyForGet.Visibility = Visibility.Visible;

                var _jsonContentForArticle =
                    await HttpHelp.GetString("http://winapi.example/article/detail?id=" + nowArticleId);

                if (_jsonContentForArticle.IsNotNullOrEmpty())
                {
                    var _jsonResult = _jsonContentForArticle.Deserialize<JsonForArticleDetails>();

                    // Only a response containing a detail object is applied. Otherwise the page
                    // stays empty, but the white mask is still shown and the busy indicator
                    // hidden.
                    if (_jsonResult != null && _jsonResult.detail != null)
                    {
                        //缓存文章数据
                        PublicStatic.NowArticleDetails = _jsonResult.detail;
                        // The report, favorite, praise and download handlers read
                        // PublicStatic.NowArticleDetails, so they depend on this assignment having
                        // run.
                        PublicStatic.NowSelectedShareApp.id = _jsonResult.detail.appinfo.id;
                        PublicStatic.NowSelectedShareApp.logo = _jsonResult.detail.appinfo.logo;

                        // A favorite flag of 1 switches the collect button to its collected
                        // tooltip and images; any other value keeps the default look.
                        if (_jsonResult.detail.is_favorite == 1)
                        {
                            BtnForCollect.ToolTip = "已收藏";

                            BtnForCollect.ImgPath = "pack://Application:,,,/Assets/ArticleDetail/1_2.png";
                            BtnForCollect.MouseOverImgPath = "pack://Application:,,,/Assets/ArticleDetail/1_22.png";
                            BtnForCollect.PressedImgPath = "pack://Application:,,,/Assets/ArticleDetail/1_222.png";
                        }

                        //初始化内容界面
                        InitArticleContentSV(_jsonResult.detail);

                        //初始化点赞数字
                        BtnPraiseUC._BtnPraiseUC.BtnForDingCount.Text = _jsonResult.detail.top_count;
                        //初始化点赞头像
                        if (_jsonResult.top_users != null)
                        {
                            // Top users are filled after InitArticleContentSV, which assigns
                            // PrasieUser, so the avatar block lands after the praise control. A
                            // reported count above seven shows the first seven users plus a
                            // placeholder with uid "add", eight entries in all; otherwise the
                            // collection is replaced by the server's list.
                            ListForTopUsers.Clear();
                            //初始化头像UC
                            if (_jsonResult.top_users_count > 7)
                            {
                                //循环次数0-6
                                for (int i = 0; i < 7; i++)
                                {
                                    ListForTopUsers.Add(_jsonResult.top_users[i]);
                                }
                                ListForTopUsers.Add(new TopUsersModel()
                                {
                                    face = "pack://Application:,,,/Assets/ArticleDetail/add.png",
                                    uid = "add"
                                });
                            }
                            else
                            {
                                ListForTopUsers = _jsonResult.top_users;
                            }
                        }

                        // PrasieUser receives the entry count, which includes the placeholder when
                        // present; with 20 praising users it is given 8.
                        if (PrasieUser != null)
                        {
                            PrasieUser(ListForTopUsers.Count.ToString());
                        }
                    }
                }

                // The white mask is made visible only when the request completes without an
                // exception.
                BackMaskWhite.Visibility = Visibility.Visible;
                PublicStatic.PadModeMainPage.BusyForGet.Visibility = Visibility.Collapsed;
            }
            catch
            {
                PublicStatic.PadModeMainPage.BusyForGet.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        ///   初始化文章内容滚动视图
        /// </summary>
        private void InitArticleContentSV(ArticleDetailModel article)
        {
            #region 头布局

            // Author face, name and time are set only when a username is present; app info, note,
            // title and reply count are always written.
            if (article.username.IsNotNullOrEmpty())
            {
                ImgUserFace.UserImage = article.face;
                TxtUserName.Text = article.username;
                TxtUserAddTime.Text = article.addtime;
            }
            ImgAppLogo.Source = article.logo.ToUri().ToBitmapImage();
            TxtAppName.Text = article.appinfo.title;
            TxtAppDesc.Text = article.note;
            articletitle.Text = article.title;
            DiscussCount.Text = article.reply_count;

            #endregion

            // Example: on an 800 px viewer the column budget is 700, and with the preset 250
            // already counted the first column starts with 450 px free.
            AllHeight = SViewer.Height-100;

            leftHeight = AllHeight - currentHeight;

            // Set once the current column can take nothing more. The next element that needs space
            // then appends a new StackPanel to Content and clears this flag.
            var coloumisFull = false;

            // The loop steps itemIndex back whenever an item must be retried in a new column or
            // its remainder continued, so one content item can be visited several times.
            for (var itemIndex = 0; itemIndex < article.content.Count; itemIndex++)
            {
                if (article.content[itemIndex].type == "string")
                {
                    var _tbforini = new TextBlock
                    {
                        TextWrapping = TextWrapping.WrapWithOverflow,
                        LineHeight = 24,
                        FontFamily = new FontFamily("微软雅黑"),
                        FontSize = 16,
                        Foreground = new SolidColorBrush(Color.FromArgb(255, 125, 125, 125)),
                        Width = 500,
                    };

                    _tbforini.Text = article.content[itemIndex].str;

                    var thisLineCount = 0.0;
                    var thisLineHeight = thisLineCount * SetLineHeight;

                    #region 字符串处理 排版

                    // Height is estimated from character count, not measured: 20 characters per
                    // line, SetLineHeight pixels per line, independent of the TextBlock's 24 px
                    // LineHeight. A 90-character string is 90 / 20 + 1 = 5.5 lines, or 110 px.
                    // While a remainder is pending, the estimate uses the remainder instead of the
                    // full text.
                    if (TextStrLeft.Length == 0)
                    {
                        thisLineCount = _tbforini.Text.Length / 20.0 + 1;
                        thisLineHeight = thisLineCount * SetLineHeight;
                        TextStrLeft = _tbforini.Text;
                    }
                    else
                    {
                        thisLineCount = TextStrLeft.Length / 20.0 + 1;
                        thisLineHeight = thisLineCount * SetLineHeight;
                    }

                    // Splitting is tried only while the current column has room; right after a
                    // column fills, the text goes straight to the placement logic below.
                    if (!coloumisFull)
                    {
                        // This is the number of estimated lines that still fit. With 350 pixels
                        // left, it is 350 / 20 + 1 = 18.5. Flooring that gives 18 lines, so the
                        // cut below takes the first 18 * 20 = 360 characters. When those reach
                        // the whole remainder, it is placed whole as in the branch below. When
                        // not one whole line is left, 0 lines fit and the text moves on to a new
                        // column.
                        var thisLineCountMax = leftHeight / SetLineHeight + 1;
                        var line = (int)Math.Round(Math.Max(0, Math.Floor(thisLineCountMax)) * 20, 0);

                        // The text is cut only when its estimate exceeds what fits and the fitting
                        // slice is shorter than the remainder. Otherwise the whole remainder goes
                        // into the current column as one TextBlock.
                        if (thisLineCount > thisLineCountMax && line < TextStrLeft.Length)
                        {
                            if (TextStrLeft.Length == 0)
                            {
                                TextStrCut = _tbforini.Text.Substring(0, line);
                                TextStrLeft = _tbforini.Text.Substring(line);
                            }
                            else
                            {
                                TextStrCut = TextStrLeft.Substring(0, line);
                                TextStrLeft = TextStrLeft.Substring(line);
                            }
                        }
                        else
                        {
                            // This adds Length / 20 lines, without the +1 used in the estimate, so
                            // 90 characters add 90 px here. The item is then finished and the loop
                            // moves on to the next one.
                            currentHeight += (TextStrLeft.Length / 20.0) * SetLineHeight;
                            leftHeight = AllHeight - currentHeight;

                            (Content.Children[currentColum] as StackPanel).Children.Add(new TextBlock
                            {
                                Text = TextStrLeft,

                                TextWrapping = TextWrapping.WrapWithOverflow,
                                LineHeight = 24,
                                FontFamily = new FontFamily("微软雅黑"),
                                FontSize = 16,
                                Foreground = new SolidColorBrush(Color.FromArgb(255, 125, 125, 125)),
                                Width = 500,
                            });

                            TextStrLeft = "";
                            continue;
                        }

                        // After a cut, the slice is placed and the remainder stays in TextStrLeft
                        // for the next visit.
                        if (TextStrLeft.Length > 0)
                        {
                            // A cut made in the header column goes into Header. The layout then
                            // moves to column 1, marked full, and revisits the same item so its
                            // remainder opens the new column.
                            if (Coloum == 0)
                            {
                                Header.Children.Add(new TextBlock
                                {
                                    Text = TextStrCut,

                                    TextWrapping = TextWrapping.WrapWithOverflow,
                                    LineHeight = 24,
                                    FontFamily = new FontFamily("微软雅黑"),
                                    FontSize = 16,
                                    Foreground = new SolidColorBrush(Color.FromArgb(255, 125, 125, 125)),
                                    Width = 500,
                                });

                                Coloum++;
                                currentColum = 1;
                                coloumisFull = true;
                                itemIndex--;
                                continue;
                            }
                            (Content.Children[currentColum] as StackPanel).Children.Add(new TextBlock
                            {
                                Text = TextStrCut,

                                TextWrapping = TextWrapping.WrapWithOverflow,
                                LineHeight = 24,
                                FontFamily = new FontFamily("微软雅黑"),
                                FontSize = 16,
                                Foreground = new SolidColorBrush(Color.FromArgb(255, 125, 125, 125)),
                                Width = 500,
                            });

                            // Layout stops entirely once a slice is placed in the panel at index
                            // 80. Later items are not laid out, but the praise control and the
                            // blocks after the loop are still added.
                            if (currentColum == 80)
                            {
                                break;
                            }

                            // A slice placed in a later column that still overflows marks the
                            // column full and advances it. Execution then falls through to the
                            // placement code, which appends the new panel and steps itemIndex back
                            // because a remainder is pending.
                            if (thisLineCount > thisLineCountMax)
                            {
                                coloumisFull = true;
                            }

                            Coloum++;
                            currentColum++;
                        }
                    }
                    #endregion

                    // Whole-item placement: while still in the header and the estimate fits, the
                    // full TextBlock goes into Header and uses up its estimated height.
                    if (leftHeight > thisLineHeight && Coloum == 0)
                    {
                        Header.Children.Add(_tbforini);
                        currentHeight += thisLineHeight;

                        leftHeight = AllHeight - currentHeight;
                    }
                    else
                    {
                        // Leaving the header starts at column 1 with coloumisFull set, so the
                        // block below appends the first column panel.
                        if (Coloum == 0)
                        {
                            Coloum++;
                            currentColum = 1;
                            coloumisFull = true;
                        }

                        // A full column is followed by a fresh 500-wide panel appended to Content,
                        // and the heights reset so leftHeight equals AllHeight. With a remainder
                        // pending, the item is revisited so the remainder is split or placed in
                        // this new panel.
                        if (Coloum > 0 && coloumisFull)
                        {
                            var _stackPanel = new StackPanel
                            {
                                Width = 500,
                                Margin = new Thickness(5),
                                HorizontalAlignment = HorizontalAlignment.Left,
                                VerticalAlignment = VerticalAlignment.Top
                            };

                            Content.Children.Add(_stackPanel);

                            coloumisFull = false;
                            currentHeight = 0;
                            leftHeight = AllHeight - currentHeight;

                            if (TextStrLeft.Length != 0)
                            {
                                itemIndex--;
                            }
                        }

                        // A text block is placed whole only when no split is pending; a pending
                        // remainder waits for the revisit.
                        if (Coloum > 0 && thisLineHeight < leftHeight && TextStrLeft.Length == 0)
                        {
                            currentHeight += thisLineHeight;
                            leftHeight = AllHeight - currentHeight;
                            (Content.Children[currentColum] as StackPanel).Children.Add(_tbforini);
                        }
                        else
                        {
                            // If the block still does not fit and nothing was split, the column
                            // advances and the item is retried, which appends another panel on the
                            // next visit.
                            if (TextStrLeft.Length == 0)
                            {
                                Coloum++;
                                currentColum++;
                                coloumisFull = true;
                                itemIndex--;
                            }
                        }
                    }
                }
                else if (article.content[itemIndex].type == "em")
                {
                    // Emoticons are fixed 25x25 images loaded by name from the Em asset folder.
                    // Each one counts 25 px of column height but never causes a column change on
                    // its own.
                    var _img = new Image();
                    _img.Height = 25;
                    _img.Width = 25;
                    _img.Stretch = Stretch.Uniform;
                    _img.Source = new BitmapImage(new Uri("/Assets/Em/" + article.content[itemIndex].str + ".png",
                        UriKind.RelativeOrAbsolute));

                    // The emoticon goes into the panel that the current column's text goes into.
                    if (Coloum == 0)
                    {
                        Header.Children.Add(_img);
                    }
                    else
                    {
                        (Content.Children[currentColum] as StackPanel).Children.Add(_img);
                    }
                    currentHeight += _img.Height;
                    leftHeight = AllHeight - currentHeight;
                }
                else if (article.content[itemIndex].type == "image")
                {
                    // Images are fitted to the 500 px column width with their aspect ratio kept:
                    // 1000x600 becomes 500x300, since 600 / (1000 / 500) = 300. Narrower images
                    // keep their size, and missing dimensions fall back to 500x375.
                    var _imgContent = new Image { Margin = new Thickness(5) };

                    if (article.content[itemIndex].width != null && article.content[itemIndex].height != null)
                    {
                        if (article.content[itemIndex].width > 500)
                        {
                            _imgContent.Width = 500;
                            _imgContent.Height = (double)article.content[itemIndex].height / ((double)article.content[itemIndex].width / 500);
                        }
                        else
                        {
                            _imgContent.Width = (double)article.content[itemIndex].width;
                            _imgContent.Height = (double)article.content[itemIndex].height;
                        }
                    }
                    else
                    {
                        _imgContent.Height = 375;
                        _imgContent.Width = 500;
                    }

                    _imgContent.Stretch = Stretch.Uniform;
                    _imgContent.Source = article.content[itemIndex].img.ToUri().ToBitmapImage();

                    //判断长度够不够放
                    if (Coloum == 0 && _imgContent.Height < leftHeight)
                    {
                        // An image goes into Header only while layout is still in the header and
                        // the image is strictly shorter than the space left.
                        Header.Children.Add(_imgContent);
                        currentHeight += _imgContent.Height;
                        leftHeight = AllHeight - currentHeight;
                    }
                    else
                    {
                        if (Coloum == 0)
                        {
                            Coloum++;
                            currentColum = 1;
                            coloumisFull = true;
                        }

                        if (Coloum > 0 && coloumisFull)
                        {
                            // Panels opened for images have a 15 px margin and no fixed width,
                            // unlike the 500-wide panels with a 5 px margin opened for text.
                            var _stackPanel = new StackPanel
                            {
                                Margin = new Thickness(15),
                                HorizontalAlignment = HorizontalAlignment.Left,
                                VerticalAlignment = VerticalAlignment.Top
                            };

                            Content.Children.Add(_stackPanel);
                            coloumisFull = false;
                            currentHeight = 0;
                            leftHeight = AllHeight - currentHeight;
                        }

                        if (Coloum > 0 && (_imgContent.Height < leftHeight || currentHeight == 0))
                        {
                            currentHeight += _imgContent.Height;
                            leftHeight = AllHeight - currentHeight;
                            (Content.Children[currentColum] as StackPanel).Children.Add(_imgContent);
                        }
                        else
                        {
                            // If the image does not fit the current column, the column is advanced
                            // and the image is retried. An image taller than AllHeight goes into
                            // the fresh, empty column above.
                            Coloum++;
                            currentColum++;
                            coloumisFull = true;
                            itemIndex--;
                        }
                    }
                }
            }

            // After the content, the praise control goes into the current column if that column is
            // not full and more than PraiseBtn px remain. Otherwise the column advances and the
            // block below opens a new panel for it.
            if (!coloumisFull && leftHeight > PraiseBtn)
            {
                currentHeight += PraiseBtn;
                leftHeight = AllHeight - currentHeight;

                var _controlForPraise = new BtnPraiseUC();
                // Praising appends the signed-in user to ListForTopUsers and rebuilds the avatar
                // block; nothing happens when there is no user or no user name.
                _controlForPraise.PraiseSuccessAction = () =>
                {
                    if (PublicStatic.NowUserInfo != null && PublicStatic.NowUserInfo.name != null)
                    {
                        ListForTopUsers.Add(new TopUsersModel()
                        {
                            face = PublicStatic.NowUserInfo.face,
                            uid = PublicStatic.NowUserInfo.uid,
                            username = PublicStatic.NowUserInfo.name
                        });

                        PrasieUser(ListForTopUsers.Count.ToString());
                    }
                };
                // Un-praising removes the last entry whose uid matches the signed-in user, because
                // the loop keeps overwriting remember. The avatar block is then rebuilt with the
                // new count.
                _controlForPraise.PraiseRemoveSuccessAction = () =>
                {
                    TopUsersModel remember = null;
                    for (int itemIndex = 0; itemIndex < ListForTopUsers.Count; itemIndex++)
                    {
                        if (ListForTopUsers[itemIndex].uid == PublicStatic.NowUserInfo.uid)
                        {
                            remember = ListForTopUsers[itemIndex];
                        }
                    }

                    if (remember != null)
                    {
                        ListForTopUsers.Remove(remember);
                    }
                    PrasieUser(ListForTopUsers.Count.ToString());
                };
                (Content.Children[currentColum] as StackPanel).Children.Add(_controlForPraise);
            }
            else
            {
                Coloum++;
                currentColum++;
                coloumisFull = true;
            }

            // Runs exactly when the branch above advanced the column, so the praise control starts
            // a new panel and takes its first PraiseBtn px.
            if (Coloum > 0 && coloumisFull)
            {
                var _stackPanel = new StackPanel
                {
                    Margin = new Thickness(15),
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Top
                };

                Content.Children.Add(_stackPanel);

                var _controlForPraise = new BtnPraiseUC();
                // Same add and remove behavior as the handlers above, attached to the control
                // placed in the new panel.
                _controlForPraise.PraiseSuccessAction = () =>
                {
                    ListForTopUsers.Add(new TopUsersModel()
                    {
                        face = PublicStatic.NowUserInfo.face,
                        uid = PublicStatic.NowUserInfo.uid,
                        username = PublicStatic.NowUserInfo.name
                    });

                    PrasieUser(ListForTopUsers.Count.ToString());
                };
                _controlForPraise.PraiseRemoveSuccessAction = () =>
                {
                    TopUsersModel remember = null;
                    for (int itemIndex = 0; itemIndex < ListForTopUsers.Count; itemIndex++)
                    {
                        if (ListForTopUsers[itemIndex].uid == PublicStatic.NowUserInfo.uid)
                        {
                            remember = ListForTopUsers[itemIndex];
                        }
                    }

                    if (remember != null)
                    {
                        ListForTopUsers.Remove(remember);
                    }
                    PrasieUser(ListForTopUsers.Count.ToString());
                };

                _stackPanel.Children.Add(_controlForPraise);

                coloumisFull = false;
                // currentHeight starts at PraiseBtn so the avatar block is measured from below the
                // control.
                currentHeight = PraiseBtn;
                leftHeight = AllHeight - currentHeight;
            }

            // PrasieUser is static, so this assignment makes this page the one that later callers
            // update. Each call removes the previous StackPanelZan block and rebuilds it, showing
            // num in its header.
            PrasieUser = (num) =>
            {
                //刷新时移除头像
                var _isRemove = false;
                // Each Content child is cast to StackPanel and its children searched for a
                // StackPanel named StackPanelZan. Only the first match is removed, and the outer
                // loop stops right after.
                for (int itemIndex = 0; itemIndex < Content.Children.Count; itemIndex++)
                {
                    var _olrPanel = Content.Children[itemIndex] as StackPanel;

                    for (int itemInside = 0; itemInside < _olrPanel.Children.Count; itemInside++)
                    {
                        var _panel = _olrPanel.Children[itemInside] as StackPanel;
                        if (_panel != null)
                        {
                            if (_panel.Name == "StackPanelZan")
                            {
                                _isRemove = true;
                                _olrPanel.Children.Remove(_panel);
                                break;
                            }
                        }
                    }

                    if (_isRemove)
                    {
                        break;
                    }
                }

                var _stackPanelForZan = new StackPanel { Name = "StackPanelZan" };

                #region 头部

                var tbForTip = new TextBlock { FontSize = 18, Foreground = Application.Current.Resources["AppTextForeground"] as SolidColorBrush };
                tbForTip.Inlines.Add(new Run { Text = "赞过的用户(" });
                tbForTip.Inlines.Add(new Run { Name = "DingCount", Text = num });
                tbForTip.Inlines.Add(new Run { Text = ")" });

                //添加分割符
                var _borderForLine = new Border
                {
                    Width = 500,
                    Height = 1,
                    Margin = new Thickness(0, 20, 0, 20),
                    BorderBrush =
                        new SolidColorBrush(Colors.LightGray),
                    BorderThickness = new Thickness(1, 1, 1, 1)
                };

                _stackPanelForZan.Children.Add(tbForTip);
                _stackPanelForZan.Children.Add(_borderForLine);

                #endregion

                // Avatars go into the current column when it is not full, more than PrasiePeople
                // px remain and there is at least one user. Each user becomes a 50x50 circle image
                // in one horizontal row.
                if (!coloumisFull && leftHeight > PrasiePeople && ListForTopUsers.Count > 0)
                {
                    var _wrapPanel = new StackPanel { Orientation = Orientation.Horizontal };

                    foreach (var member in ListForTopUsers)
                    {
                        var _stackPanel = new StackPanel();
                        var btnImage = new CircleImage
                        {
                            UserImage = member.face,
                            Width = 50,
                            Height = 50,
                            Margin = new Thickness(5, 5, 5, 5)
                        };
                        _stackPanel.Children.Add(btnImage);
                        _wrapPanel.Children.Add(_stackPanel);
                    }
                    _stackPanelForZan.Children.Add(_wrapPanel);

                    currentHeight += PrasiePeople;
                    leftHeight = AllHeight - currentHeight;
                }
                else if (ListForTopUsers.Count > 0)
                {
                    // With users but no room, an empty panel is appended and the layout moves to
                    // it with full height. The method then calls itself with the same count, so
                    // the rebuilt block is placed in that new column.
                    var _stackPanel = new StackPanel();
                    _stackPanelForZan.Margin = new Thickness(15);
                    _stackPanelForZan.HorizontalAlignment = HorizontalAlignment.Left;
                    _stackPanelForZan.VerticalAlignment = VerticalAlignment.Top;

                    Content.Children.Add(_stackPanel);
                    coloumisFull = false;
                    Coloum++;
                    currentColum++;
                    currentHeight = 0;
                    leftHeight = AllHeight - currentHeight;

                    if (PrasieUser != null)
                    {
                        PrasieUser(num);
                        return;
                    }
                }

                // With no users, the header-only block still needs 50 px. If less remains, the
                // same move-to-new-column-and-retry happens; otherwise the block is added to the
                // current column.
                if (ListForTopUsers.Count == 0 && leftHeight < 50)
                {
                    var _stackPanel = new StackPanel();
                    _stackPanelForZan.Margin = new Thickness(15);
                    _stackPanelForZan.HorizontalAlignment = HorizontalAlignment.Left;
                    _stackPanelForZan.VerticalAlignment = VerticalAlignment.Top;

                    Content.Children.Add(_stackPanel);
                    coloumisFull = false;
                    Coloum++;
                    currentColum++;
                    currentHeight = 0;
                    leftHeight = AllHeight - currentHeight;
                    if (PrasieUser != null)
                    {
                        PrasieUser(num);
                        return;
                    }
                }
                else
                {
                    (Content.Children[currentColum] as StackPanel).Children.Add(_stackPanelForZan);
                }
            };

            // Opens a ScrollViewer column after the last column only while SVColoumisFull is set,
            // then clears the flag. currentColum is set to the new column count rather than
            // incremented.
            Comments = comNum =>
            {
                if (SVColoumisFull)
                {
                    var _svForComment = new ScrollViewer();
                    _svForComment.Margin = new Thickness(15);
                    _svForComment.HorizontalAlignment = HorizontalAlignment.Left;
                    _svForComment.VerticalAlignment = VerticalAlignment.Top;
                    Content.Children.Add(_svForComment);
                    SVColoumisFull = false;
                    Coloum++;
                    currentColum = Coloum;
                }
            };

        }

        /// <summary>
        /// Builds text blocks, emoticon containers and scaled images for each content item in one
        /// pass, with no column splitting. The Obsolete attribute makes any call produce a compiler
        /// warning.
        /// </summary>
        [Obsolete]
        private void InitArticleContent(ArticleDetailModel article)
        {
            article.username.IsNotNullOrEmpty();
            ImgAppLogo.Source = article.logo.ToUri().ToBitmapImage();
            TxtAppName.Text = article.appinfo.title;
            TxtAppDesc.Text = article.note;

            var _stackPanelForTitle = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Margin = new Thickness(0, 0, 0, 20)
            };

            var _borderForCube = new Border
            {
                BorderBrush = new SolidColorBrush(Color.FromArgb(255, 81, 210, 182)),
                BorderThickness = new Thickness(5, 0, 0, 0)
            };

            var _txtForTitle = new TextBlock
            {
                FontSize = 20,
                Foreground = new SolidColorBrush(Colors.Black),
                Text = article.title,
                Margin = new Thickness(10, 0, 0, 0)
            };

            _stackPanelForTitle.Children.Add(_borderForCube);
            _stackPanelForTitle.Children.Add(_txtForTitle);

            var _titleUC = new InlineUIContainer();
            _titleUC.Child = _stackPanelForTitle;

            foreach (var articleContentModel in article.content)
            {
                if (articleContentModel.type == "string")
                {
                    // Items that are only a line break are skipped. Other text has line breaks,
                    // asterisks and &nbsp; entities replaced with spaces and is then wrapped in
                    // line breaks.
                    if (!articleContentModel.str.Equals("\r\n"))
                    {
                        articleContentModel.str = articleContentModel.str.Replace("\r\n", " ").Replace("*", " ").Replace("&nbsp;", " ");
                        var _tbforini = new TextBlock
                        {
                            TextWrapping = TextWrapping.WrapWithOverflow,
                            LineHeight = 24,
                            FontFamily = new FontFamily("微软雅黑"),
                            FontSize = 16,
                            Foreground = new SolidColorBrush(Color.FromArgb(255, 125, 125, 125)),
                            Text = "\r\n" + articleContentModel.str + "\r\n"
                        };
                    }
                }
                else if (articleContentModel.type == "em")
                {
                    var _parent = new InlineUIContainer();
                    var _img = new Image();
                    _img.Height = 25;
                    _img.Width = 25;
                    _img.Stretch = Stretch.Uniform;
                    _img.Source = new BitmapImage(new Uri("/Assets/Em/" + articleContentModel.str + ".png",
                        UriKind.RelativeOrAbsolute));
                    _parent.Child = _img;
                }
                else if (articleContentModel.type == "image")
                {
                    var _parent = new InlineUIContainer();
                    var _imgContent = new Image { Margin = new Thickness(0, 10, 0, 10) };

                    if (articleContentModel.width != null && articleContentModel.height != null)
                    {
                        // Same scaling as the column layout: widths over 500 are reduced to 500
                        // with proportional height, and missing sizes default to 500x375.
                        if (articleContentModel.width > 500)
                        {
                            _imgContent.Width = 500;
                            _imgContent.Height = (double)articleContentModel.height / ((double)articleContentModel.width / 500);
                        }
                        else
                        {
                            _imgContent.Width = (double)articleContentModel.width;
                            _imgContent.Height = (double)articleContentModel.height;
                        }
                    }
                    else
                    {
                        _imgContent.Height = 375;
                        _imgContent.Width = 500;
                    }

                    _imgContent.Stretch = Stretch.Uniform;
                    _imgContent.Source = articleContentModel.img.ToUri().ToBitmapImage();
                    _parent.Child = _imgContent;
                }
            }
        }
        #endregion

        #region 事件加入官方商店

        /// <summary>
        /// 扒点击
        /// </summary>
        private async void btnLoad_Click(object sender, RoutedEventArgs e)
        {
            // Goes through GetDiscuss's guards, so clicks during a load or after the last page do
            // nothing.
            await GetDiscuss();
        }

        /// <summary>
        /// 举报
        /// </summary>
        private async void RepeatArcicle()
        {
            // Sends a report for the cached article id and shows the server's message in a
            // maximized toast dialog. Any exception, including a missing cached article, shows the
            // network error toast.
            try
            {
                var _jsonContent =
                    await HttpHelp.GetString("http://winapi.example/articlereport/add?id=" + PublicStatic.NowArticleDetails.id);

                if (_jsonContent.IsNotNullOrEmpty())
                {
                    var _reslut = _jsonContent.Deserialize<HttpResult>();


                    if (_reslut != null)
                    {
                        new ToastWindowForDesktop(_reslut.msg, 2) { WindowState = WindowState.Maximized }.ShowDialog();
                    }
                }
            }
            catch
            {
                ToastHelp.ShowPadToast("网络连接出错，请稍后重试", 2);
            }
        }

        /// <summary>
        /// 发布评论
        /// </summary>
        private async void PublishComment_OnBtnForPublishClick(object sender, PublishComment.CommentControlEventArgs e)
        {
            // Only a successful post resets paging: the list is cleared and page 1 reloaded so the
            // new reply appears in order.
            if (e.IsSuccess)
            {
                ToastHelp.ShowPadToast("回复成功！", 2);

                nextPage = 1;
                ListForDiscuss.Clear();
                await GetDiscuss();
            }
        }

        /// <summary>
        ///   点赞按钮
        /// </summary>
        private async void btn_Ding_Click(object sender, RoutedEventArgs e)
        {
            // isLoadForDing drops repeat taps while a praise request is pending, and it is cleared
            // on both success and failure.
            try
            {
                if (isLoadForDing)
                {
                    return;
                }

                isLoadForDing = true;
                var url = "http://winapi.example/articleheat/addheat?id=" + PublicStatic.NowArticleDetails.id;
                var _jsonContent = await HttpHelp.GetString(url);

                if (_jsonContent.IsNotNullOrEmpty())
                {
                    var _reslut = _jsonContent.Deserialize<HttpResult>();
                }

                isLoadForDing = false;
            }
            catch
            {
                isLoadForDing = false;
            }
        }

        /// <summary>
        ///   下载应用
        /// </summary>
        private void Download_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The image tap and the download button both lead to DownloadApp.
            DownloadApp();
        }
        private void btn_Down_Click(object sender, RoutedEventArgs e)
        {
            DownloadApp();
        }

        /// <summary>
        ///   调转商店
        /// </summary>
        private async void DownloadApp()
        {
            // A store id opens the store page by appid; without one, the productid is used. After
            // the launch, the app is added to the history and any failure there is ignored.
            if (!String.IsNullOrEmpty(PublicStatic.NowArticleDetails.appinfo.ms_id))
            {
                await Launcher.LaunchUriAsync(new Uri(string.Format("ms-windows-store:PDP?appid={0}", PublicStatic.NowArticleDetails.appinfo.ms_id)));
            }
            else
            {
                await Launcher.LaunchUriAsync(new Uri(string.Format("ms-windows-store:PDP?productid={0}", PublicStatic.NowArticleDetails.appinfo.productid)));
            }

            //加入应用历史
            try
            {
                await HttpHelp.GetString(string.Format("http://winapi.example/history/add?id={0}", PublicStatic.NowArticleDetails.appinfo.id));
            }
            catch
            {
            }
        }

        #endregion

        private void ListViewForApp_TouchMove(object sender, TouchEventArgs e)
        {
            // Marking touch moves handled stops them from bubbling to ordinary handlers on
            // ancestor elements.
            e.Handled = true;
        }

        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Marking ScrollChanged handled here stops it from reaching ordinary handlers on
            // ancestor elements.
            e.Handled = true;
        }


        private void SViewer_TouchDown(object sender, TouchEventArgs e)
        {
            // The start point is taken relative to SViewer so it can be compared with the point
            // where the touch leaves.
            OldX = e.GetTouchPoint(SViewer).Position.X;
            OldY = e.GetTouchPoint(SViewer).Position.Y;
        }

        private void SViewer_TouchLeave(object sender, TouchEventArgs e)
        {
            // A horizontal move of at least 150 px with at most 150 px vertical disables hit
            // testing on ListViewForApp so only SViewer pans; the reverse enables it again. From
            // (100,300) to (400,320) the move is 300 by 20, so the list is disabled. Moves large
            // or small in both directions change nothing, except exactly 150 by 150, which matches
            // the first test.
            NewX = e.GetTouchPoint(SViewer).Position.X;
            NewY = e.GetTouchPoint(SViewer).Position.Y;

            //只能有一个模块滚动，水平或垂直
            if (Math.Abs(OldX - NewX) >=150 && Math.Abs(OldY - NewY) <= 150)
            {
                ListViewForApp.IsHitTestVisible = false;
                DebugHelper.PrintMsgInConsole("SViewer Hor");
                return;
            }

            if (Math.Abs(OldX - NewX) <= 150 && Math.Abs(OldY - NewY) >= 150)
            {
                ListViewForApp.IsHitTestVisible = true;
                DebugHelper.PrintMsgInConsole("SViewer Ver");
                return;
            }
        }

        private async void BtnForOperation_Click(object sender, RoutedEventArgs e)
        {
            // Dispatches on the sender's Name; a sender that is not an ImageButton, or has any
            // other name, does nothing.
            var sendButton = sender as Controls.ImageButton;
            if (sendButton != null)
            {
                switch (sendButton.Name)
                {
                    case "BtnForDown":
                        DownloadApp();
                        break;
                    case "BtnForCollect":
                        // Favoriting requires login; without it, the login control is shown and no
                        // request is sent.
                        if (PublicStatic.NowCommonInfo.IsLogined)
                        {
                            try
                            {
                                var _stringResult =
                                    await HttpHelp.GetString("http://winapi.example/articlefav/add?id=" + PublicStatic.NowArticleDetails.id);

                                if (_stringResult.IsNotNullOrEmpty())
                                {
                                    var _model = _stringResult.Deserialize<HttpResult>();

                                    // Code 1 shows the collected state, 97 restores the
                                    // uncollected look, 98 opens login, and any other code shows
                                    // the server message as a desktop toast.
                                    if (_model.code== "1")
                                    {
                                        BtnForCollect.ToolTip = "已收藏";

                                        BtnForCollect.ImgPath = "pack://Application:,,,/Assets/ArticleDetail/1_2.png";
                                        BtnForCollect.MouseOverImgPath = "pack://Application:,,,/Assets/ArticleDetail/1_22.png";
                                        BtnForCollect.PressedImgPath = "pack://Application:,,,/Assets/ArticleDetail/1_222.png";
                                    }
                                    else if (_model.code == "97")
                                    {
                                        BtnForCollect.ToolTip = "收藏";

                                        BtnForCollect.ImgPath = "pack://Application:,,,/Assets/ArticleDetail/1.png";
                                        BtnForCollect.MouseOverImgPath = "pack://Application:,,,/Assets/ArticleDetail/1_1.png";
                                        BtnForCollect.PressedImgPath = "pack://Application:,,,/Assets/ArticleDetail/1_11.png";
                                    }
                                    else if (_model.code == "98")
                                    {
                                        PublicStatic.PadModeMainPage.InitLoginControl();
                                    }
                                    else
                                    {
                                        ToastHelp.ShowDesktopToast(_model.msg, 2);
                                    }
                                }
                            }
                            catch
                            {
                                ToastHelp.ShowPadToast("网络连接出错，请稍后重试", 2);
                            }
                        }
                        else
                        {
                            PublicStatic.PadModeMainPage.InitLoginControl();
                        }
                        break;
                    case "BtnForReport":
                        // Reporting asks for confirmation first; a false dialog result returns
                        // without sending anything.
                        var _window = new DialogWithResultWindow("举报", "确定举报吗？") { WindowState = WindowState.Maximized };
                        var nullableBool = _window.ShowDialog();
                        if (!(bool)nullableBool)
                        {
                            //取消举报
                            return;
                        }

                        RepeatArcicle();
                        break;
                    case "BtnForDiscuss":
                        // Replying shows the PublishComment panel only to a signed-in user; its
                        // success callback above reloads the comments.
                        if (PublicStatic.NowCommonInfo.IsLogined)
                        {
                            PublishComment.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            PublicStatic.PadModeMainPage.InitLoginControl();
                        }
                        break;
                }
            }
        }
    }
}
