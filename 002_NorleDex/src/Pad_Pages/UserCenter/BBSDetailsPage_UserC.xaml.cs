/*
 * Builds a horizontally scrolling detail view for one forum post, with its comments and praises,
 * fetched from a forum web API by post id. On first load the page fetches the post and lays its
 * text, emoticons and images into a header panel and then into fixed-width columns, using
 * estimated heights. That same pass defines the static callbacks that later append the praise
 * section and the comment list where the last column left off. All layout code shares one set of
 * fields (column counters, used and remaining height, leftover text and a resume index), so each
 * placement step depends on where the previous one stopped. Comments are requested ten per page,
 * and further pages load as the viewer nears its right end; toolbar buttons handle favoriting,
 * reporting and opening the comment popup.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using NorleDex.Common;
using NorleDex.Common.Expand;
using NorleDex.Common.Models;
using NorleDex.Common.Models.Bbs;
using NorleDex.Controls;
using NorleDex.Expand;
using NorleDex.Models;
using Image = System.Windows.Controls.Image;

namespace NorleDex.Pad_Pages.UserCenter
{
    /// <summary>
    ///     BBSDetailsPage_UserC.xaml 的交互逻辑
    /// </summary>
    public partial class BBSDetailsPage_UserC : BasePage
    {
        /// <summary>
        /// Static callbacks assigned by InitArticleContentSV each time a page lays out a post, so
        /// callers reach the closures of the page that was laid out last. PrasieUser takes the
        /// praise count text and is invoked from GetPraisePeople. Comments takes the comment count
        /// text. CommentList takes nothing and places comments that did not fit earlier.
        /// </summary>
        public static Action<string> PrasieUser;
        public static Action<string> Comments;
        public static Action CommentList;
        /// <summary>
        /// Every comment fetched so far, in arrival order. GetDiscuss appends each page, and the
        /// comment layout callbacks index into it.
        /// </summary>
        private ObservableCollection<DtaComtResult> _listForDiscuss = new ObservableCollection<DtaComtResult>();

        private int btnColoum;
        private Button btnLoad;

        /// <summary>
        /// Number of columns opened after the header; 0 means content still goes into Header.
        /// </summary>
        private int Coloum;
        /// <summary>
        /// Index into Content.Children of the panel that receives content now. It is set to 1 when
        /// the header overflows and advances with each new column.
        /// </summary>
        private int currentColum;
        /// <summary>
        /// Estimated height already used in the current column. It starts at 250 for the first
        /// column and is reset to 0, or to PraiseBtn, when a new column opens.
        /// </summary>
        private double currentHeight = 250;
        /// <summary>
        /// AllHeight is the usable height of one column, SViewer.Height minus 100. leftHeight is
        /// kept equal to AllHeight minus currentHeight and is recomputed after each change to
        /// currentHeight.
        /// </summary>
        private double AllHeight;
        private double leftHeight;
        /// <summary>
        /// Position in ListForDiscuss where comment placement stopped for lack of room; 0 means
        /// there is nothing to resume.
        /// </summary>
        public int CurrentIndex = 0;
        private bool isLoadForDing;
        /// <summary>
        /// Set while a comment page request is in flight. The scroll handler fires many times
        /// during a scroll, and this flag stops it from starting a second request for the same
        /// page.
        /// </summary>
        private bool isLoad;
        /// <summary>
        /// Makes the fetch in the Loaded handler run once, even if the page is loaded again.
        /// </summary>
        private bool AddBtnUC;
        /// <summary>
        /// nextPage is the next comment page to request, counted from 1; totalPages is the page
        /// count the server last reported. GetDiscuss stops once nextPage passes totalPages.
        /// </summary>
        private int nextPage = 1;
        private string nowArticleId;
        public int id;

        private BBSDetailsPraisePeopleDM _PrasiePeopleList;

        /// <summary>
        /// Application id taken from the post; btn_Down_Click builds the store link from it.
        /// </summary>
        private string MSID = string.Empty;
        /// <summary>
        /// Estimated height of one text line. Layout assumes 20 characters per line at this height,
        /// so 100 characters count as 5 lines, or 100 units.
        /// </summary>
        private double SetLineHeight = 20;
        private string TextStr = string.Empty;
        /// <summary>
        /// TextStrLeft is the part of the current string item not yet placed, carried over while
        /// the item is retried through i--. TextStrCut is the piece placed in the current column.
        /// </summary>
        private string TextStrLeft = string.Empty;
        private string TextStrCut = string.Empty;
        private int totalPages = 1;

        /// <summary>
        /// Touch positions recorded by the touch handlers, in SViewer coordinates.
        /// </summary>
        public double OldX;
        public double OldY;
        public double NewX;
        public double NewY;
        /// <summary>
        /// Heights reserved for the praise button, the praise-user row and each comment; the
        /// constructor replaces these defaults with values derived from Content.Height.
        /// </summary>
        double PraiseBtn = 160;
        double PrasiePeople = 160;
        double CommentHeight = 130;

        public BBSDetailsPage_UserC(int id)
        {
            // PraiseList is non-null from the start, and GetPraisePeople clears and refills this
            // same collection rather than replacing it.
            PraiseList = new ObservableCollection<DetailsUser>();
            InitializeComponent();

            this.id = id;
            // The scroll viewer is sized from the main window. InitArticleContentSV later derives
            // column height from SViewer.Height during Loaded, so this sizing must come first.
            SViewer.Width = PublicStatic.MainWindow.Width - 200;
            SViewer.Height = PublicStatic.MainWindow.Height - 100;

            Content.Height = PublicStatic.MainWindow.Height - 100;


            DebugHelper.PrintMsgInConsole(" Content.Height : " + Content.Height);
            DebugHelper.PrintMsgInConsole(" SViewer.Height : " + SViewer.Height);

            // Example: with Content.Height 700, PraiseBtn and PrasiePeople become round(107.69) =
            // 108, and CommentHeight becomes round(93.33) = 93.
            PraiseBtn = Math.Round(this.Content.Height / 6.5);
            PrasiePeople = Math.Round(this.Content.Height / 6.5);
            CommentHeight = Math.Round(this.Content.Height / 7.5);
            Loaded += BBSDetailsPage_Loaded;
            PublicStatic.ZanTypeForPad = 1;
            // The report and favorite requests read the post id from here, not from the id field.
            PublicStatic.NowArticleDetails.id = id.ToString();
            // Registered on CommentPopup's static hook so the popup can make this page reload
            // comments from the first page. The handler scrolls back to the start, clears isLoad,
            // resets nextPage to 1 and empties the list before fetching.
            CommentPopup.GetCommentinfo = async () =>
            {
                this.SViewer.ScrollToLeftEnd();
                this.isLoad = false;
                nextPage = 1;

                if (this.ListForDiscuss != null)
                    this.ListForDiscuss.Clear();

                await GetDiscuss();
            };

            // If the shared search/settings control exists, its search button is swapped for a
            // post button for this page.
            if (SearchOrSettingControlForPage._SearchOrSettingControlForPage != null)
            {
                SearchOrSettingControlForPage._SearchOrSettingControlForPage.BtnForSearch.Visibility = Visibility.Collapsed;

                SearchOrSettingControlForPage._SearchOrSettingControlForPage.BtnForPost.Visibility = Visibility.Visible;
            }

            // Post categories load in the background; GetCategory is async void, so the
            // constructor does not wait for it.
            GetCategory();
        }


        /// <summary>
        /// Holds the last praise response; the setter raises change notification only when a
        /// different object is assigned.
        /// </summary>
        public BBSDetailsPraisePeopleDM PrasiePeopleList
        {
            get { return _PrasiePeopleList; }
            set
            {
                if (_PrasiePeopleList != value)
                {
                    _PrasiePeopleList = value;
                    OnNotifyPropertyChanged("PrasiePeopleList");
                }
            }
        }

        /// <summary>
        ///     评论
        /// </summary>
        public BBSDetailsCommentDM _BBSDetailsCommentDM;
        private ObservableCollection<DetailsUser> _PraiseList;
        public BBSDetailsCommentDM BBSDetailsCommentDM
        {
            get { return _BBSDetailsCommentDM; }
            set
            {
                if (_BBSDetailsCommentDM != value)
                {
                    _BBSDetailsCommentDM = value;
                    OnNotifyPropertyChanged("BBSDetailsCommentDM");
                }
            }
        }

        /// <summary>
        /// Raises change notification only when a different collection is assigned.
        /// </summary>
        public ObservableCollection<DetailsUser> PraiseList
        {
            get { return _PraiseList; }
            set
            {
                if (_PraiseList != value)
                {
                    _PraiseList = value;
                    OnNotifyPropertyChanged("PraiseLis");
                }
            }
        }
        /// <summary>
        /// Unlike the other properties, this setter raises the notification on every assignment.
        /// </summary>
        public ObservableCollection<DtaComtResult> ListForDiscuss
        {
            get { return _listForDiscuss; }
            set { _listForDiscuss = value; OnNotifyPropertyChanged("ListForDiscuss"); }
        }
        /// <summary>
        /// Fetches the categories for new posts and stores them on PublicStatic.PostCategory. An
        /// empty response leaves the previous value in place.
        /// </summary>
        private async void GetCategory()
        {
            string html = await HttpHelp.GetString("http://api.forum.example/V2discuss/pulishCategory");
            if (html.IsNotNullOrEmpty())
            {
                PublicStatic.PostCategory = html.Deserialize<ObservableCollection<ItemForBbsType>>();
            }
        }

        /// <summary>
        ///     加载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void BBSDetailsPage_Loaded(object sender, RoutedEventArgs e)
        {
            // The scroll handler is attached on every Loaded event, while the fetches below run
            // only once.
            SViewer.ScrollChanged += scrollBar_ValueChanged;
            if (!AddBtnUC)
            {
                AddBtnUC = true;
                // The order matters. GetData lays out the post, and through InitArticleContentSV
                // it defines PrasieUser and the comment callbacks. The comment page and the praise
                // users are fetched after that, so GetPraisePeople finds PrasieUser set when it
                // reports the count.
                await GetData();
                await GetDiscuss();
                await GetPraisePeople();
            }
        }
        /// <summary>
        /// 获取文章评论
        /// </summary>
        /// <returns></returns>
        private async Task GetDiscuss()
        {
            try
            {
                // Returns at once while a request is pending, or when every page the server
                // reported has been loaded.
                if (isLoad)
                {
                    return;
                }
                if (nextPage > totalPages)
                {
                    return;
                }
                isLoad = true;
                string html = await HttpHelp.GetString(
                    string.Format(
                        "http://api.forum.example/V2discuss/getReplyList?discuss_id={0}&page={1}&page_size=10",
                        id.ToString(), nextPage));
                if (html.IsNotNullOrEmpty())
                {
                    var discuss = html.Deserialize<BBSDetailsCommentDM>();
                    // The list grows and the paging moves on only when the reply holds both a
                    // result list and page data.
                    if (discuss != null && discuss.data.result != null && discuss.data.page != null)
                    {
                        foreach (var item in discuss.data.result)
                        {
                            ListForDiscuss.Add(item);

                        }
                        // The next page comes from the server's current page, not from a local
                        // counter. A reply with current 2 and totalPages 3 sets nextPage to 3;
                        // after page 3, nextPage is 4, which ends loading. A reply without result
                        // or page data leaves nextPage unchanged, so the same page is requested
                        // again on the next call.
                        nextPage = discuss.data.page.current + 1;
                        totalPages = discuss.data.page.totalPages;
                    }
                    // isLoad is cleared on every path, including failures, so a failed request
                    // does not block later ones.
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
        /// <summary>
        ///     文章赞的用户
        /// </summary>
        /// <returns></returns>
        private async Task GetPraisePeople()
        {
            try
            {
                string html =
                    await
                        HttpHelp.GetString("http://api.forum.example/V2discuss/getPraise?discuss_id=" +
                                           id.ToString());
                if (html.IsNotNullOrEmpty())
                {
                    PrasiePeopleList = html.Deserialize<BBSDetailsPraisePeopleDM>();
                    if (PrasiePeopleList.data != null && PrasiePeopleList.data.user != null)
                    {
                        // The collection is cleared and refilled in place.
                        PraiseList.Clear();
                        // At most seven faces are shown. When there are more, an eighth entry
                        // follows whose only data is the add icon as its face. For 12 users the
                        // list holds the first 7 users plus that entry; for 5 users it holds all
                        // 5.
                        if (PrasiePeopleList.data.user.Count > 7)
                        {
                            for (int i = 0; i < 7; i++)
                            {
                                PraiseList.Add(PrasiePeopleList.data.user[i]);
                            }
                            var u = new DetailsUser()
                            {
                                face = "pack://Application:,,,/Assets/ArticleDetail/add.png",
                            };
                            PraiseList.Add(u);
                        }
                        else
                        {
                            for (int i = 0; i < PrasiePeopleList.data.user.Count; i++)
                            {
                                PraiseList.Add(PrasiePeopleList.data.user[i]);
                            }
                        }
                    }
                    if (PraiseList != null && PraiseList.Count >= 0)
                    {
                        if (PrasieUser != null)
                        {
                            // PrasieUser rebuilds the praise section in the layout with this
                            // count. "0" is passed when the response has no user list.
                            PrasieUser(PrasiePeopleList.data.user == null ? "0" : PrasiePeopleList.data.user_praise_count.ToString());
                        }
                    }
                    // The total praise count is written straight onto the count text of the shared
                    // praise button control.
                    BtnPraiseUC._BtnPraiseUC.BtnForDingCount.Text = PrasiePeopleList.data.all_praise_count.ToString();
                }
            }
            catch
            {
                //赞的用户读取失败时保留原有显示
            }
        }

        /// <summary>
        ///     文章内容
        /// </summary>
        /// <returns></returns>
        private async Task GetData()
        {
            try
            {
                // The pad main page's busy indicator stays visible during the request and is
                // hidden again on both success and failure.
                PublicStatic.PadModeMainPage.BusyForGet.Visibility = Visibility.Visible;
                string html =
                    await
                        HttpHelp.GetString("http://api.forum.example/V2discuss/detail?discuss_id=" +
                                           id.ToString());
                if (html.IsNotNullOrEmpty())
                {
                    var article = html.Deserialize<BBSDetailsContentDM>();
                    if (article != null)
                    {
                        // The post's application id is shared through PublicStatic and kept in
                        // MSID for the store link.
                        MSID = article.app_id;
                        PublicStatic.AppID = MSID;

                        PublicStatic.NowSelectedShareApp.id = MSID;
                        // An is_favorite value of 1 starts the favorite button with its favorited
                        // background.
                        if (article.is_favorite == 1)
                        {
                            BtnForCollect.ToolTip = "已收藏";
                            BtnForCollect.Background = new ImageBrush
                            {
                                ImageSource =
                                    new BitmapImage(new Uri("pack://Application:,,,/Assets/ArticleDetail/1_11.png"))
                            };
                        }
                        // Layout runs only when the post has content items. With none, this page
                        // does not set the praise and comment callbacks.
                        if (article.content.Count > 0)
                        {

                            InitArticleContentSV(article);

                        }
                    }

                }
                PublicStatic.PadModeMainPage.BusyForGet.Visibility = Visibility.Collapsed;
            }
            catch
            {
                PublicStatic.PadModeMainPage.BusyForGet.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        ///     来自...
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        string switchTxt(int i)
        {
            // Maps the post's resource code to an origin label. 1 and 2 have their own labels; 0
            // and any other value get the same label.
            switch (i)
            {
                case 0:
                    {
                        return "来自网页";
                    }
                case 1:
                    {
                        return "来自手机";
                    }
                case 2:
                    {
                        return "来自平板";
                    }
                default:
                    {
                        return "来自网页";
                    }
            }
        }
        /// <summary>
        ///     生成页面
        /// </summary>
        /// <param name="article"></param>
        private void InitArticleContentSV(BBSDetailsContentDM article)
        {
            // Column height example: with SViewer.Height 700, AllHeight is 600. Since
            // currentHeight starts at 250, the first column begins with 350 left.
            AllHeight = SViewer.Height - 100;
            leftHeight = AllHeight - currentHeight;

            // coloumisFull is local to this layout pass, but the callbacks defined at the end
            // capture it. Praise and comment placement therefore continue from the state the post
            // left.
            bool coloumisFull = false;


            // Author details are filled only when the post has a username. The resource code picks
            // both the origin label and the icon file name.
            if (article.username.IsNotNullOrEmpty())
            {
                ImgUserFace.UserImage = article.face;
                TxtUserName.Text = article.username;
                TxtUserAddTime.Text = article.addtime;
                FromText.Text = switchTxt(article.resource);
                FromImg.Source =
                    ExpandForImageUri.ToBitmapImage(
                        new Uri(string.Format("pack://Application:,,,/Assets/Icons/{0}.png", article.resource)));
            }

            // Items are walked in order, but an index is retried with i-- whenever the item must
            // move to a new column, so one item can take several passes. TextStrLeft carries the
            // unplaced text from one pass to the next.
            for (var i = 0; i < article.content.Count; i++)
            {
                if (article.content[i].type == "string")
                {
                    // Line breaks, asterisks and non-breaking space entities become spaces before
                    // the length is measured, so the estimates below count them as characters.
                    article.content[i].str = article.content[i].str.Replace("\r\n", " ").Replace("*", " ").Replace("&nbsp;", " ").Replace("\r\r", "\r");
                    var text = new TextBlock
                    {
                        LineHeight = 20,
                        FontSize = 18,
                        Foreground = new SolidColorBrush(Color.FromArgb(255, 93, 93, 93)),
                        FontFamily = new FontFamily("微软雅黑"),
                        Width = 500,
                        TextWrapping = TextWrapping.WrapWithOverflow

                    };
                    text.Text = article.content[i].str;
                    double countLine1 = 0; //行数
                    double HeightBlock = countLine1 * SetLineHeight; //行数的高度
                    // A fresh item starts its remainder as the whole text; on a retry, the
                    // remainder left by the earlier pass is measured instead. Example: 50
                    // characters count as 50 / 20 + 1 = 3.5 lines, so HeightBlock is 70.
                    if (TextStrLeft.Length == 0)
                    {
                        //一开始的TextBlock行数
                        countLine1 = text.Text.Length / 20d + 1; //行数
                        HeightBlock = countLine1 * SetLineHeight; //行数的高度
                        TextStrLeft = text.Text;
                    }
                    else
                    {
                        //循环中的TextBlock行数
                        countLine1 = TextStrLeft.Length / 20d + 1; //行数
                        HeightBlock = countLine1 * SetLineHeight;//行数的高度
                    }

                    // While the current column has room, the item is either placed whole or cut at
                    // the number of lines that fit.
                    if (!coloumisFull)
                    {
                        // Lines that fit, minus 4 when more than 4 remain. With leftHeight 150
                        // this gives 7.5 - 4 = 3.5 lines, so the cut is 3 lines, or 60 characters.
                        double blockMaxLine = leftHeight / SetLineHeight;
                        if (blockMaxLine > 4)
                        {
                            blockMaxLine = blockMaxLine - 4;
                        }
                        // The cut uses whole lines at 20 characters each, and 0 when not one
                        // whole line is left. It is made only when it is shorter than the text;
                        // otherwise the tail is placed whole below.
                        var catLineCount = Math.Round(Math.Max(0, Math.Floor(blockMaxLine)) * 20, 0);
                        // Example: a 500-character item with leftHeight 150 has countLine1 26,
                        // which exceeds 3.5, and its 60-character cut is below 500. It is split
                        // into 60 placed characters and 440 carried over. A 200-character item
                        // with leftHeight 350 allows 13.5 lines and a 260-character cut; its 11
                        // lines do not exceed that, so it is placed whole.
                        if (countLine1 > blockMaxLine && catLineCount < TextStrLeft.Length)
                        {
                            //分离字符串，剩余高度                                                  
                            if (TextStrLeft.Length == 0)
                            {
                                //没多余的（截取）
                                TextStrCut = text.Text.Substring(0, (int)catLineCount);
                                //剩余的（截取）                            
                                TextStrLeft = text.Text.Substring((int)catLineCount);
                            }
                            else
                            {
                                //没多余的（截取）
                                TextStrCut = TextStrLeft.Substring(0, (int)catLineCount);
                                //剩余的（截取）
                                TextStrLeft = TextStrLeft.Substring((int)catLineCount);
                            }

                        }
                        else
                        {
                            // A whole piece adds length / 20 lines, without the extra line used in
                            // the estimate, so 200 characters add 200 to currentHeight.
                            currentHeight = currentHeight + (TextStrLeft.Length / 20d * SetLineHeight);
                            leftHeight = AllHeight - currentHeight;

                            var uic = Content.Children[currentColum] as StackPanel;
                            uic.Children.Add(new TextBlock
                            {
                                Text = TextStrLeft,
                                FontSize = 18,
                                Foreground = new SolidColorBrush(Color.FromArgb(255, 93, 93, 93)),
                                FontFamily = new FontFamily("微软雅黑"),
                                Width = 500,
                                TextWrapping = TextWrapping.WrapWithOverflow
                            });
                            TextStrLeft = "";
                            continue;
                        }
                        // After a cut in the first column, the placed piece goes into Header and
                        // the header counts as full. i-- retries the item so the remainder opens
                        // the next column.
                        if (TextStrLeft.Length > 0)
                        {
                            if (Coloum == 0)
                            {
                                Header.Children.Add(new TextBlock
                                {
                                    Text = TextStrCut,
                                    FontSize = 18,
                                    Foreground = new SolidColorBrush(Color.FromArgb(255, 93, 93, 93)),
                                    FontFamily = new FontFamily("微软雅黑"),
                                    Width = 500,
                                    TextWrapping = TextWrapping.WrapWithOverflow
                                });
                                Coloum++;
                                currentColum = 1;
                                coloumisFull = true;
                                i--;
                                continue;
                            }

                            // In later columns the cut piece goes into the current column panel
                            // and the column counters advance. The code below then opens the new
                            // panel and retries the remainder.
                            var uic = Content.Children[currentColum] as StackPanel;
                            uic.Children.Add(new TextBlock
                            {
                                Text = TextStrCut,
                                FontSize = 18,
                                Foreground = new SolidColorBrush(Color.FromArgb(255, 93, 93, 93)),
                                FontFamily = new FontFamily("微软雅黑"),
                                Width = 500,
                                TextWrapping = TextWrapping.WrapWithOverflow
                            });
                            if (countLine1 > blockMaxLine)
                            {
                                coloumisFull = true;
                            }
                            Coloum++;
                            currentColum++;
                        }

                    }
                    // Reached after a cut or when the column was already full. The full text goes
                    // into Header only when no column has been opened and its estimate fits.
                    if (leftHeight > HeightBlock && Coloum == 0)
                    {

                        Header.Children.Add(text);
                        currentHeight = currentHeight + HeightBlock;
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
                        // Opening a column appends a new 500-wide panel to Content and resets the
                        // used height to 0. With text still pending, the item is retried so the
                        // remainder is measured against the empty column.
                        if (Coloum > 0 & coloumisFull)
                        {
                            var s = new StackPanel();
                            s.Width = 500;
                            s.Margin = new Thickness(5);
                            s.HorizontalAlignment = HorizontalAlignment.Left;
                            s.VerticalAlignment = VerticalAlignment.Top;
                            Content.Children.Add(s);
                            coloumisFull = false;
                            currentHeight = 0;
                            leftHeight = AllHeight - currentHeight;
                            if (TextStrLeft.Length != 0)
                            {
                                i--;
                            }
                        }

                        // Placing text into an opened column needs room and no pending remainder.
                        // Otherwise, when nothing is pending, the column is marked full and the
                        // item is retried in a fresh column.
                        if ((Coloum > 0) & (HeightBlock < leftHeight) & (TextStrLeft.Length == 0))
                        {
                            currentHeight = currentHeight + HeightBlock;
                            leftHeight = AllHeight - currentHeight;

                            var sp = Content.Children[currentColum] as StackPanel;
                            sp.Children.Add(text);

                        }
                        else
                        {
                            if (TextStrLeft.Length == 0)
                            {
                                Coloum++;
                                currentColum++;
                                coloumisFull = true;
                                i--;
                            }
                        }
                    }
                    // Text items end here so the emoticon and image checks below do not see them.
                    continue;
                }
                if (article.content[i].type == "em")
                {
                    var Emo = new Image();
                    Emo.Height = 25;
                    Emo.Width = 25;
                    Emo.Stretch = Stretch.Uniform;
                    // The emoticon's str is used as an image file name under the emoticon assets,
                    // and each emoticon counts as 25 units of height.
                    Emo.Source = new BitmapImage(new Uri("pack://application:,,,/Assets/Em/" + article.content[i].str + ".png", UriKind.RelativeOrAbsolute));

                    // The emoticon goes into the panel that the current column's text goes into.
                    if (Coloum == 0)
                    {
                        Header.Children.Add(Emo);
                    }
                    else
                    {
                        (Content.Children[currentColum] as StackPanel).Children.Add(Emo);
                    }
                    // Emoticons are added without a room check, so leftHeight can drop below zero;
                    // the next item then finds no room in this column.
                    currentHeight = currentHeight + Emo.Height;
                    leftHeight = AllHeight - currentHeight;
                }
                if (article.content[i].type == "image")
                {

                    var img = new Image
                    {
                        Margin = new Thickness(5)
                    };
                    if (article.content[i].width != null && article.content[i].height != null)
                    {
                        // Images wider than 500 are scaled to width 500, with the height divided
                        // by width / 500, so 1000 by 600 becomes 500 by 300. An image missing
                        // either size is given 500 by 375.
                        if (article.content[i].width > 500)
                        {
                            img.Width = 500;
                            img.Height = article.content[i].height.Value / (article.content[i].width.Value / 500);
                        }
                        else
                        {
                            img.Width = article.content[i].width.Value;
                            img.Height = article.content[i].height.Value;

                        }
                    }
                    else
                    {
                        img.Height = 375;
                        img.Width = 500;
                    }
                    img.Stretch = Stretch.Uniform;
                    img.Source = ExpandForImageUri.ToBitmapImage(ExpandForConvert.ToUri(article.content[i].img));
                    // Images are never split. One that does not fit moves to a new column, and the
                    // same index is retried through i--. One taller than a whole column goes into
                    // the empty one.
                    if (Coloum == 0 && img.Height < leftHeight)
                    {
                        Header.Children.Add(img);
                        currentHeight = currentHeight + img.Height;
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
                        if ((Coloum > 0) && coloumisFull)
                        {
                            var s = new StackPanel();
                            s.Margin = new Thickness(15);
                            s.HorizontalAlignment = HorizontalAlignment.Left;
                            s.VerticalAlignment = VerticalAlignment.Top;
                            Content.Children.Add(s);
                            coloumisFull = false;
                            currentHeight = 0;
                            leftHeight = AllHeight - currentHeight;
                        }

                        if (Coloum > 0 && (img.Height < leftHeight || currentHeight == 0))
                        {
                            currentHeight = currentHeight + img.Height;
                            leftHeight = AllHeight - currentHeight;

                            var sp = Content.Children[currentColum] as StackPanel;
                            sp.Children.Add(img);

                        }
                        else
                        {
                            Coloum++;
                            currentColum++;
                            coloumisFull = true;
                            i--;
                        }
                    }

                    continue;
                }


            }
            // After the content, the praise button takes PraiseBtn of height in the current column
            // if it fits. Otherwise a new column is opened for it, and that column starts with
            // PraiseBtn already used.
            if (!coloumisFull && leftHeight > PraiseBtn)
            {
                currentHeight = currentHeight + PraiseBtn;
                leftHeight = AllHeight - currentHeight;

                var dingUC = new BtnPraiseUC();

                // A successful praise re-fetches the praise users, which rebuilds the praise
                // section through PrasieUser.
                dingUC.PraiseSuccessAction = async () =>
                {
                    await GetPraisePeople();

                };
                var sp = Content.Children[currentColum] as StackPanel;
                sp.Children.Add(dingUC);
            }
            else
            {
                Coloum++;
                currentColum++;
                coloumisFull = true;
            }
            if ((Coloum > 0) && coloumisFull)
            {
                var s = new StackPanel();
                s.Margin = new Thickness(15);
                s.HorizontalAlignment = HorizontalAlignment.Left;
                s.VerticalAlignment = VerticalAlignment.Top;
                Content.Children.Add(s);
                var dingUC = new BtnPraiseUC();
                dingUC.PraiseSuccessAction = async () =>
                {
                    await GetPraisePeople();

                };
                s.Children.Add(dingUC);

                coloumisFull = false;
                currentHeight = PraiseBtn;
                leftHeight = AllHeight - currentHeight;
            }
            // PrasieUser rebuilds the praise section. It first removes an existing panel named
            // StackPanelZan, searching the direct children of each column and stopping at the
            // first match, so repeated calls replace the section instead of adding another.
            PrasieUser = num =>
            {
                var istrue = false;
                for (var i = 0; i < Content.Children.Count; i++)
                {
                    var _sP = Content.Children[i] as StackPanel;
                    for (var i1 = 0; i1 < _sP.Children.Count; i1++)
                    {
                        var sP = _sP.Children[i1] as StackPanel;
                        if (sP != null)
                        {
                            if (sP.Name == "StackPanelZan")
                            {
                                istrue = true;
                                _sP.Children.Remove(sP);
                                break;
                            }
                        }
                    }
                    if (istrue)
                    {
                        break;
                    }

                }
                // The section is a count header plus a divider; the row of faces is added only
                // when PraiseList has entries.
                var a = new StackPanel();
                a.Name = "StackPanelZan";
                TextBlock text = new TextBlock();
                text.Foreground = (Application.Current.Resources["AppTextForeground"] as SolidColorBrush);
                text.FontSize = 18;
                text.Inlines.Add(new Run() { Text = "赞过的用户(" });
                text.Inlines.Add(new Run() { Name = "DingCount", Text = num });
                text.Inlines.Add(new Run() { Text = ")" });
                //赞过……用户
                var zanBorder = new Border
                {
                    Width = 500,
                    Height = 1,
                    Margin = new Thickness(0, 20, 0, 20),
                    BorderBrush = new SolidColorBrush(Colors.LightGray),
                    BorderThickness = new Thickness(1, 1, 1, 1)
                };
                a.Children.Add(text);
                a.Children.Add(zanBorder);

                // Faces are added only when the column is not full and PrasiePeople of height
                // remains. Each face is a 50 by 50 circle image in one horizontal row.
                if (!coloumisFull && leftHeight > PrasiePeople && PraiseList.Count > 0)
                {
                    var panel = new StackPanel();
                    panel.Orientation = Orientation.Horizontal;
                    foreach (var u in PraiseList)
                    {

                        var s = new StackPanel();
                        var img = new CircleImage
                        {
                            UserImage = u.face,
                            Width = 50,
                            Height = 50,
                            Margin = new Thickness(5, 5, 5, 5)
                        };
                        s.Children.Add(img);
                        panel.Children.Add(s);

                    }
                    a.Children.Add(panel);
                    currentHeight = currentHeight + PrasiePeople;
                    leftHeight = AllHeight - currentHeight;
                }
                else if (PraiseList.Count > 0)
                {
                    var s = new StackPanel();
                    a.Margin = new Thickness(15);
                    a.HorizontalAlignment = HorizontalAlignment.Left;
                    a.VerticalAlignment = VerticalAlignment.Top;
                    Content.Children.Add(s);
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
                // Without faces the section needs only 50 of height; with less room it also moves
                // to a new column. Otherwise, including after the face row was built, the section
                // is added to the current column.
                if (PraiseList.Count == 0 && leftHeight < 50)
                {
                    var s = new StackPanel();
                    a.Margin = new Thickness(15);
                    a.HorizontalAlignment = HorizontalAlignment.Left;
                    a.VerticalAlignment = VerticalAlignment.Top;
                    Content.Children.Add(s);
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
                    var sp = Content.Children[currentColum] as StackPanel;
                    sp.Children.Add(a);
                }
            };
            // Remembers the column where the post's layout ended, so Comments attaches its header
            // there the first time comments overflow.
            var currentCommentPage = currentColum;
            // Comments places the comment header and as many comments as fit. When a comment does
            // not fit, its index goes into CurrentIndex, and the header with the comments so far
            // is attached if placement is still in the starting column. The column is then marked
            // full and CommentList continues from there.
            Comments = comNum =>
            {
                var StackPanelPraise = new StackPanel();
                StackPanelPraise.Margin = new Thickness(0, 30, 0, 0);
                TextBlock text = new TextBlock();
                text.FontSize = 18;
                text.Inlines.Add(new Run() { Text = "评论(" });
                text.Inlines.Add(new Run() { Name = "DingCount", Text = comNum });
                text.Inlines.Add(new Run() { Text = ")" });
                var zanBorder = new Border
                {
                    Width = 500,
                    Height = 1,
                    Margin = new Thickness(0, 20, 0, 20),
                    BorderBrush = new SolidColorBrush(Colors.LightGray),
                    BorderThickness = new Thickness(1, 1, 1, 1)
                };
                StackPanelPraise.Children.Add(text);
                StackPanelPraise.Children.Add(zanBorder);
                if (!coloumisFull && leftHeight > CommentHeight)
                {
                    var itemForTwoInSmall = new StackPanel();
                    // A pending CurrentIndex resumes directly into the current column panel and is
                    // cleared afterwards.
                    if (CurrentIndex > 0)
                    {
                        for (int i = CurrentIndex; i < ListForDiscuss.Count; i++)
                        {
                            currentHeight = currentHeight + CommentHeight;
                            leftHeight = AllHeight - currentHeight;
                            StackPanel StackPanelComment = Content.Children[currentColum] as StackPanel;
                            StackPanelComment.Children.Add(AddDiscuss(ListForDiscuss[i]));
                        }
                        CurrentIndex = 0;
                    }
                    else
                    {
                        // Each comment counts as CommentHeight. With leftHeight 400 and
                        // CommentHeight 93, four comments fit (leaving 28), and the fifth triggers
                        // the hand-off.
                        foreach (var item in ListForDiscuss)
                        {
                            if (!coloumisFull && leftHeight >= CommentHeight)
                            {
                                currentHeight = currentHeight + CommentHeight;

                                leftHeight = AllHeight - currentHeight;
                                itemForTwoInSmall.Children.Add(AddDiscuss(item));
                            }
                            else
                            {
                                if (CurrentIndex == 0)
                                {
                                    CurrentIndex = ListForDiscuss.IndexOf(item);
                                    if (currentCommentPage == currentColum)
                                    {
                                        StackPanelPraise.Children.Add(itemForTwoInSmall);
                                        var StackPanelComment = Content.Children[currentColum] as StackPanel;
                                        StackPanelComment.Children.Add(StackPanelPraise);
                                        currentCommentPage = 0;
                                    }
                                    coloumisFull = true;
                                    if (CommentList != null)
                                    {
                                        CommentList();
                                        return;
                                    }
                                }
                                break;
                            }
                        }
                    }

                }
                else
                {
                    // With no room but comments to show, a new column panel is appended and
                    // Comments runs again with the same count against the empty column. With no
                    // comments, only the header is attached to the current column.
                    if (ListForDiscuss.Count > 0)
                    {
                        var s = new StackPanel();
                        s.Margin = new Thickness(15);
                        s.HorizontalAlignment = HorizontalAlignment.Left;
                        s.VerticalAlignment = VerticalAlignment.Top;
                        Content.Children.Add(s);
                        coloumisFull = false;
                        currentHeight = 0;
                        leftHeight = AllHeight - currentHeight;
                        Coloum++;
                        currentColum = Coloum;
                        currentCommentPage++;
                        if (Comments != null)
                        {
                            Comments(comNum);
                        }
                    }
                    else
                    {
                        StackPanel StackPanelComment = Content.Children[currentColum] as StackPanel;
                        StackPanelComment.Children.Add(StackPanelPraise);
                    }
                }
            };
            // CommentList continues placing comments in the current column, opening new columns
            // and calling itself as each one fills.
            CommentList = () =>
            {
                if (!coloumisFull && leftHeight > CommentHeight && ListForDiscuss.Count > 0)
                {

                    // When resuming from CurrentIndex, each comment's height is counted before the
                    // room check. A comment that does not fit has its index stored and the column
                    // marked full; the recursive call then opens a new column and resumes there.
                    // CurrentIndex is cleared once the loop ends.
                    if (CurrentIndex > 0)
                    {
                        for (int i = CurrentIndex; i < ListForDiscuss.Count; i++)
                        {
                            currentHeight = currentHeight + CommentHeight;

                            leftHeight = AllHeight - currentHeight;
                            btnColoum = currentColum;
                            if (leftHeight > CommentHeight && !coloumisFull)
                            {
                                var StackPanelComment = Content.Children[currentColum] as StackPanel;
                                StackPanelComment.Children.Add(AddDiscuss(ListForDiscuss[i]));
                            }
                            else
                            {
                                CurrentIndex = ListForDiscuss.IndexOf(ListForDiscuss[i]);
                                coloumisFull = true;
                                if (CommentList != null)
                                {
                                    CommentList();
                                }
                                break;
                            }
                        }
                        CurrentIndex = 0;
                    }
                    else
                    {
                        // With nothing pending, only the last ten entries are placed, and only
                        // when more than 11 are loaded. With 20 comments, that means indexes 10 to
                        // 19.
                        if (ListForDiscuss.Count > 11)
                        {
                            for (int i = ListForDiscuss.Count - 10; i < ListForDiscuss.Count; i++)
                            {
                                currentHeight = currentHeight + CommentHeight;

                                leftHeight = AllHeight - currentHeight;
                                if (!coloumisFull && leftHeight > CommentHeight)
                                {
                                    var StackPanelComment = Content.Children[currentColum] as StackPanel;
                                    StackPanelComment.Children.Add(AddDiscuss(ListForDiscuss[i]));
                                }
                                else
                                {
                                    if (CurrentIndex == 0)
                                    {
                                        CurrentIndex = ListForDiscuss.IndexOf(ListForDiscuss[i]);
                                        coloumisFull = true;
                                        if (CommentList != null)
                                        {
                                            CommentList();
                                        }
                                        break;
                                    }
                                }
                            }
                        }

                    }
                }
                else
                {
                    // When the column is full or short of room, a new column is opened and
                    // placement retried only if an index is pending or less than CommentHeight
                    // remains; otherwise nothing happens.
                    if (CurrentIndex != 0 || leftHeight < CommentHeight)
                    {
                        var s = new StackPanel();
                        s.Margin = new Thickness(15);
                        s.HorizontalAlignment = HorizontalAlignment.Left;
                        s.VerticalAlignment = VerticalAlignment.Top;
                        Content.Children.Add(s);
                        coloumisFull = false;
                        Coloum++;
                        currentColum++;
                        currentHeight = 0;
                        leftHeight = AllHeight - currentHeight;
                        if (CommentList != null)
                        {
                            CommentList();
                        }
                    }
                }
            };
        }
        /// <summary>
        ///     添加评论的一条
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private StackPanel AddDiscuss(DtaComtResult item)
        {
            // Builds one comment card 500 wide. It holds a three-column grid with the 65 by 65
            // avatar, the name above the time, and the floor label, then the comment's rich
            // content capped at 75 high, then a divider.
            var split = new StackPanel
            {
                Width = 500
            };

            var grid = new Grid();
            var circleImage = new CircleImage();
            var stackForName = new StackPanel();
            var txt_Name = new TextBlock();
            var txt_Floor = new TextBlock();

            grid.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = GridLength.Auto
            });
            grid.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new GridLength(1, GridUnitType.Star)
            });

            grid.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = GridLength.Auto
            });

            Grid.SetColumn(circleImage, 0);
            Grid.SetColumn(stackForName, 1);
            Grid.SetColumn(txt_Floor, 2);
            circleImage.UserImage = item.face;
            circleImage.Height = 65;
            circleImage.Width = 65;
            circleImage.Margin = new Thickness(0, 10, 10, 20);

            stackForName.VerticalAlignment = VerticalAlignment.Center;

            var rd = new ResourceDictionary();


            // The shared style dictionary is merged into this page's resources the first time
            // AppTextForeground is missing, so the lookup below finds the brush; later calls skip
            // the load.
            if (!Resources.Contains("AppTextForeground"))
            {
                rd =
                    Application.LoadComponent(new Uri("/Resources/StyleForCommon.xaml", UriKind.Relative)) as
                        ResourceDictionary;
                Resources.MergedDictionaries.Add(rd);
            }

            txt_Name.Foreground = Resources["AppTextForeground"] as SolidColorBrush;
            txt_Name.FontSize = 18;
            txt_Name.Text = item.username;
            txt_Name.Foreground = new SolidColorBrush(Colors.Black);

            var txt_Addtime = new TextBlock();
            txt_Addtime.FontSize = 16;
            txt_Addtime.Margin = new Thickness(0, 10, 0, 0);
            txt_Addtime.Foreground = new SolidColorBrush(Color.FromArgb(255, 124, 124, 124));
            txt_Addtime.Text = item.addtime;

            txt_Floor.Margin = new Thickness(0, 0, 20, 0);
            txt_Floor.HorizontalAlignment = HorizontalAlignment.Right;
            txt_Floor.VerticalAlignment = VerticalAlignment.Center;
            txt_Floor.FontSize = 16;
            txt_Floor.Foreground = new SolidColorBrush(Color.FromArgb(255, 88, 150, 22));
            // The floor number and its suffix are separate runs.
            txt_Floor.Inlines.Add(new Run() { Text = item.floor });
            txt_Floor.Inlines.Add(new Run() { Text = "楼" });

            var richContentPostBox = new RichContentPostBox();
            richContentPostBox.MaxHeight = 75;
            richContentPostBox.RichContent = item.content;

            var border = new Border()
            {
                BorderBrush = new SolidColorBrush(Colors.LightGray),
                BorderThickness = new Thickness(1),
                Margin = new Thickness(0, 10, 0, 10),
            };


            stackForName.Children.Add(txt_Name);
            stackForName.Children.Add(txt_Addtime);
            grid.Children.Add(circleImage);
            grid.Children.Add(stackForName);
            grid.Children.Add(txt_Floor);
            split.Children.Add(grid);
            split.Children.Add(richContentPostBox);
            split.Children.Add(border);
            return split;
        }
        private async void scrollBar_ValueChanged(object sender, ScrollChangedEventArgs e)
        {
            var scrollV = sender as ScrollViewer;


            // Loads the next comment page when the horizontal offset comes within 10 of the right
            // end; with ScrollableWidth 3000, that means any offset above 2990. GetDiscuss's own
            // guard stops repeat requests while one is pending.
            if (e.HorizontalOffset > (scrollV.ScrollableWidth - 10) && nextPage <= totalPages)
            {
                await GetDiscuss();
            }
        }
        private async void RepeatArcicle()
        {
            try
            {
                // Reports the post stored in PublicStatic.NowArticleDetails and shows the server's
                // message in a maximized modal toast; a failure shows a network error toast
                // instead.
                string html =
                    await
                        HttpHelp.GetString("http://api.forum.example/V2discuss/report?discuss_id=" +
                                           PublicStatic.NowArticleDetails.id);
                if (html.IsNotNullOrEmpty())
                {
                    var result = html.Deserialize<HttpResult>();
                    if (result != null)
                    {
                        var toast = new ToastWindowForDesktop(result.msg, 2)
                        {
                            WindowState = WindowState.Maximized
                        };
                        toast.ShowDialog();
                    }
                }
            }
            catch
            {
                ToastHelp.ShowDesktopToast("网络连接出错，请稍后重试", 2);
            }
        }

        private async void btn_Down_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens the store page for MSID through the shell, then sends a history add
                // request for the post id; any failure is ignored.
                var url = @"http://apps.microsoft.com/windows/zh-cn/app/" + MSID;

                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(url) { UseShellExecute = true });


                await
                    HttpHelp.GetString("http://api.forum.example/history/add?id=" + id.ToString());
            }

            catch
            {
            }
        }

        private void PublishComment_OnBtnForPublishClick(object sender, PublishComment.CommentControlEventArgs e)
        {

        }
        private void SViewer_TouchDown(object sender, TouchEventArgs e)
        {
            // Stores the starting point that TouchLeave compares against.
            OldX = e.GetTouchPoint(SViewer).Position.X;
            OldY = e.GetTouchPoint(SViewer).Position.Y;

        }

        private void SViewer_TouchLeave(object sender, TouchEventArgs e)
        {
            NewX = e.GetTouchPoint(SViewer).Position.X;
            NewY = e.GetTouchPoint(SViewer).Position.Y;
            // A move of at least 150 across and at most 150 vertically counts as horizontal and
            // turns off hit testing on BBSListViewForDiscuss; the reverse counts as vertical and
            // turns it back on. Example: 200 across and 30 down is horizontal. A move that matches
            // neither case leaves the setting unchanged.
            if (Math.Abs(OldX - NewX) >= 150 && Math.Abs(OldY - NewY) <= 150)
            {
                BBSListViewForDiscuss.IsHitTestVisible = false;
                DebugHelper.PrintMsgInConsole("SViewer Hor");
            }
            else if (Math.Abs(OldX - NewX) <= 150 && (Math.Abs(OldY - NewY) >= 150))
            {
                BBSListViewForDiscuss.IsHitTestVisible = true;
                DebugHelper.PrintMsgInConsole("SViewer Ver");
            }
        }

        /// <summary>
        /// 收藏，分享，评论，举报按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void BtnForOperation_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as ImageButton;
            if (btn != null)
            {
                // Each button is identified by its Name, so the names in the markup must match
                // these cases.
                switch (btn.Name)
                {
                    case "BtnForCollect":
                        // Favoriting needs a login, and the server's code decides the icon set.
                        // Code 1 shows the favorited images, 97 shows the plain ones, 98 opens the
                        // login window only in desktop mode, and any other code shows the server's
                        // message.
                        if (PublicStatic.NowCommonInfo.IsLogined)
                        {
                            try
                            {
                                string html =
                                   await
                                        HttpHelp.GetString("http://api.forum.example/V2discuss/discussFavorite?discuss_id=" +
                                                           PublicStatic.NowArticleDetails.id);
                                if (html.IsNotNullOrEmpty())
                                {
                                    var result = html.Deserialize<HttpResult>();
                                    if (result.code == "1")
                                    {
                                        BtnForCollect.ToolTip = "已收藏";
                                        BtnForCollect.ImgPath = "pack://Application:,,,/Assets/ArticleDetail/1_2.png";
                                        BtnForCollect.MouseOverImgPath = "pack://Application:,,,/Assets/ArticleDetail/1_22.png";
                                        BtnForCollect.PressedImgPath = "pack://Application:,,,/Assets/ArticleDetail/1_222.png";
                                    }

                                    else if (result.code == "97")
                                    {
                                        BtnForCollect.ToolTip = "收藏";
                                        BtnForCollect.ImgPath = "pack://Application:,,,/Assets/ArticleDetail/1.png";
                                        BtnForCollect.MouseOverImgPath = "pack://Application:,,,/Assets/ArticleDetail/1_1.png";
                                        BtnForCollect.PressedImgPath = "pack://Application:,,,/Assets/ArticleDetail/1_11.png";
                                    }
                                    else if (result.code == "98")
                                    {
                                        if (PublicStatic.CurrentAppMode == AppMode.Desktop)
                                            PublicStatic.DesktopModeMainPage.ShowUserLoginWindow();
                                    }
                                    else
                                        ToastHelp.ShowDesktopToast(result.msg, 2);
                                }
                            }
                            catch
                            {
                                ToastHelp.ShowPadToast("网络连接出错，请稍后重试", 2);
                            }
                        }
                        else
                        {
                            ToastHelp.ShowPadToast("请先在桌面模式登录", 2);
                        }
                        break;
                    case "BtnForReport":
                        {
                            var psPopup = new DialogWithResultWindow("举报", "确定举报吗？")
                            {
                                WindowState = WindowState.Maximized
                            };
                            // The report is sent only after the confirmation dialog returns true.
                            if (psPopup.ShowDialog().Value)
                            {
                                RepeatArcicle();
                            }
                        }
                        break;
                    case "BtnForDiscuss":
                        {
                            // Logged-in users get the comment popup as a maximized modal window;
                            // others get a toast asking them to log in on desktop mode.
                            if (PublicStatic.NowCommonInfo.IsLogined)
                            {
                                var psPopup = new CommentPopup()
                                {
                                    WindowState = WindowState.Maximized
                                };
                                psPopup.ShowDialog();
                           }
                            else
                               ToastHelp.ShowPadToast("请先在桌面模式登录", 2);
                        }
                        break;
                }
            }
        }
    }
}
