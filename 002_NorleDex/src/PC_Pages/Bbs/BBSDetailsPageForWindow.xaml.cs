/*
 * Shows one forum post with its likes and replies in a WPF page. On load it fetches the post, then
 * the people who liked it, then the first page of replies. Each is an HTTP GET whose JSON is
 * deserialized into a model and turned into controls or collection items. Replies are paged:
 * nextPage, totalPages, isLoad and isGetComment are shared by GetDiscuss, the scroll handler and
 * the comment-popup callback, and together they decide whether another page is requested. The
 * constructor stores the post id in PublicStatic.NowArticleDetails, which the like, favorite and
 * report requests read back, and the buttons update icons, counts or toasts from the server's
 * result code.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using NorleDex.Models;
using NorleDex.Common;
using NorleDex.Common.Expand;
using NorleDex.Common.Models;
using NorleDex.Common.Models.Bbs;
using System.Collections.ObjectModel;
using System.Net.Http;
using NorleDex.Controls;
using Windows.UI.Core;
using NorleDex.Expand;

namespace NorleDex.PC_Pages.Bbs
{
    /// <summary>
    /// BBSDetailsPageForWindw.xaml 的交互逻辑
    /// </summary>
    public partial class BBSDetailsPageForWindow : BasePage
    {
        /// <summary>
        /// Post id passed to the constructor and used in the detail, praise, reply and history
        /// request URLs.
        /// </summary>
        int id;
        /// <summary>
        /// Page count from the latest non-empty reply page. It stays 0 until one arrives, and the
        /// scroll handler treats 0 as not yet known.
        /// </summary>
        int totalPages;
        /// <summary>
        /// Guard against overlapping GetDiscuss calls. It is set before the request, and every path
        /// after that clears it again, including the catch.
        /// </summary>
        bool isLoad = false;
        /// <summary>
        /// False until a reply page with results has been added. While false, GetDiscuss shows
        /// BusyForGet, and the scroll handler may still fetch when totalPages is 0.
        /// </summary>
        bool isGetComment;
        /// <summary>
        /// Set while btn_Ding_Click waits for the server and cleared on both its normal and its
        /// exception path, so clicks in between are ignored.
        /// </summary>
        bool isLoadForDing = false;  //顶是否正在访问服务器
        /// <summary>
        /// 点赞人集合
        /// </summary>
        #region 数据对象
        BBSDetailsPraisePeopleDM _PrasiePeopleList;
        /// <summary>
        /// Latest deserialized praise response. The setter raises a change notification only when a
        /// different reference is assigned.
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
        /// Holds only the most recent reply page, because GetDiscuss replaces it on every call,
        /// while ListForDiscuss accumulates all pages.
        /// </summary>
        public BBSDetailsCommentDM _BBSDetailsCommentDM;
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
        /// Filled by GetPraisePeople with at most eight entries: up to seven users, plus an add.png
        /// placeholder when there are more than seven.
        /// </summary>
        ObservableCollection<DetailsUser> _PraiseList;
        public ObservableCollection<DetailsUser> PraiseList
        {
            get
            {
                return _PraiseList;
            }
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
        /// All loaded replies in page order. Only the CommentPopup callback clears it.
        /// </summary>
        ObservableCollection<DtaComtResult> _ListForDiscuss;
        public ObservableCollection<DtaComtResult> ListForDiscuss
        {
            get
            {
                return _ListForDiscuss;
            }
            set
            {
                if (_ListForDiscuss != value)
                {
                    _ListForDiscuss = value;
                    OnNotifyPropertyChanged("ListForDiscuss");
                }
            }
        }
        #endregion

        /// <summary>
        /// Page number GetDiscuss will request next. It starts at 1 and becomes the response's
        /// current page + 1, e.g. current 2 gives 3.
        /// </summary>
        int nextPage = 1;
        /// <summary>
        /// ms_id from the detail response, used to build the store page address in both download
        /// handlers. It is empty until GetDate succeeds.
        /// </summary>
        string MSID = string.Empty;
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="id"></param>
        public BBSDetailsPageForWindow(int id)
        {
            // Created before InitializeComponent and before DataContext is set, so the collections
            // and comment model are non-null when bindings and handlers first use them.
            ListForDiscuss = new ObservableCollection<DtaComtResult>();
            PraiseList = new ObservableCollection<DetailsUser>();
            BBSDetailsCommentDM = new BBSDetailsCommentDM();
            InitializeComponent();

            // Reconfigures the shared main page through its static BbsMainPage instance, so that
            // instance must already exist when this page is constructed.
            BbsMainPageForWindow.BbsMainPage.area_PostType.Visibility = Visibility.Collapsed;
            BbsMainPageForWindow.BbsMainPage.img_BackButton.Visibility = Visibility.Visible;
            BbsMainPageForWindow.BbsMainPage.TagPopup.Height = 80;
            BbsMainPageForWindow.BbsMainPage.BtnPost.Visibility = Visibility.Visible;
            BbsMainPageForWindow.BbsMainPage.BorderLine.Visibility = Visibility.Visible;
            this.id = id;
            // Like, report and favorite requests read the id from this shared object rather than
            // from the id field.
            PublicStatic.NowArticleDetails.id = id.ToString();
            this.Loaded += BBSDetailsPageForWindow_Loaded;
            this.Unloaded += BBSDetailsPageForWindow_Unloaded;
            // After a reply is posted, the paging state is reset and the list cleared so replies
            // reload from page 1. Clearing isLoad lets the reload run even if a scroll-triggered
            // load is still pending, and clearing isGetComment shows the spinner again.
            CommentPopup.GetCommentinfo = async () =>
            {
                isGetComment = false;
                isLoad = false;
                nextPage = 1;
                if (ListForDiscuss != null)
                {
                    ListForDiscuss.Clear();
                }
                await GetDiscuss();
            };
            // Bindings on this page resolve against the properties above and follow their change
            // notifications.
            this.DataContext = this;
        }

        /// <summary>
        /// A page that leaves stops following the main page's back-to-top; Loaded follows it again.
        /// </summary>
        private void BBSDetailsPageForWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            BbsMainPageForWindow.MoveToTop -= BBsMianListFroWindow_MoveToTop;
        }

        /// <summary>
        /// Runs in a fixed order: post body, then likes, then reply paging and the first reply
        /// page. An exception from GetDate or GetPraisePeople, which have no try/catch, stops the
        /// remaining steps.
        /// </summary>
        private async void BBSDetailsPageForWindow_Loaded(object sender, RoutedEventArgs e)
        {
            await GetDate();
            await GetPraisePeople();
            // The inner ScrollViewer is found by its template name, so this runs only after the
            // post and likes have loaded. A short post fits the view and raises no later scroll
            // event, so the first page of comments is loaded here.
            VisualHelp.FindVisualChildByName<ScrollViewer>(DocumentReaderForPost, "ScrollViewer").ScrollChanged += scrollviewer_ScrollChanged;
            await GetDiscuss();
            // Paired with the removal in the Unloaded handler.
            BbsMainPageForWindow.MoveToTop += BBsMianListFroWindow_MoveToTop;
            // Assigned rather than added, so the page that loaded last decides what the main
            // page's post action does: a post toast when logged in, otherwise the login window.
            BbsMainPageForWindow.PostPopup = () =>
            {
                if (PublicStatic.NowCommonInfo.IsLogined)
                {
                    ToastHelp.ShowDesktopPostToast();
                }
                else
                {
                    PublicStatic.DesktopModeMainPage.ShowUserLoginWindow();
                }
            };
        }
        /// <summary>
        /// 获取评论列表
        /// </summary>
        private async Task GetDiscuss()
        {
            try
            {
                // A call made while another load is running is dropped, not queued; the next
                // scroll event near the bottom tries again.
                if (isLoad)
                {
                    return;
                }
                isLoad = true;
                // The busy indicator appears only until the first page with results is in; later
                // pages load silently.
                if (!isGetComment)
                {
                    BusyForGet.Visibility = Visibility.Visible;
                }
                // Requests page nextPage for this post. Any exception from the request or from
                // deserialization goes to the catch below.
                string str = await HttpHelp.GetString(string.Format("http://api.forum.example/V2discuss/getReplyList?discuss_id={0}&&page={1}", id.ToString(), nextPage));
                if (str.IsNotNullOrEmpty())
                {
                    BBSDetailsCommentDM = str.Deserialize<BBSDetailsCommentDM>();
                    // A page with a null result ends this load: the spinner is hidden and the
                    // guard released, while nextPage, totalPages and isGetComment stay unchanged.
                    if (BBSDetailsCommentDM.data.result == null)
                    {
                        BusyForGet.Visibility = Visibility.Collapsed;
                        isLoad = false;
                        return;
                    }
                    // The count, nextPage and totalPages are set inside the loop, so an empty
                    // result array leaves them unchanged. Example: current 1 and totalPages 3 give
                    // nextPage 2, and scrolling keeps loading until nextPage is 4.
                    foreach (var item in BBSDetailsCommentDM.data.result)
                    {
                        ListForDiscuss.Add(item);
                        DiscussCount.Text = BBSDetailsCommentDM.data.reply_count.ToString(); ;
                        nextPage = BBSDetailsCommentDM.data.page.current + 1;
                        totalPages = BBSDetailsCommentDM.data.page.totalPages;
                    }
                    if (!isGetComment)
                    {
                        BusyForGet.Visibility = Visibility.Collapsed;
                    }
                    // After the first non-empty page, GetDiscuss no longer shows the spinner until
                    // the CommentPopup callback clears this flag.
                    isGetComment = true;
                    isLoad = false;
                }
                else
                {
                    // An empty response only releases the guard, so the next scroll near the
                    // bottom requests the same page again.
                    isLoad = false;
                }
            }
            catch (Exception)
            {
                // Network, parse or null-data failures all end here: the guard is released, the
                // spinner hidden and an error toast shown.
                isLoad = false;
                BusyForGet.Visibility = Visibility.Collapsed;
                ToastHelp.ShowDesktopToast("网络连接出错，请稍后重试", 2);
            }
        }

        /// <summary>
        /// Builds one reply block: avatar, name and time, floor label, rich content and a divider,
        /// then appends it to ParagraphForDiscuss.
        /// </summary>
        private void AddDiscuss(DtaComtResult item)
        {
            StackPanel stack1 = new StackPanel();
            stack1.Width = 770;
            Grid Gridbg = new Grid();
            CircleImage Img = new CircleImage();
            StackPanel stack = new StackPanel();

            TextBlock Floor = new TextBlock() { };
            // Three columns: auto width for the avatar, star width for the name/time stack, auto
            // width for the floor label.
            Gridbg.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            Gridbg.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            Gridbg.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            Grid.SetColumn(Img, 0);
            Grid.SetColumn(stack, 1);
            Grid.SetColumn(Floor, 2);

            Img.UserImage = item.face;
            Img.Height = 50;
            Img.Width = 50;
            Img.Margin = new Thickness(0, 10, 10, 20);
            stack.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            TextBlock UserName = new TextBlock();
            ResourceDictionary dictionary = new ResourceDictionary();
            // StyleForCommon.xaml is merged into the page resources when the key is not found, so
            // the brush lookup below can resolve AppTextForeground.
            if (!Resources.Contains("AppTextForeground"))
            {
                dictionary = Application.LoadComponent(new Uri("/Resources/StyleForCommon.xaml", UriKind.Relative)) as ResourceDictionary;
                Resources.MergedDictionaries.Add(dictionary);
            }
            UserName.Foreground = Resources["AppTextForeground"] as SolidColorBrush;
            UserName.FontSize = 15;
            UserName.Text = item.username;
            TextBlock AddTime = new TextBlock();
            AddTime.FontSize = 16;
            AddTime.Foreground = new SolidColorBrush(Colors.Gray);
            AddTime.Text = item.addtime;
            Floor.Margin = new Thickness(0, 0, 20, 0);
            Floor.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
            Floor.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            Floor.FontSize = 16;
            Floor.Foreground = new SolidColorBrush(Color.FromArgb(255, 129, 173, 93));
            // The floor number and the "楼" suffix are added as two runs in the same TextBlock.
            Floor.Inlines.Add(new Run { Text = item.floor });
            Floor.Inlines.Add(new Run { Text = "楼" });
            RichContentPostBox RCPbox = new RichContentPostBox();
            RCPbox.RichContent = item.content;
            Border Splitline = new Border()
            {
                BorderBrush = new SolidColorBrush(Colors.LightGray),
                BorderThickness = new Thickness(1),
                Margin = new Thickness(0, 10, 0, 10)
            };
            stack.Children.Add(UserName);
            stack.Children.Add(AddTime);
            Gridbg.Children.Add(Img);
            Gridbg.Children.Add(stack);

            Gridbg.Children.Add(Floor);
            stack1.Children.Add(Gridbg);
            stack1.Children.Add(RCPbox);
            stack1.Children.Add(Splitline);
            // InlineCollection.Add(UIElement) wraps the panel in an InlineUIContainer so it can
            // sit inside the paragraph.
            ParagraphForDiscuss.Inlines.Add(stack1);
        }

        /// <summary>
        /// 点赞人员加载
        /// </summary>
        /// <returns></returns>
        private async Task GetPraisePeople()
        {
            // No try/catch here, so request or parse exceptions propagate to the caller: the
            // Loaded handler, or btn_Ding_Click, which catches them.
            string str = await HttpHelp.GetString(string.Format("http://api.forum.example/V2discuss/getPraise?discuss_id={0}", id.ToString()));
            if (str.IsNotNullOrEmpty())
            {
                PrasiePeopleList = str.Deserialize<BBSDetailsPraisePeopleDM>();
                if (PrasiePeopleList.data != null)
                {
                    // Cleared before refilling, so a refresh after a like replaces the avatars
                    // instead of appending to them.
                    PraiseList.Clear();
                    if (PrasiePeopleList.data.user != null)
                    {
                        // Example: 10 users give the first 7 plus the add.png placeholder, 8
                        // entries. Exactly 7 users give all 7 and no placeholder.
                        if (PrasiePeopleList.data.user.Count > 7)
                        {
                            for (int i = 0; i < 7; i++)
                            {
                                PraiseList.Add(PrasiePeopleList.data.user[i]);
                            }
                            PraiseList.Add(new DetailsUser() { face = "pack://Application:,,,/Assets/ArticleDetail/add.png" }); ;
                        }
                        else
                        {
                            for (int i = 0; i < PrasiePeopleList.data.user.Count; i++)
                            {
                                PraiseList.Add(PrasiePeopleList.data.user[i]);
                            }
                        }
                    }

                    // These server counts overwrite the +1 that btn_Ding_Click shows before it
                    // calls this method.
                    BtnForDingCount.Text = PrasiePeopleList.data.all_praise_count.ToString();
                    DingCount.Text = PrasiePeopleList.data.user_praise_count.ToString();
                }
            }
        }
        /// <summary>
        /// 加载文章详情
        /// </summary>
        /// <returns></returns>
        private async Task GetDate()
        {
            // No try/catch, so failures propagate to the Loaded handler and skip the later load
            // steps.
            string str = await HttpHelp.GetString(string.Format("http://api.forum.example/V2discuss/detail?discuss_id={0}", id.ToString()));
            if (str.IsNotNullOrEmpty())
            {
                //反序列化成BBS论坛详情对象
                BBSDetailsContentDM content = str.Deserialize<BBSDetailsContentDM>();
                MSID = content.ms_id;
                // Only is_favorite == 1 switches the collect button to its favorited images and
                // tooltip; any other value keeps the button's initial state.
                if (content.is_favorite == 1)
                {
                    BtnForCollect.ToolTip = "已收藏";
                    BtnForCollect.ImgPath = "pack://Application:,,,/Assets/ArticleDetail/1_2.png";
                    BtnForCollect.MouseOverImgPath = "pack://Application:,,,/Assets/ArticleDetailWindow/1_22.png";
                    BtnForCollect.PressedImgPath = "pack://Application:,,,/Assets/ArticleDetail/1_222.png";
                }
                // The resource code picks both the source label and the icon file
                // Assets/Icons/{resource}.png.
                FromText.Text = switchTxt(content.resource);
                FromImg.Source = new Uri("pack://Application:,,,/Assets/Icons/" + content.resource + ".png").ToBitmapImage(); ;
                InitArticleContent(content);
            }
        }
        /// <summary>
        /// Maps 1 and 2 to their labels; 0 and every other value get the same label as 0.
        /// </summary>
        private string switchTxt(int i)
        {
            switch (i)
            {
                case 0:
                    return "来自网页";
                case 1:
                    return "来自手机";
                case 2:
                    return "来自平板";
                default:
                    return "来自网页";
            }
        }

        /// <summary>
        /// Same login check as the PostPopup delegate: a post toast when logged in, the login
        /// window otherwise.
        /// </summary>
        private void BbsMainPageForWindow_CommnetPostEvent(object sender, EventArgs e)
        {
            if (PublicStatic.NowCommonInfo.IsLogined)
            {
                ToastHelp.ShowDesktopPostToast();
            }
            else
            {
                PublicStatic.DesktopModeMainPage.ShowUserLoginWindow();
            }
        }


        /// <summary>
        /// 返回论坛顶部
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BBsMianListFroWindow_MoveToTop(object sender, EventArgs e)
        {
            // The inner ScrollViewer is looked up again on each call. The null check covers a
            // template that has not yet been applied.
            ScrollViewer scroll = VisualHelp.FindVisualChildByName<ScrollViewer>(DocumentReaderForPost, "ScrollViewer");
            if (scroll != null)
            {
                scroll.ScrollToTop();
            }
        }

        /// <summary>
        /// 滚动条下滚到尾部时加载更多评论
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void scrollviewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            ScrollViewer scrollViewer = sender as ScrollViewer;
            // Loads when within 10 px of the end. Example: ScrollableHeight 1000 triggers at
            // offset 995 but not at 990. When content fits, ScrollableHeight is 0 and any scroll
            // event passes.
            if (e.VerticalOffset > scrollViewer.ScrollableHeight - 10)
            {
                // Known page count: keep fetching while nextPage ≤ totalPages, e.g. totalPages 3
                // stops once nextPage is 4.
                if (totalPages != 0 && nextPage <= totalPages)
                {
                    await GetDiscuss();
                }
                // No page count yet and nothing shown: the first page is retried, as after an
                // empty or null-result response.
                if (totalPages == 0 && !isGetComment)
                {
                    await GetDiscuss();
                }
            }
        }

        /// <summary>
        /// 顶的点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void btn_Ding_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (isLoadForDing)
                {
                    return;
                }
                isLoadForDing = true;
                // Uses the shared id string stored by the constructor.
                string str = await HttpHelp.GetString("http://api.forum.example/V2discuss/addPraise?discuss_id=" + PublicStatic.NowArticleDetails.id);
                if (str.IsNotNullOrEmpty())
                {
                    HttpResult result = str.Deserialize<HttpResult>();
                    if (result != null)
                    {
                        if (result.code == "1")
                        {
                            // Shows the new total at once; the following GetPraisePeople call
                            // replaces it with the server's counts. int.Parse throws if the text
                            // is not a number, and the catch below handles that.
                            BtnForDingCount.Text = (int.Parse(BtnForDingCount.Text) + 1).ToString();
                            await GetPraisePeople();
                            ToastHelp.ShowDesktopToast(result.msg, 2);
                        }
                        else if (result.code == "96")
                        {
                            // Code "96" shows its message with the pad-style toast; other
                            // non-success codes use the desktop toast.
                            ToastHelp.ShowPadToast(result.msg, 2);
                        }
                        else
                        {
                            ToastHelp.ShowDesktopToast(result.msg, 2);
                        }
                    }
                }
                // Reached on every non-exception path, including an empty response or a null
                // result, so the next click is accepted.
                isLoadForDing = false;
            }
            catch (Exception)
            {
                isLoadForDing = false;
                ToastHelp.ShowDesktopToast("网络连接出错，请稍后重试", 2);
            }
        }

        /// <summary>
        /// 跳转到windows商店
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void btn_Down_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens the store page for MSID through the shell, then records a download history
                // entry for this post. If Process.Start throws, the history request is skipped,
                // and the empty catch hides either failure.
                System.Diagnostics.Process.Start(new ProcessStartInfo(string.Format("http://apps.microsoft.com/windows/zh-cn/app/{0}", MSID)) { UseShellExecute = true });
                //记录下载历史
                await HttpHelp.GetString(string.Format("http://api.forum.example/history/add?id={0}", id.ToString()));
            }
            catch { }
        }
        /// <summary>
        /// 举报请求
        /// </summary>
        private async void RepeatArcicle()
        {
            try
            {
                // Called from BtnForReport only after the user confirms. Only the server's message
                // is shown, whatever its code.
                string str = await HttpHelp.GetString("http://api.forum.example/V2discuss/report?discuss_id=" + PublicStatic.NowArticleDetails.id);
                if (str.IsNotNullOrEmpty())
                {
                    HttpResult result = str.Deserialize<HttpResult>();
                    if (result != null)
                    {
                        ToastHelp.ShowDesktopToast(result.msg, 2);
                    }
                }
            }
            catch
            {
                ToastHelp.ShowDesktopToast("网络连接出错，请稍后重试", 2);
            }
        }
        /// <summary>
        /// 下载应用
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void Download_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Same behavior as btn_Down_Click: open the store page, then record history, with
                // failures silently ignored.
                System.Diagnostics.Process.Start(new ProcessStartInfo(string.Format("http://apps.microsoft.com/windows/zh-cn/app/{0}", MSID)) { UseShellExecute = true });
                await HttpHelp.GetString(string.Format("http://api.forum.example/history/add?id={0}", id.ToString()));
            }
            catch { }
        }

        private void PublishComment_OnBtnForPublishClick(object sender, PublishComment.CommentControlEventArgs e)
        {

        }

        private void btn_Share_Click(object sender, RoutedEventArgs e)
        {
            // Logged-in users get the PostCommentPopup; ShowDialog blocks until it closes. Others
            // see a login prompt toast.
            if (PublicStatic.NowCommonInfo.IsLogined)
            {
                PostCommentPopup popup = new PostCommentPopup();

                popup.ShowDialog();
            }
            else
            {
                ToastHelp.ShowPadToast("请先登录", 2);
            }
        }
        #region 文章显示
        /// <summary>
        /// 文章显示
        /// </summary>
        /// <param name="article"></param>
        private void InitArticleContent(BBSDetailsContentDM article)
        {
            // The author header is filled only when a username is present; otherwise it keeps its
            // initial content.
            if (article.username.IsNotNullOrEmpty())
            {
                ImgUserFace.UserImage = article.face;
                TxtUserName.Text = article.username;
                TxtUserAddTime.Text = article.addtime;
            }
            // A leading line break before the title or first content item.
            LineBreak lineBreak = new LineBreak();
            ParagraphForArticle.Inlines.Add(lineBreak);
            if (article.title != null)
            {
                // Title row: a 5 px colored left border beside the title text, 500 wide, placed in
                // the paragraph through an InlineUIContainer.
                StackPanel stackpanel = new StackPanel
                {
                    Orientation = System.Windows.Controls.Orientation.Horizontal,
                    Margin = new Thickness(0, 0, 0, 20),
                    Width = 500
                };
                Border border1 = new Border { BorderBrush = new SolidColorBrush(Color.FromArgb(255, 81, 210, 182)), BorderThickness = new Thickness(5, 0, 0, 0) };
                TextBlock textBlock1 = new TextBlock
                {
                    FontSize = 16,
                    Foreground = new SolidColorBrush(Colors.Black),
                    Text = article.title,
                    Margin = new Thickness(10, 0, 0, 0)
                };
                stackpanel.Children.Add(border1);
                stackpanel.Children.Add(textBlock1);
                InlineUIContainer container = new InlineUIContainer();
                container.Child = stackpanel;
                ParagraphForArticle.Inlines.Add(container);
            }
            // Content items are rendered in order by type: "string", "app_link", "em" or "image".
            // Items of any other type are skipped.
            foreach (var item in article.content)
            {
                if (item.type == "string")
                {
                    // Lone line breaks and empty strings are dropped. Inside text, line breaks,
                    // asterisks and "&nbsp;" become spaces.
                    if (!item.str.Equals("\r\n") && !string.IsNullOrEmpty(item.str))
                    {
                        item.str = item.str.Replace("\r\n", " ").Replace("*", " ").Replace("&nbsp;", " ");
                        TextBlock text = new TextBlock()
                        {
                            TextWrapping = TextWrapping.WrapWithOverflow,
                            LineHeight = 24,
                            FontFamily = new FontFamily("微软雅黑"),
                            FontSize = 16,
                            Foreground = new SolidColorBrush(Color.FromArgb(255, 125, 125, 125))
                        };
                        // The surrounding line breaks put a blank line above and below each text
                        // block.
                        text.Text = "\r\n" + item.str + "\r\n";
                        ParagraphForArticle.Inlines.Add(text);
                    }
                }
                else if (item.type == "app_link")
                {
                    StackPanel stack = new StackPanel();
                    stack.Orientation = Orientation.Horizontal;
                    // The string is split at the first "|--|": the left part is the label, the
                    // right part the target. A string without the separator makes Substring throw,
                    // and that exception propagates out through GetDate.
                    string s1 = item.str.Substring(0, item.str.IndexOf("|--|"));
                    // Length is total minus separator index minus 4, i.e. everything after the
                    // separator. Example: "ab|--|cd" has index 2, start 6, length 8-2-4 = 2,
                    // giving "cd".
                    string s2 = item.str.Substring(item.str.IndexOf("|--|") + 4, item.str.Length - item.str.IndexOf("|--|") - 4);
                    TextBlock hyperlinkString = new TextBlock()
                    {
                        Background = new SolidColorBrush(Colors.Transparent),
                        TextWrapping = TextWrapping.WrapWithOverflow,
                        LineHeight = 24,
                        FontFamily = new FontFamily("微软雅黑"),
                        FontSize = 16,
                        Foreground = new SolidColorBrush(Color.FromArgb(255, 125, 125, 125))
                    };
                    hyperlinkString.Text = s1 + ":";
                    TextBlock hyperlinkTxt = new TextBlock()
                    {
                        Background = new SolidColorBrush(Colors.Transparent),
                        TextWrapping = TextWrapping.WrapWithOverflow,
                        LineHeight = 24,
                        FontFamily = new FontFamily("微软雅黑"),
                        FontSize = 16,
                        Foreground = new SolidColorBrush(Color.FromArgb(255, 116, 168, 61))
                    };
                    hyperlinkTxt.Text = s2 + "\r\n";
                    // Tag keeps the bare target without the trailing line break;
                    // Texthy_MouseLeftButtonDown reads it.
                    hyperlinkTxt.Tag = s2;
                    hyperlinkTxt.MouseLeftButtonDown += Texthy_MouseLeftButtonDown;
                    stack.Children.Add(hyperlinkString);
                    stack.Children.Add(hyperlinkTxt);
                    ParagraphForArticle.Inlines.Add(stack);
                }
                else if (item.type == "em")
                {
                    InlineUIContainer container = new InlineUIContainer();
                    Image image = new Image()
                    {
                        HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                        VerticalAlignment = System.Windows.VerticalAlignment.Center,
                        Margin = new Thickness(0, 10, 0, 10)
                    };
                    image.Height = 25;
                    image.Width = 25;
                    image.Stretch = Stretch.Fill;
                    // Emoticon: a fixed 25×25 image loaded from Assets/Em/{str}.png.
                    image.Source = new BitmapImage(new Uri("pack://application:,,,/Assets/Em/" + item.str + ".png", UriKind.RelativeOrAbsolute));
                    container.Child = image;
                    ParagraphForArticle.Inlines.Add(container);
                }
                else if (item.type == "image")
                {
                    InlineUIContainer container = new InlineUIContainer();
                    Image image = new Image()
                    {
                        Margin = new Thickness(0, 10, 0, 10)
                    };
                    // Images wider than 500 are scaled to width 500 with the aspect ratio kept.
                    // Example: 1000×600 becomes 500×300, and 400×300 stays as is. If either size
                    // is missing, a 500×375 box with Uniform stretch is used.
                    if (item.width != null && item.height != null)
                    {
                        if (item.width > 500)
                        {
                            image.Width = 500;
                            image.Height = (double)item.height / ((double)item.width / 500);
                        }
                        else
                        {
                            image.Width = (double)item.width;
                            image.Height = (double)item.height;
                        }
                    }
                    else
                    {
                        image.Height = 375;
                        image.Width = 500;
                    }
                    image.Stretch = Stretch.Uniform;
                    image.Source = item.img.ToUri().ToBitmapImage();
                    container.Child = image;
                    ParagraphForArticle.Inlines.Add(container);
                }
            }
        }
        /// <summary>
        /// 打开超链接
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Texthy_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Tag was set to the app_link target when the text was created.
            string link = (sender as TextBlock).Tag.ToString();
            Uri linkUri;
            // Only absolute http, https or ms-windows-store addresses are opened through the
            // shell; any other value is ignored.
            if (Uri.TryCreate(link, UriKind.Absolute, out linkUri)
                && (linkUri.Scheme == Uri.UriSchemeHttp || linkUri.Scheme == Uri.UriSchemeHttps || linkUri.Scheme == "ms-windows-store"))
            {
                Process.Start(new ProcessStartInfo(link) { UseShellExecute = true });
            }
            // Marked handled whether or not anything was opened, so the click does not bubble to
            // parent elements.
            e.Handled = true;
        }

        #endregion
        #region 点击事件
        /// <summary>
        /// 论坛详情各种点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void BtnForOperation_Click(object sender, RoutedEventArgs e)
        {
            // Actions are dispatched on the ImageButton's Name; any other sender type, or an
            // unknown name, does nothing.
            ImageButton ii = sender as ImageButton;
            if (ii != null)
            {
                switch (ii.Name)
                {
                    case "BtnForCollect":
                        // Favoriting requires login; otherwise the login window is shown without a
                        // request.
                        if (PublicStatic.NowCommonInfo.IsLogined)
                        {
                            //收藏
                            try
                            {
                                string str = await HttpHelp.GetString("http://api.forum.example/V2discuss/discussFavorite?discuss_id=" + PublicStatic.NowArticleDetails.id);
                                if (str.IsNotNullOrEmpty())
                                {
                                    HttpResult result = str.Deserialize<HttpResult>();
                                    // The server toggles the favorite: "1" shows the favorited
                                    // images, "97" the plain ones, "98" opens the login window
                                    // only in Desktop mode, and other codes toast the message. A
                                    // null result throws and ends in the catch below.
                                    if (result.code == "1")
                                    {
                                        BtnForCollect.ToolTip = "已收藏";
                                        BtnForCollect.ImgPath = "pack://Application:,,,/Assets/ArticleDetail/1_2.png";
                                        BtnForCollect.MouseOverImgPath = "pack://Application:,,,/Assets/ArticleDetailWindow/1_22.png";
                                        BtnForCollect.PressedImgPath = "pack://Application:,,,/Assets/ArticleDetail/1_222.png";
                                    }
                                    else if (result.code == "97")
                                    {
                                        BtnForCollect.ToolTip = "收藏";
                                        BtnForCollect.ImgPath = "pack://Application:,,,/Assets/ArticleDetail/1.png";
                                        BtnForCollect.MouseOverImgPath = "pack://Application:,,,/Assets/ArticleDetailWindow/1_1.png";
                                        BtnForCollect.PressedImgPath = "pack://Application:,,,/Assets/ArticleDetail/1_11.png";
                                    }
                                    else if (result.code == "98")
                                    {
                                        if (PublicStatic.CurrentAppMode == AppMode.Desktop)
                                        {
                                            PublicStatic.DesktopModeMainPage.ShowUserLoginWindow();
                                        }
                                    }
                                    else
                                    {
                                        ToastHelp.ShowDesktopToast(result.msg, 2);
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
                            PublicStatic.DesktopModeMainPage.ShowUserLoginWindow();
                        }
                        break;
                    case "BtnForReport":
                        //举报
                        DialogWithResultWindow dialogWithResultWindow = new DialogWithResultWindow("举报", "确定举报吗？");
                        // ShowDialog returns true only on confirmation. RepeatArcicle is async
                        // void and is not awaited, so the handler returns while the report request
                        // runs.
                        if (dialogWithResultWindow.ShowDialog() == true)
                        {
                            RepeatArcicle();
                        }
                        break;
                    case "BtnForDiscuss":
                        //评论
                        if (PublicStatic.NowCommonInfo.IsLogined)
                        {
                            // Replying also requires login; the reply toast is shown only to
                            // logged-in users.
                            ToastHelp.ShowDesktopReplyToast();
                        }
                        else
                        {
                            PublicStatic.DesktopModeMainPage.ShowUserLoginWindow();
                        }
                        break;
                    default:
                        break;
                }
            }
        }
        #endregion
    }
}
