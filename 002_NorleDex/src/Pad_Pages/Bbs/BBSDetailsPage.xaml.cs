/*
 * Shows one forum post on a horizontally scrolling page, with the post body, a praise button, the
 * users who praised it and its replies packed into columns of fixed height. On the first Loaded
 * event it calls GetData, GetDiscuss and GetPraisePeople in that order. When the post has content,
 * GetData passes it to InitArticleContentSV, which fills the Header panel first and then appends
 * StackPanel columns to Content while tracking how much height the current column has used. That
 * method also assigns the static PrasieUser, Comments and CommentList delegates, whose closures go
 * on placing items using the same column state; GetPraisePeople calls PrasieUser once the praising
 * users arrive. Replies arrive ten per page from GetDiscuss, either when the view nears its right
 * end or from page one again after the comment popup asks for a refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using NorleDex.Models;
using NorleDex.Controls;
using NorleDex.Common.Models;
using NorleDex.Common.Models.Bbs;
using NorleDex.Common;
using NorleDex.Common.Expand;
using System.Windows.Media.Animation;
using Microsoft.Win32;

using Newtonsoft.Json;
using NorleDex.Expand;
using System.Windows.Threading;


namespace NorleDex.Pad_Pages.Bbs
{
    public partial class BBSDetailsPage : BasePage
    {
        /// <summary>
        /// These three delegates are null until InitArticleContentSV assigns them. Because they are
        /// static, each layout run replaces the closures left by any earlier page instance.
        /// PrasieUser takes the praise count as text and Comments takes the reply count as text.
        /// </summary>
        public static Action<string> PrasieUser;
        public static Action<string> Comments;
        public static Action CommentList;
        private string MSID = string.Empty;
        /// <summary>
        /// Pixels already used in the current column. It starts at 250, so the header column has
        /// 250 px less room than later columns, which restart at 0.
        /// </summary>
        private double currentHeight = 250;
        /// <summary>
        /// Serves both as the pixel height of one estimated line and as the divisor that turns a
        /// character count into lines, so layout assumes 20 characters per line.
        /// </summary>
        private double SetLineHeight = 20;
        private int btnColoum;
        private string TextStr = string.Empty;
        /// <summary>
        /// Holds the part of the current text item that has not been placed yet. When it is
        /// non-empty at the start of an iteration, the same item is being retried in a new column.
        /// </summary>
        private string TextStrLeft = string.Empty;
        /// <summary>
        /// Holds the piece of text cut off to fill the rest of the current column.
        /// </summary>
        private string TextStrCut = string.Empty;
        /// <summary>
        /// These defaults are replaced in the constructor by values derived from Content.Height.
        /// </summary>
        private double PraiseBtn = 160;
        private double PrasiePeople = 160;
        private double CommentHeight = 130;
        private Button btnLoad;
        /// <summary>
        /// Counts how many times layout has moved to a new column. While it is 0, items are still
        /// being placed in the header column.
        /// </summary>
        private int Coloum = 0;
        /// <summary>
        /// Index in Content.Children of the panel that receives items. It moves with Coloum and is
        /// set to 1 when layout leaves the header column.
        /// </summary>
        private int currentColum = 0;
        /// <summary>
        /// AllHeight is the usable height of one column. leftHeight is AllHeight minus
        /// currentHeight and is recomputed after every change to currentHeight.
        /// </summary>
        private double AllHeight = 0;
        private double leftHeight = 0;

        /// <summary>
        /// Set on the first Loaded event so the three fetches run only once, even if Loaded is
        /// raised again.
        /// </summary>
        public bool AddBtnUC;
        /// <summary>
        /// Index in ListForDiscuss of the first reply that did not fit when a column ran out. 0
        /// means nothing is pending.
        /// </summary>
        public int CurrentIndex = 0;
        private bool isLoadForDing = false;
        /// <summary>
        /// True while a GetDiscuss request is in flight. It stops overlapping calls from repeated
        /// scroll events.
        /// </summary>
        private bool isLoad = false;
        private string nowArticleId;
        public int id = 0;
        /// <summary>
        /// Touch start and end points, compared in SViewer_TouchLeave to tell a horizontal swipe
        /// from a vertical one.
        /// </summary>
        public double OldX;
        public double OldY;
        public double NewX;
        public double NewY;
        private BBSDetailsPraisePeopleDM _PrasiePeopleList;
        /// <summary>
        /// Holds the last deserialized praise response. A change notification is raised only when a
        /// different instance is assigned.
        /// </summary>
        public BBSDetailsPraisePeopleDM PrasiePeopleList
        {
            get { return _PrasiePeopleList; }
            set
            {
                if (_PrasiePeopleList != value)
                {
                    _PrasiePeopleList = value;
                    this.OnNotifyPropertyChanged(nameof(PrasiePeopleList));
                }
            }
        }
        public BBSDetailsCommentDM _BBSDetailsCommentDM;
        public BBSDetailsCommentDM BBSDetailsCommentDM
        {
            get { return _BBSDetailsCommentDM; }
            set
            {
                if (_BBSDetailsCommentDM != value)
                {
                    _BBSDetailsCommentDM = value;
                    this.OnNotifyPropertyChanged("BBSDetailsCommentDM");
                }
            }
        }
        private ObservableCollection<DetailsUser> _PraiseList;
        /// <summary>
        /// The avatars to show for praising users. GetPraisePeople keeps it at no more than eight
        /// entries.
        /// </summary>
        public ObservableCollection<DetailsUser> PraiseList
        {
            get { return _PraiseList; }
            set
            {
                if (_PraiseList != value)
                {
                    _PraiseList = value;
                    this.OnNotifyPropertyChanged("PraiseLis");
                }
            }
        }

        /// <summary>
        /// Paging state for replies. Both start at 1, so the first GetDiscuss call requests page 1,
        /// and loading stops once nextPage passes totalPages.
        /// </summary>
        private int nextPage = 1;
        private int totalPages = 1;
        private ObservableCollection<DtaComtResult> _listForDiscuss = new ObservableCollection<DtaComtResult>();
        /// <summary>
        /// Collects replies across all pages loaded so far. Unlike the other properties, its setter
        /// raises a notification even when the same instance is assigned.
        /// </summary>
        public ObservableCollection<DtaComtResult> ListForDiscuss
        {
            get
            {
                return _listForDiscuss;
            }
            set
            {
                _listForDiscuss = value;
                this.OnNotifyPropertyChanged(nameof(ListForDiscuss));
            }
        }
        public BBSDetailsPage(int id)
        {
            this.PraiseList = new ObservableCollection<DetailsUser>();
            InitializeComponent();

            PublicStatic.PadModeMainPage.SetNavControlMenuType(NavControlForPage.MenuType.BtnForCommunity);
            this.id = id;

            // The scroll viewer and content are sized from the main window. The block heights
            // below are derived from Content.Height.
            this.SViewer.Width = PublicStatic.MainWindow.Width - 200;
            this.SViewer.Height = PublicStatic.MainWindow.Height - 100;
            this.Content.Height = PublicStatic.MainWindow.Height - 100;

            DebugHelper.PrintMsgInConsole(" Content.Height : " + Content.Height);
            DebugHelper.PrintMsgInConsole(" SViewer.Height : " + SViewer.Height);
            // Example: a main window 750 high gives Content.Height 650, so PraiseBtn = 100,
            // PrasiePeople = 100 and CommentHeight = round(86.67) = 87.
            PraiseBtn = Math.Round(Content.Height / 6.5);
            PrasiePeople = Math.Round(Content.Height / 6.5);
            CommentHeight = Math.Round(Content.Height / 7.5);
            this.Loaded += BBSDetailsPage_Loaded;
            PublicStatic.ZanTypeForPad = 1;
            PublicStatic.NowArticleDetails.id = id.ToString();
            // After a comment is posted, the popup triggers a reload of replies from page 1.
            // isLoad is cleared so GetDiscuss is not blocked. totalPages keeps its last value,
            // which is at least 1, so nextPage 1 never exceeds it.
            CommentPopup.GetCommentinfo = async () =>
            {
                this.SViewer.ScrollToLeftEnd();
                this.isLoad = false;
                nextPage = 1;

                if(this.ListForDiscuss != null)
                    this.ListForDiscuss.Clear();

                await GetDiscuss();
            };

            // If the shared toolbar exists, only its post button stays visible on this page.
            if (SearchOrSettingControlForPage._SearchOrSettingControlForPage != null)
            {
                SearchOrSettingControlForPage._SearchOrSettingControlForPage.BtnForRecommend.Visibility = Visibility.Collapsed;
                SearchOrSettingControlForPage._SearchOrSettingControlForPage.BtnForSearch.Visibility = Visibility.Collapsed;
                SearchOrSettingControlForPage._SearchOrSettingControlForPage.BtnForPost.Visibility = Visibility.Visible;
            }
        }

        private async void BBSDetailsPage_Loaded(object sender, RoutedEventArgs e)
        {
            // The scroll handler drives loading of further reply pages.
            this.SViewer.ScrollChanged += scrollBar_ValueChanged;

            BbsMainPage._BbsMianPage.HeaderGrid.Visibility = Visibility.Collapsed;
            BbsMainPage._BbsMianPage.HeaderSt.Visibility = Visibility.Collapsed;


            // Order matters: GetData runs InitArticleContentSV, which assigns PrasieUser, and only
            // then does GetPraisePeople invoke PrasieUser with the count.
            if (!this.AddBtnUC)
            {
                AddBtnUC = true;
                await GetData();
                await GetDiscuss();
                await GetPraisePeople();
            }
        }
        /// <summary>
        /// Appends one page of ten replies to ListForDiscuss and updates the paging state from the
        /// response.
        /// </summary>
        private async Task GetDiscuss()
        {
            try
            {
                // Returns early while a request is running or when every page has been read.
                if (isLoad)
                {
                    return;
                }
                if(nextPage > totalPages)
                {
                    return;
                }
                isLoad = true;
                // Requests the page numbered nextPage, with a page size of 10.
                string result = await HttpHelp.GetString(string.Format("http://winapi.forum.example/V2discuss/getReplyList?discuss_id={0}&page={1}&page_size=10", id.ToString(),nextPage));

                if (ExpandForCheck.IsNotNullOrEmpty(result))
                {
                    BBSDetailsCommentDM bdr = ExpandForConvert.Deserialize<BBSDetailsCommentDM>(result);
                    // Items and paging are updated only when the response carries both results and
                    // page info. Otherwise nextPage is unchanged, so the same page is asked for
                    // next time.
                    if (bdr != null && bdr.data.result != null && bdr.data.page != null)
                    {
                        foreach (var item in bdr.data.result)
                        {
                            ListForDiscuss.Add(item);
                        }

                        // Example: a response with page.current 2 and totalPages 3 sets nextPage
                        // to 3. After page 3 arrives, nextPage is 4 > 3, so later calls return at
                        // once.
                        this.nextPage = bdr.data.page.current+1;
                        this.totalPages = bdr.data.page.totalPages;
                        // The counter shows the server's reply_count, not the number of replies
                        // loaded so far.
                        this.DiscussCount.Text = bdr.data.reply_count.ToString();
                    }
                    // isLoad is cleared on every exit path, including the catch below, so later
                    // scrolls can load again.
                    isLoad = false;
                    return;
                }

                isLoad = false;
            }
            catch
            {
                isLoad = false;
            }
        }

        /// <summary>
        /// Reloads the users who praised the post, rebuilds PraiseList and updates both praise
        /// counters.
        /// </summary>
        private async Task GetPraisePeople()
        {
            try
            {
                string result = await HttpHelp.GetString(string.Format("http://winapi.forum.example/V2discuss/getPraise?discuss_id={0}", id.ToString()));
                if (ExpandForCheck.IsNotNullOrEmpty(result))
                {
                    PrasiePeopleList = ExpandForConvert.Deserialize<BBSDetailsPraisePeopleDM>(result);
                    // PraiseList is cleared only when the response has data. Otherwise the
                    // previous avatars remain.
                    if (PrasiePeopleList.data != null)
                    {
                        PraiseList.Clear();
                        if (PrasiePeopleList.data.user != null)
                        {
                            // With more than seven users, the first seven are kept and a
                            // placeholder entry with only the add.png face is appended. For
                            // example, 12 users give 8 entries. Exactly seven users give seven
                            // entries and no placeholder.
                            if (PrasiePeopleList.data.user.Count > 7)
                            {
                                for (int i = 0; i < 7; i++)
                                {
                                    PraiseList.Add(PrasiePeopleList.data.user[i]);
                                }

                                PraiseList.Add(new DetailsUser() { face = "pack://Application:,,,/Assets/ArticleDetail/add.png" });
                            }
                            else
                            {
                                for (int i = 0; i < PrasiePeopleList.data.user.Count; i++)
                                {
                                    PraiseList.Add(PrasiePeopleList.data.user[i]);
                                }
                            }
                        }
                    }

                    //更改UC  上方已经赞过的人数
                    if (PraiseList != null && PraiseList.Count >= 0)
                    {
                        // PrasieUser rebuilds the praised-users section. It gets "0" when the user
                        // list is null, and user_praise_count otherwise.
                        if(PrasieUser != null)
                        PrasieUser(PrasiePeopleList.data.user == null ? "0" : PrasiePeopleList.data.user_praise_count.ToString());
                    }

                    //更改UC  下方已经赞过的人数
                    if (BtnPraiseUC._BtnPraiseUC != null)
                    {
                        // The counter on the shared praise button uses all_praise_count, a
                        // different field from the one passed to PrasieUser.
                        BtnPraiseUC._BtnPraiseUC.BtnForDingCount.Text = PrasiePeopleList.data.all_praise_count.ToString();
                    }
                }
            }
            catch
            {
                //赞的用户读取失败时保留原有显示
            }
        }
        private async Task GetData()
        {
            try
            {
                // The busy indicator is hidden again on both the normal and the exception path.
                PublicStatic.PadModeMainPage.BusyForGet.Visibility = Visibility.Visible;
                string result = await HttpHelp.GetString(string.Format("http://winapi.forum.example/V2discuss/detail?discuss_id={0}", id.ToString()));

                if (ExpandForCheck.IsNotNullOrEmpty(result))
                {
                    BBSDetailsContentDM bdr = ExpandForConvert.Deserialize<BBSDetailsContentDM>(result);


                    if (bdr != null)
                    {
                        // A value of 1 switches the collect button to its collected icons. Any
                        // other value leaves the button as it is.
                        if (bdr.is_favorite == 1)
                        {
                            BtnForCollect.ToolTip = "已收藏";
                            BtnForCollect.ImgPath = "pack://Application:,,,/Assets/ArticleDetail/1_2.png";
                            BtnForCollect.MouseOverImgPath = "pack://Application:,,,/Assets/ArticleDetail/1_22.png";
                            BtnForCollect.PressedImgPath = "pack://Application:,,,/Assets/ArticleDetail/1_222.png";
                        }

                        // With empty content, InitArticleContentSV never runs, so this page does
                        // not assign the static delegates.
                        if (bdr.content.Count > 0)
                        {
                            InitArticleContentSV(bdr);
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
        /// Maps the post's resource code to a source label. Unknown codes fall back to the web
        /// label.
        /// </summary>
        private string switchTxt(int i) {
            switch (i) {
                case (int)sourceResource.web:
                    return "来自网页";
                case (int)sourceResource.iOS:
                    return "来自手机";
                case (int)sourceResource.iPad:
                    return "来自平板";
                default:
                    return "来自网页";
            }
        }

        /// <summary>
        /// Lays out the post body by filling the Header panel, then StackPanel columns appended to
        /// Content. It cuts long text between columns, and then sets up the praise button and the
        /// delegates that add the praise and reply sections to the same column flow.
        /// </summary>
        private void InitArticleContentSV(BBSDetailsContentDM article)
        {
            // The author row is filled only when a username is present. The source icon path is
            // built from the resource number.
            if(ExpandForCheck.IsNotNullOrEmpty(article.username)) {
                ImgUserFace.UserImage = article.face;
                TxtUserName.Text = article.username;
                TxtUserAddTime.Text = article.addtime;
                FromText.Text = switchTxt(article.resource);
                FromImg.Source = ExpandForImageUri.ToBitmapImage(new Uri($"pack://Application:,,,/Assets/Icons/{ article.resource }.png"));
            }

            // Example: SViewer.Height 650 gives AllHeight 550, so the header column starts with
            // leftHeight 550 - 250 = 300.
            AllHeight = (SViewer.Height - 100);
            leftHeight = AllHeight - currentHeight;
            // Captured by the three lambdas below, so their later calls continue from where the
            // body layout ended. True means the current column takes nothing more and the next
            // placement must start a new panel.
            bool coloumisFull = false;

            // Several branches use i-- so the same item is processed again after a column change.
            for (int i = 0; i < article.content.Count; i++)
            {
                //Rich Text
                if (article.content[i].type == "string")
                {
                    // Line breaks, asterisks and &nbsp; become spaces, and doubled carriage
                    // returns are collapsed, before the length is measured.
                    article.content[i].str = article.content[i].str.Replace("\r\n", " ").Replace("*", " ").Replace("&nbsp;", " ").Replace("\r\r", "\r");

                    TextBlock TextForHmlt = new TextBlock()
                    {
                        FontSize = 18,
                        Foreground = new SolidColorBrush(Color.FromArgb(255, 93, 93, 93)),
                        FontFamily = new FontFamily("微软雅黑"),
                        Width = 500,
                        TextWrapping = TextWrapping.WrapWithOverflow
                    };
                    TextForHmlt.Text = article.content[i].str;
                    // Estimated lines are length / 20 + 1. For example, 130 characters give 7.5
                    // lines, or 150 px. On a retry the estimate uses the remaining text in
                    // TextStrLeft.
                    double HmltLine = 0;
                    double HmltHeight = HmltLine * SetLineHeight;

                    if (TextStrLeft.Length == 0)
                    {
                        HmltLine = (TextForHmlt.Text.Length / SetLineHeight) + 1;
                        HmltHeight = HmltLine * SetLineHeight;
                        TextStrLeft = TextForHmlt.Text;
                    }
                    else
                    {
                        HmltLine = (TextStrLeft.Length / SetLineHeight) + 1;
                        HmltHeight = HmltLine * SetLineHeight;
                    }

                    if (!coloumisFull)
                    {
                        // Free lines in the current column, holding back four lines when more than
                        // four are free. For example, leftHeight 300 gives 15 lines, reduced to
                        // 11.
                        var str = leftHeight / SetLineHeight;

                        if (str > 4)
                        {
                            str = str - 4;
                        }
                        // This is the number of characters that fit, taken as whole free lines
                        // times 20 characters per line, and 0 when not one whole line is left.
                        // For example, 11.7 lines become 11 * 20 = 220 characters. The text is
                        // cut only when it is longer; otherwise it is placed whole below.
                        int num = (int)Math.Round(Math.Max(0, Math.Floor(str)) * 20);
                        // Text is cut only when its estimated lines exceed the free lines and the
                        // character budget is shorter than the remaining text.
                        if (HmltLine > (str) && num < TextStrLeft.Length)
                        {
                            if (TextStrLeft.Length == 0)
                            {
                                TextStrCut = TextForHmlt.Text.Substring(0, num);
                                TextStrLeft = TextForHmlt.Text.Substring(num);
                            }
                            else
                            {
                            
                                TextStrCut = TextStrLeft.Substring(0, num);
                                TextStrLeft = TextStrLeft.Substring(num);
                            }
                        }
                        else
                        {
                            // The whole remainder fits, so the height grows by its length / 20
                            // lines times 20 px (130 characters add 130 px). The remainder goes to
                            // Content.Children[currentColum], which is index 0 while Coloum is 0.
                            // TextStrLeft is cleared before moving on to the next item.
                            currentHeight = currentHeight + (TextStrLeft.Length / 20.0 * SetLineHeight);
                            leftHeight = AllHeight - currentHeight;

                            (Content.Children[currentColum] as StackPanel).Children.Add(new TextBlock()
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

                        // A piece was cut off and must be placed before the rest is retried.
                        if (TextStrLeft.Length > 0)
                        {
                            // For the first cut in the header column, the piece goes into Header
                            // and layout moves to column index 1, marked full. i-- retries the
                            // remainder, and the retry appends the new panel.
                            if (Coloum == 0)
                            {
                                Header.Children.Add(new TextBlock()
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
                            else
                            {
                                (Content.Children[currentColum] as StackPanel).Children.Add(new TextBlock()
                                {
                                    Text = TextStrCut,
                                    FontSize = 18,
                                    Foreground = new SolidColorBrush(Color.FromArgb(255, 93, 93, 93)),
                                    FontFamily = new FontFamily("微软雅黑"),
                                    Width = 500,
                                    TextWrapping = TextWrapping.WrapWithOverflow
                                });
                            }
                            // The cut piece has been added to the current column. The column is
                            // marked full and both counters advance, and the branch at the full
                            // check below appends the panel for the new index.
                            if (HmltLine > (str))
                            {
                                coloumisFull = true;
                            }
                            Coloum++;
                            currentColum++;
                        }
                       
                    }

                    if (leftHeight > HmltHeight && Coloum == 0)
                    {
                        Header.Children.Add(TextForHmlt);
                        currentHeight = currentHeight + HmltHeight;
                        leftHeight = AllHeight - currentHeight;
                    }
                    else
                    {
                        // Leaving the header column sets Coloum and currentColum to 1 and marks
                        // the column full, so that a panel is created next.
                        if (Coloum == 0)
                        {
                            Coloum++;
                            currentColum = 1;
                            coloumisFull = true;
                        }
                        // A fresh panel 500 wide is appended and becomes
                        // Content.Children[currentColum], starting empty. When a remainder is
                        // pending, i-- measures that same item against the new column.
                        if (Coloum > 0 & coloumisFull == true)
                        {
                            StackPanel stackPanel = new StackPanel();
                            stackPanel.Width = 500;
                            stackPanel.Margin = new Thickness(5);
                            stackPanel.HorizontalAlignment = HorizontalAlignment.Left;
                            stackPanel.VerticalAlignment = VerticalAlignment.Top;

                            Content.Children.Add(stackPanel);
                            coloumisFull = false;
                            currentHeight = 0;
                            leftHeight = AllHeight - currentHeight;
                            if(TextStrLeft.Length != 0)
                            {
                                i--;
                            }
                        }

                        // The whole text block is added only when no remainder is pending and its
                        // estimated height fits.
                        if (Coloum > 0 && HmltHeight < leftHeight && TextStrLeft.Length == 0)
                        {
                            currentHeight = currentHeight + HmltHeight;
                            leftHeight = AllHeight - currentHeight;
                            (Content.Children[currentColum] as StackPanel).Children.Add(TextForHmlt);
                        }
                        else
                        {
                            // The text does not fit and nothing is pending, so layout advances a
                            // column and retries. The panel for it is created on the retry.
                            if(TextStrLeft.Length == 0)
                            {
                                Coloum++;
                                currentColum++;

                                coloumisFull = true;

                                i--;
                            }
                           
                        }
                    }


                }
                //Emoji
                else if (article.content[i].type == "em")
                {
                    // Emoji add a fixed 25 px and are placed without checking the remaining
                    // height.
                    Image Em = new Image();
                    Em.Height = 25;
                    Em.Width = 25;
                    Em.Stretch = Stretch.Uniform;
                    Em.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Assets/Em/" + article.content[i].str + ".png", UriKind.RelativeOrAbsolute));

                    // The emoji goes into the panel that the current column's text goes into.
                    if (Coloum == 0)
                    {
                        Header.Children.Add(Em);
                    }
                    else
                    {
                        (Content.Children[currentColum] as StackPanel).Children.Add(Em);
                    }
                    currentHeight = currentHeight + Em.Height;
                    leftHeight = AllHeight - currentHeight;
                }
                // image
                else if (article.content[i].type == "image")
                {
                    // Wide images are scaled to width 500, keeping the aspect ratio. For example,
                    // 1000 x 600 becomes 500 x 300, while 400 x 300 is kept as is. Missing
                    // dimensions give 500 x 375.
                    Image Img = new Image()
                    {
                        Margin = new Thickness(5)
                    };

                    if (article.content[i].width != null && article.content[i].height != null)
                    {
                        if (article.content[i].width > 500)
                        {
                            Img.Width = 500;
                            Img.Height = (double)article.content[i].height / ((double)article.content[i].width / 500);
                        }
                        else
                        {
                            Img.Width = (double)article.content[i].width;
                            Img.Height = (double)article.content[i].height;
                        }
                    }
                    else
                    {
                        Img.Height = 375;
                        Img.Width = 500;
                    }

                    Img.Stretch = Stretch.Uniform;
                    Img.Source = article.content[i].img.ToUri().ToBitmapImage();

                    // Images are never split. One that does not fit moves to a new column and is
                    // retried through i--. One taller than a whole column goes into the empty one.
                    if (Coloum == 0 && Img.Height < leftHeight)
                    {

                        Header.Children.Add(Img);
                        currentHeight = currentHeight + Img.Height;
                        leftHeight = AllHeight - currentHeight;

                    }
                    else
                    {
                        // Leaving the header column works the same way as for text: Coloum and
                        // currentColum become 1 and the column is marked full.
                        if (Coloum == 0)
                        {
                            Coloum++;
                            currentColum = 1;
                            coloumisFull = true;
                        }

                        if (Coloum > 0 & coloumisFull == true)
                        {
                            // Image column panels get a margin of 15 and no fixed width, unlike
                            // the text column panels.
                            StackPanel stackPanel = new StackPanel();
                            stackPanel.Margin = new Thickness(15);
                            stackPanel.HorizontalAlignment = HorizontalAlignment.Left;
                            stackPanel.VerticalAlignment = VerticalAlignment.Top;

                            Content.Children.Add(stackPanel);
                            coloumisFull = false;
                            currentHeight = 0;
                            leftHeight = AllHeight - currentHeight;
                        }

                        if (Coloum > 0 && (Img.Height < leftHeight || currentHeight == 0))
                        {
                            currentHeight = currentHeight + Img.Height;
                            leftHeight = AllHeight - currentHeight;
                            (Content.Children[currentColum] as StackPanel).Children.Add(Img);
                        }
                        else
                        {
                            // The image did not fit a column that already holds content. Layout
                            // advances, and the retry through i-- creates the new panel.
                            Coloum++;
                            currentColum++;

                            coloumisFull = true;

                            i--;
                        }
                    }
                }

            }

            // “赞过的用户”“评论“ 会多加载一个不需要显示的“赞”按钮，先预留 1个赞按钮的位置

            if (!coloumisFull && leftHeight > PraiseBtn)
            {
                // The praise button goes into the current column when more than PraiseBtn px
                // remain. Its success action reloads the praising users, which rebuilds their
                // section through PrasieUser.
                currentHeight = currentHeight + PraiseBtn;
                leftHeight = AllHeight - currentHeight;

                BtnPraiseUC BtnPraiseUC = new BtnPraiseUC();
                BtnPraiseUC.PraiseSuccessAction = async () =>
                 {
                     await GetPraisePeople();
                 };
                (Content.Children[currentColum] as StackPanel).Children.Add(BtnPraiseUC);
            }
            else
            {
                // Without room, layout advances a column. The block below then appends a panel
                // that holds the button.
                Coloum++;
                currentColum++;

                coloumisFull = true;
            }


            // Runs whenever the column is marked full at this point. The new panel starts with the
            // button, so its used height is PraiseBtn.
            if (Coloum > 0 & coloumisFull == true)
            {
                StackPanel stackPanel = new StackPanel();
                stackPanel.Margin = new Thickness(15);
                stackPanel.HorizontalAlignment = HorizontalAlignment.Left;
                stackPanel.VerticalAlignment = VerticalAlignment.Top;

                Content.Children.Add(stackPanel);

                BtnPraiseUC BtnPraiseUC = new BtnPraiseUC();
                BtnPraiseUC.PraiseSuccessAction = async () =>
                {
                    await GetPraisePeople();
                };

                stackPanel.Children.Add(BtnPraiseUC);
                coloumisFull = false;
                currentHeight = PraiseBtn;
                leftHeight = AllHeight - currentHeight;
            }


            // Can run more than once, since each GetPraisePeople call invokes it. It removes the
            // earlier StackPanelZan panel and rebuilds the section from the current PraiseList and
            // the column state left by earlier layout.
            PrasieUser = (num) =>
            {
                //移除赞过的用户数量列表  方便重新显示最新的数量
                bool isfind = false;
                // The search stops at the first panel with that name.
                for (int i = 0; i < Content.Children.Count; i++)
                {
                    StackPanel sp = Content.Children[i] as StackPanel;
                    for (int k = 0; k < sp.Children.Count; k++)
                    {
                        StackPanel ss = sp.Children[k] as StackPanel;
                        if (ss != null && ss.Name == "StackPanelZan")
                        {
                            isfind = true;
                            sp.Children.Remove(ss);
                            break;
                        }

                    }
                    if (isfind)
                        break;
                }


                StackPanel stackPanelPraise = new StackPanel();
                // The name lets the next call find this panel and remove it.
                stackPanelPraise.Name = "StackPanelZan";

                TextBlock tbForUser = new TextBlock();
                tbForUser.Foreground = (Brush)Application.Current.Resources["AppTextForeground"];
                tbForUser.FontSize = 18;

                tbForUser.Inlines.Add(new Run()
                {
                    Text = "赞过的用户("
                });
                tbForUser.Inlines.Add(new Run()
                {
                    Name = "DingCount",
                    Text = num
                });
                tbForUser.Inlines.Add(new Run()
                {
                    Text = ")"
                });

                Border border = new Border()
                {
                    Width = 500,
                    Height = 1,
                    Margin = new Thickness(0, 20, 0, 20),
                    BorderBrush = new SolidColorBrush(Colors.LightGray),
                    BorderThickness = new Thickness(1, 1, 1, 1)
                };

                stackPanelPraise.Children.Add(tbForUser);
                stackPanelPraise.Children.Add(border);

                // When the avatar row fits, it gets one 50 px CircleImage per PraiseList entry and
                // uses PrasiePeople px of the column.
                if (!coloumisFull && leftHeight > PrasiePeople)
                {

                    if (PraiseList.Count > 0)
                    {
                        StackPanel Praise = new StackPanel();
                        Praise.Orientation = Orientation.Horizontal;

                        foreach (var item in PraiseList)
                        {
                            StackPanel stackPanel = new StackPanel();
                            CircleImage circleImage = new CircleImage()
                            {
                                UserImage = item.face,
                                Width = 50,
                                Height = 50,
                                Margin = new Thickness(5, 5, 5, 5)
                            };

                            stackPanel.Children.Add(circleImage);
                            Praise.Children.Add(stackPanel);
                        }

                        stackPanelPraise.Children.Add(Praise);
                        currentHeight = currentHeight + PrasiePeople;
                        leftHeight = AllHeight - currentHeight;
                    }
                }
                else
                {
                    // With no room and avatars to show, a new empty column is opened and the
                    // method calls itself to place the section there. The return skips adding the
                    // panel built in this call.
                    if (PraiseList.Count > 0)
                    {

                        StackPanel stackPanel1 = new StackPanel();
                        stackPanelPraise.Margin = new Thickness(15);
                        stackPanelPraise.HorizontalAlignment = HorizontalAlignment.Left;
                        stackPanelPraise.VerticalAlignment = VerticalAlignment.Top;

                        Content.Children.Add(stackPanel1);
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

                }


                // With no avatars, only the title is shown; if less than 50 px remain it moves to
                // a new column and retries. In every other case, including after an avatar row was
                // built, the panel joins the current column.
                if(PraiseList.Count == 0 && leftHeight < 50)
                {

                    StackPanel stackPanel1 = new StackPanel();
                    stackPanelPraise.Margin = new Thickness(15);
                    stackPanelPraise.HorizontalAlignment = HorizontalAlignment.Left;
                    stackPanelPraise.VerticalAlignment = VerticalAlignment.Top;

                    Content.Children.Add(stackPanel1);
                    coloumisFull = false;

                    Coloum++;
                    currentColum++;

                    currentHeight = 0;
                    leftHeight = AllHeight - currentHeight;

                    if (PrasieUser != null)
                        PrasieUser(num);
                }
                  else
                 (Content.Children[currentColum] as StackPanel).Children.Add(stackPanelPraise);
            };




            // Records the column that was current when the delegates were created. Comments
            // attaches its title panel only while the layout is still in that column, and then
            // sets this to 0.
            int currentCommentPage = currentColum;
            // Builds the reply title with the count text and a divider, then places as many
            // replies as fit. Overflow is handed to CommentList.
            Comments = (comNum) =>
            {
                StackPanel stackPanelComment = new StackPanel();
                stackPanelComment.Margin = new Thickness(0, 30, 0, 0);
                TextBlock tbForComment = new TextBlock();
                tbForComment.FontSize = 18;
                tbForComment.Inlines.Add(new Run()
                {
                    Text = "评论("
                });
                tbForComment.Inlines.Add(new Run()
                {
                    Name = "DingCount",
                    Text = comNum
                });
                tbForComment.Inlines.Add(new Run()
                {
                    Text = ")"
                });

                Border border = new Border()
                {
                    Width = 500,
                    Height = 1,
                    Margin = new Thickness(0, 20, 0, 20),
                    BorderBrush = new SolidColorBrush(Colors.LightGray),
                    BorderThickness = new Thickness(1, 1, 1, 1)
                };


                stackPanelComment.Children.Add(tbForComment);
                stackPanelComment.Children.Add(border);

                // Runs when the column is not full and has room for at least one reply.
                if (!coloumisFull && leftHeight > CommentHeight)
                {
                    StackPanel spForDiscuss = new StackPanel();

                    //第二页继续添加
                    if (this.CurrentIndex > 0)
                    {
                        // When continuing from a stored index, every remaining reply is appended
                        // to the current column without a height check, and then CurrentIndex is
                        // reset.
                        for (int n = CurrentIndex; n < ListForDiscuss.Count; n++)
                        {
                            currentHeight = currentHeight + CommentHeight;
                            leftHeight = AllHeight - currentHeight;

                            (Content.Children[currentColum] as StackPanel).Children.Add(AddDiscuss(ListForDiscuss[n]));
                        }
                        CurrentIndex = 0;
                        return;
                    }


                    // On a first pass, replies collect in spForDiscuss while at least
                    // CommentHeight px remain, and each one costs CommentHeight.
                    foreach (var item in ListForDiscuss)
                    {
                        if (!coloumisFull && leftHeight >= CommentHeight)
                        {
                            currentHeight = currentHeight + CommentHeight;
                            leftHeight = AllHeight - currentHeight;

                            spForDiscuss.Children.Add(AddDiscuss(item));
                        }
                        else if (CurrentIndex == 0)
                        {
                            // The first reply that does not fit is stored as the resume index.
                            // Example: leftHeight 300 with CommentHeight 87 fits three replies
                            // (300, 213, 126, 39 left), and index 3 is stored. The title and the
                            // gathered replies are attached, the column is marked full, and
                            // CommentList continues with the rest.
                            this.CurrentIndex = ListForDiscuss.IndexOf(item);
                            if (currentCommentPage == currentColum)
                            {
                                stackPanelComment.Children.Add(spForDiscuss);
                                (Content.Children[currentColum] as StackPanel).Children.Add(stackPanelComment);
                                currentCommentPage = 0;
                            }

                            coloumisFull = true;
                            if (CommentList != null)
                                CommentList();
                            break;
                        }
                    }
                }
                else
                {
                    // With no room and replies to show, a new column is opened (Coloum and
                    // currentColum end up equal), currentCommentPage follows it, and the method
                    // retries. With no replies, the title alone goes into the current column.
                    if (ListForDiscuss.Count > 0)
                    {
                        StackPanel stackPanel1 = new StackPanel();
                        stackPanel1.Margin = new Thickness(15);
                        stackPanel1.HorizontalAlignment = HorizontalAlignment.Left;
                        stackPanel1.VerticalAlignment = VerticalAlignment.Top;

                        Content.Children.Add(stackPanel1);
                        coloumisFull = false;
                        currentHeight = 0;
                        leftHeight = AllHeight - currentHeight;

                        Coloum++;
                        currentColum = Coloum;
                        currentCommentPage++;

                        if (Comments != null)
                            Comments(comNum);
                    }
                    else
                    {
                        (Content.Children[currentColum] as StackPanel).Children.Add(stackPanelComment);
                    }
                }


            };

            // Places replies that did not fit earlier, opening new columns as needed, or lays out
            // the latest page when nothing is pending.
            CommentList = () =>
            {
                if (!coloumisFull && leftHeight > CommentHeight && ListForDiscuss.Count > 0)
                {
                    //第二页继续添加
                    if (this.CurrentIndex > 0)
                    {
                        for (int n = CurrentIndex; n < ListForDiscuss.Count; n++)
                        {

                            // Height is added before the fit test. A reply that fails the test is
                            // stored in CurrentIndex, and the recursive call takes the no-room
                            // branch to open a column and resume from that index.
                            currentHeight = currentHeight + CommentHeight;
                            leftHeight = AllHeight - currentHeight;

                            btnColoum = currentColum;
                            if (leftHeight > CommentHeight && !coloumisFull)
                            {
                                (Content.Children[currentColum] as StackPanel).Children.Add(AddDiscuss(ListForDiscuss[n]));
                            }
                            else
                            {
                                this.CurrentIndex = ListForDiscuss.IndexOf(ListForDiscuss[n]);
                                coloumisFull = true;
                                if (CommentList != null)
                                    CommentList();
                                break;
                            }

                        }

                        // Reached after all pending replies are placed, or after the recursive
                        // call has finished them, so nothing is pending afterwards.
                        CurrentIndex = 0;
                        return;
                    }

                    // With nothing pending and more than 11 replies loaded, only the last ten are
                    // laid out. For example, 20 loaded replies give indices 10 to 19. Those that
                    // do not fit are handed on like the pending ones.
                    if (ListForDiscuss.Count > 11)
                    {
                        for (int m = this.ListForDiscuss.Count - 10; m < ListForDiscuss.Count; m++)
                        {
                            currentHeight = currentHeight + CommentHeight;
                            leftHeight = AllHeight - currentHeight;

                            if (!coloumisFull && leftHeight > CommentHeight)
                            {
                                (Content.Children[currentColum] as StackPanel).Children.Add(AddDiscuss(ListForDiscuss[m]));
                            }
                            else
                            {
                                if (CurrentIndex == 0)
                                {
                                    this.CurrentIndex = ListForDiscuss.IndexOf(ListForDiscuss[m]);
                                    coloumisFull = true;
                                    if (CommentList != null)
                                        CommentList();
                                    break;
                                }
                            }

                        }
                    }
                }
                else
                {
                    // Nothing is pending and there is still room, so there is nothing to do.
                    // Otherwise a new column is opened and the method runs again in it.
                    if (CurrentIndex == 0 && leftHeight >= CommentHeight)
                    {
                        return;
                    }

                    StackPanel stackPanel1 = new StackPanel();
                    stackPanel1.Margin = new Thickness(15);
                    stackPanel1.HorizontalAlignment = HorizontalAlignment.Left;
                    stackPanel1.VerticalAlignment = VerticalAlignment.Top;

                    Content.Children.Add(stackPanel1);
                    coloumisFull = false;

                    Coloum++;
                    currentColum++;

                    currentHeight = 0;
                    leftHeight = AllHeight - currentHeight;

                    if (CommentList != null)
                        CommentList();

                }
            };


        }

        /// <summary>
        /// Builds one reply block 500 wide: a row with avatar, name and time, and floor number,
        /// then the rich reply body and a divider.
        /// </summary>
        private StackPanel AddDiscuss(DtaComtResult item)
        {
            StackPanel sp = new StackPanel()
            {
                Width = 500
            };

            Grid grid = new Grid();
            CircleImage circleImage = new CircleImage();

            StackPanel stackForName = new StackPanel();
            TextBlock txtFloor = new TextBlock();

            // The avatar and floor columns size to their content, and the name column takes the
            // remaining width.
            grid.ColumnDefinitions.Add(new ColumnDefinition()
            {
                Width = GridLength.Auto
            });
            grid.ColumnDefinitions.Add(new ColumnDefinition()
            {
                Width = new GridLength(1, GridUnitType.Star)
            });
            grid.ColumnDefinitions.Add(new ColumnDefinition()
            {
                Width = GridLength.Auto
            });

            Grid.SetColumn(circleImage, 0);
            Grid.SetColumn(stackForName, 1);
            Grid.SetColumn(txtFloor, 2);


            circleImage.UserImage = item.face;
            circleImage.Height = 65;
            circleImage.Width = 65;
            circleImage.Margin = new Thickness(0, 10, 10, 20);

            stackForName.VerticalAlignment = VerticalAlignment.Center;
            TextBlock txtName = new TextBlock();
            ResourceDictionary rd = new ResourceDictionary();
            // The shared style dictionary is merged into the page resources when the foreground
            // key is not found there.
            if (!this.Resources.Contains("AppTextForeground"))
            {
                rd = Application.LoadComponent(new Uri("/Resources/StyleForCommon.xaml", UriKind.Relative)) as ResourceDictionary;
                this.Resources.MergedDictionaries.Add(rd);
            }

            txtName.Foreground = this.Resources["AppTextForeground"] as SolidColorBrush;
            txtName.FontSize = 18;
            txtName.Text = item.username;
            txtName.Foreground = new SolidColorBrush(Colors.Black);

            TextBlock txtAddtime = new TextBlock();

            txtAddtime.FontSize = 16;
            txtAddtime.Margin = new Thickness(0, 10, 0, 0);
            txtAddtime.Foreground = new SolidColorBrush(Color.FromArgb(255, 124, 124, 124));
            txtAddtime.Text = item.addtime;

            txtFloor.Margin = new Thickness(0, 0, 20, 0);
            txtFloor.HorizontalAlignment = HorizontalAlignment.Right;
            txtFloor.VerticalAlignment = VerticalAlignment.Center;
            txtFloor.FontSize = 16;
            txtFloor.Foreground = new SolidColorBrush(Color.FromArgb(255, 129, 173, 93));

            // The floor label is the floor value followed by the floor suffix, for example "12"
            // then "楼".
            txtFloor.Inlines.Add(new Run()
            {
                Text = item.floor
            });

            txtFloor.Inlines.Add(new Run()
            {
                Text = "楼"
            });

            RichContentPostBox rcp = new RichContentPostBox();
            // Caps the reply body at 75 px high.
            rcp.MaxHeight = 75;
            rcp.RichContent = item.content;

            Border border = new Border()
            {
                BorderBrush = new SolidColorBrush(Colors.LightGray),
                BorderThickness = new Thickness(1),
                Margin = new Thickness(0, 10, 0, 10),
            };

            stackForName.Children.Add(txtName);
            stackForName.Children.Add(txtAddtime);
            grid.Children.Add(circleImage);
            grid.Children.Add(stackForName);
            grid.Children.Add(txtFloor);

            sp.Children.Add(grid);
            sp.Children.Add(rcp);
            sp.Children.Add(border);

            return sp;
        }

        /// <summary>
        /// Loads the next reply page when the horizontal offset comes within 10 px of the right
        /// end. For example, with ScrollableWidth 3000 this happens past offset 2990. Repeated
        /// events during one request are absorbed by the isLoad guard in GetDiscuss.
        /// </summary>
        private async void scrollBar_ValueChanged(object sender, ScrollChangedEventArgs e)
        {
            ScrollViewer scrollViewer = sender as ScrollViewer;
            if (e.HorizontalOffset > (scrollViewer.ScrollableWidth - 10))
            {
                if(this.nextPage <= totalPages)
                await GetDiscuss();
            }
        }


        /// <summary>
        /// Sends a report for the post id stored in the constructor and shows the server's message
        /// in a maximized modal toast window. A network exception shows a fixed error toast
        /// instead.
        /// </summary>
        private async void RepeatArcicle()
        {
            try
            {
                string result = await HttpHelp.GetString("http://winapi.forum.example/V2discuss/report?discuss_id=" + PublicStatic.NowArticleDetails.id);

                if (ExpandForCheck.IsNotNullOrEmpty(result))
                {
                    HttpResult httpResult = ExpandForConvert.Deserialize<HttpResult>(result);

                    if (httpResult != null)
                    {
                        new ToastWindowForDesktop(httpResult.msg, 2) { WindowState = WindowState.Maximized }.ShowDialog();
                    }
                }

            }
            catch
            {
                ToastHelp.ShowDesktopToast("网络连接出错，请稍后重试", 2);
            }
        }

        //横向滚动条 移动时阻止 listview 滚动
        private void SViewer_TouchDown(object sender, System.Windows.Input.TouchEventArgs e)
        {
            // Records where the touch started so the leave handler can measure the swipe.
            OldX = e.GetTouchPoint(SViewer).Position.X;
            OldY = e.GetTouchPoint(SViewer).Position.Y;
        }
        private void SViewer_TouchLeave(object sender, System.Windows.Input.TouchEventArgs e)
        {
            NewX = e.GetTouchPoint(SViewer).Position.X;
            NewY = e.GetTouchPoint(SViewer).Position.Y;
            // A swipe of at least 150 px sideways and at most 150 px vertically stops the reply
            // list from taking hits. For example, dx 200 and dy 40 count as horizontal, while dx
            // 30 and dy 200 restore hit testing. When both moves are large or both are small,
            // nothing changes.
            if (Math.Abs(OldX - NewX) >= 150 && Math.Abs(OldY - NewY) <= 150)
            {
                BBSListViewForDiscuss.IsHitTestVisible = false;
                DebugHelper.PrintMsgInConsole("SViewer Hor");
            }
            else if (Math.Abs(OldX - NewX) <= 150 && Math.Abs(OldY - NewY) >= 150)
            {
                BBSListViewForDiscuss.IsHitTestVisible = true;
                DebugHelper.PrintMsgInConsole("SViewer Ver");
            }
        }

        /// <summary>
        /// Dispatches on the clicked ImageButton's Name. Names not listed below are ignored.
        /// </summary>
        private async void BtnForOperation_Click(object sender, RoutedEventArgs e)
        {
            ImageButton ib = sender as ImageButton;
            if (ib != null)
            {
                switch (ib.Name)
                {

                    //加收藏
                    case "BtnForCollect":

                        // Collecting needs a login. Otherwise the login control is shown.
                        if (PublicStatic.NowCommonInfo.IsLogined)
                        {
                            try
                            {
                                string result = await HttpHelp.GetString("http://winapi.forum.example/V2discuss/discussFavorite?discuss_id=" + PublicStatic.NowArticleDetails.id);

                                if (ExpandForCheck.IsNotNullOrEmpty(result))
                                {
                                    HttpResult httpResult = ExpandForConvert.Deserialize<HttpResult>(result);
                                    // The same request is sent whether or not the post is already
                                    // collected, and the reply code picks the result. "1" shows
                                    // the collected icons, "97" the uncollected icons, "98" opens
                                    // login, and any other code shows the server message.
                                    if (httpResult.code == "1")
                                    {

                                        this.BtnForCollect.ToolTip = "已收藏";
                                        BtnForCollect.ImgPath = "pack://Application:,,,/Assets/ArticleDetail/1_2.png";
                                        BtnForCollect.MouseOverImgPath = "pack://Application:,,,/Assets/ArticleDetail/1_22.png";
                                        BtnForCollect.PressedImgPath = "pack://Application:,,,/Assets/ArticleDetail/1_222.png";
                                    }
                                    else if (httpResult.code == "97")
                                    {
                                        this.BtnForCollect.ToolTip = "收藏";
                                        BtnForCollect.ImgPath = "pack://Application:,,,/Assets/ArticleDetail/1.png";
                                        BtnForCollect.MouseOverImgPath = "pack://Application:,,,/Assets/ArticleDetail/1_1.png";
                                        BtnForCollect.PressedImgPath = "pack://Application:,,,/Assets/ArticleDetail/1_11.png";
                                    }
                                    else if (httpResult.code == "98")
                                    {
                                        PublicStatic.PadModeMainPage.InitLoginControl();
                                    }
                                    else
                                        ToastHelp.ShowDesktopToast(httpResult.msg, 2);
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

                    // 举报
                    case "BtnForReport":

                        // Reporting needs confirmation in a maximized dialog. Anything other than
                        // a true result returns without reporting.
                        DialogWithResultWindow dwr = new DialogWithResultWindow("举报", "确定举报吗？");
                        dwr.WindowState = WindowState.Maximized;

                        if (!dwr.ShowDialog().Value)
                            return;

                        // RepeatArcicle is async void and is not awaited, so the break runs before
                        // the request finishes.
                        RepeatArcicle();
                        break;

                    //评论
                    case "BtnForDiscuss":
                        if (PublicStatic.NowCommonInfo.IsLogined)
                        {
                            // The comment popup is modal. After a post, its GetCommentinfo
                            // delegate, set in the constructor, reloads replies from page 1.
                            CommentPopup vw = new CommentPopup();
                            vw.WindowState = WindowState.Maximized;
                            vw.ShowDialog();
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
