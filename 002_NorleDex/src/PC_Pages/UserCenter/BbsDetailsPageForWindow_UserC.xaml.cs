/*
 * Shows one forum post with its replies and praise list inside the user-center window, and handles
 * the post's praise, favorite, report, reply, share and navigation buttons. The constructor stores
 * the post id in the shared PublicStatic.NowArticleDetails and registers a refresh callback on
 * CommentPopup. The Loaded handler then fetches the post body (GetDate, which fills
 * ParagraphForArticle through InitArticleContent), then the praise list, and hooks the reader's
 * ScrollViewer before loading the first page of replies. Replies are paged: GetDiscuss requests
 * page nextPage and appends each reply to ParagraphForDiscuss through AddDiscuss, and scrolling
 * near the bottom requests the next page. The flags isLoad and isLoadForDing stop a second request
 * from starting while one is in flight.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Threading.Tasks;
using System.Collections.ObjectModel;

using NorleDex.Common.Models.Bbs;
using NorleDex.Common.Models;
using NorleDex.Models;
using NorleDex.Common;
using NorleDex.Common.Expand;
using NorleDex.Expand;
using NorleDex.PC_Pages.Bbs;
using NorleDex.WindowViews.UserCenter;

namespace NorleDex.PC_Pages.UserCenter
{
    public partial class BBSDetailsPageForWindow_UserC : BasePage
    {
        /// <summary>
        /// Post id given to the constructor. It is used in the detail, reply, praise-list and
        /// history queries.
        /// </summary>
        private int id;
        /// <summary>
        /// Page count from the last reply response. Zero means no page count is known yet, either
        /// before the first response or after the comment callback resets it.
        /// </summary>
        private int totalPages;
        /// <summary>
        /// Re-entry guard for GetDiscuss. Every exit path of GetDiscuss clears it again, so scroll
        /// events that arrive during a request are dropped rather than queued.
        /// </summary>
        private bool isLoad;
        /// <summary>
        /// Becomes true once a reply response has been handled. Until then GetDiscuss shows the
        /// busy indicator, and the scroll handler may retry page 1 while totalPages is still 0.
        /// </summary>
        private bool isGetComment;
        /// <summary>
        /// Re-entry guard for btn_Ding_Click, so repeated clicks don't send overlapping praise
        /// requests.
        /// </summary>
        private bool isLoadForDing;
        private BBSDetailsPraisePeopleDM _PrasiePeopleList;
        /// <summary>
        /// Bound property; the setter raises a change notification only when a different instance
        /// is assigned.
        /// </summary>
        public BBSDetailsPraisePeopleDM PrasiePeopleList
        {
            get
            {
                return this._PrasiePeopleList;
            }
            set
            {
                if (this._PrasiePeopleList != value)
                {
                    this._PrasiePeopleList = value;
                    this.OnNotifyPropertyChanged("PrasiePeopleList");
                }
            }
        }
        /// <summary>
        /// Holds only the most recently received reply page, because GetDiscuss replaces it on each
        /// call. The replies already shown live in ParagraphForDiscuss, not here.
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
        private ObservableCollection<DetailsUser> _PraiseList;
        /// <summary>
        /// Bound praise collection. GetPraisePeople clears and refills this same instance instead
        /// of assigning a new one.
        /// </summary>
        public ObservableCollection<DetailsUser> PraiseList
        {
            get
            {
                return this._PraiseList;
            }
            set
            {
                if (this._PraiseList != value)
                {
                    this._PraiseList = value;
                    this.OnNotifyPropertyChanged("PraiseLis");
                }
            }
        }

        /// <summary>
        /// PraiseList and BBSDetailsCommentDM are created before InitializeComponent, so they
        /// already exist when the markup is loaded. The id is also written to
        /// PublicStatic.NowArticleDetails.id, which the praise, favorite and report handlers read
        /// instead of the id field.
        /// </summary>
        public BBSDetailsPageForWindow_UserC(int id)
        {
            this.PraiseList = new ObservableCollection<DetailsUser>();
            this.BBSDetailsCommentDM = new BBSDetailsCommentDM();
            this.InitializeComponent();
            this.id = id;
            PublicStatic.NowArticleDetails.id = id.ToString();
            this.Loaded += new
                System.Windows.RoutedEventHandler(
                   BBSDetailsPageForWindow_Loaded);

            // After a comment is posted through CommentPopup, the paging state goes back to its
            // start, the shown replies are cleared and page 1 is loaded again. The praise list is
            // refreshed as well.
            NorleDex.Controls.CommentPopup.GetCommentinfo = async () =>
               {
                   // Resetting isGetComment makes GetDiscuss show the busy indicator again and
                   // lets the scroll handler treat the replies as not yet loaded.
                   isGetComment = false;
                   nextPage = 1;
                   totalPages = 0;

                   // The model can exist with no data filled in, so result is cleared only when
                   // data is present.
                   if (BBSDetailsCommentDM.data != null)
                   {
                       BBSDetailsCommentDM.data.result.Clear();
                   }
                   // AddDiscuss appends to this paragraph, so without clearing it the reloaded
                   // page 1 would be added after the old replies.
                   ParagraphForDiscuss.Inlines.Clear();
                   await GetDiscuss();
                   await GetPraisePeople();
               };
            // GetCategory is async void and is not awaited, so the constructor returns while the
            // category request is still running.
            GetCategory();
        }
        /// <summary>
        /// Fetches the post categories and stores them in the shared PublicStatic.PostCategory;
        /// this page does not read that value itself.
        /// </summary>
        private async void GetCategory()
        {
            var s = await HttpHelp.GetString("http://api.forum.example/V2discuss/pulishCategory");
            // A null or empty response leaves PostCategory as it was.
            if (s.IsNotNullOrEmpty())
            {
                PublicStatic.PostCategory =
                    s.Deserialize<ObservableCollection<ItemForBbsType>>();
            }
        }
        /// <summary>
        /// One-based number of the next reply page to request. After each response it is set to
        /// page.current + 1.
        /// </summary>
        int nextPage = 1;
        /// <summary>
        /// Read by btn_Down_Click to build the store link.
        /// </summary>
        private string MSID = string.Empty;
        /// <summary>
        /// The steps run in order: post body, then praise list, then the scroll hook, then the
        /// first reply page. Each step is awaited before the next one starts.
        /// </summary>
        private async void BBSDetailsPageForWindow_Loaded(object sender, RoutedEventArgs e)
        {
            await GetDate();
            await GetPraisePeople();
            // The reader's inner ScrollViewer is found by name in its visual tree; its
            // ScrollChanged event drives reply paging.
            VisualHelp.FindVisualChildByName<ScrollViewer>(
                  this.DocumentReaderForPost, "ScrollViewer").ScrollChanged
                  +=
               new ScrollChangedEventHandler(scrollviewer_ScrollChanged);
            // A short post fits the view and raises no later scroll event, so the first page of
            // replies is loaded here.
            await GetDiscuss();
            // Subscribes to a static event on BbsMainPageForWindow, so the main page's move-to-top
            // request scrolls this reader.
            BbsMainPageForWindow.MoveToTop +=
                BBsMianListFroWindow_MoveToTop;
        }

        /// <summary>
        /// If the user is logged in, the post toast opens; otherwise the login window opens.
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
        /// The ScrollViewer lookup can return nothing, so it is checked before scrolling.
        /// </summary>
        private void BBsMianListFroWindow_MoveToTop(object sender, EventArgs e)
        {
            var scroll = VisualHelp.FindVisualChildByName<ScrollViewer>(
                  this.DocumentReaderForPost, "ScrollViewer");
            if (scroll != null)
            {
                scroll.ScrollToTop();
            }
        }

        /// <summary>
        /// A page load fires when the offset is within 10 px of the bottom, e.g. ScrollableHeight
        /// 1000 and offset 995 (995 &gt; 990). Content shorter than the view has ScrollableHeight
        /// 0, so any scroll change counts as reaching the bottom (0 &gt; -10).
        /// </summary>
        private async void scrollviewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            ScrollViewer scroll = sender as ScrollViewer;
            if (e.VerticalOffset > (scroll.ScrollableHeight - 10))//scrollViewer最底部边  
            {
                // Loads while pages remain: after page 2 of 3, nextPage 3 <= 3 loads again; after
                // page 3, nextPage 4 > 3 stops.
                if (totalPages != 0 && nextPage <= totalPages)
                {
                    await GetDiscuss();
                }
                // No page count is known yet and no response has been handled, so page 1 is tried
                // again.
                if (totalPages == 0 && !isGetComment)
                {
                    await GetDiscuss();
                }
            }
        }
        /// <summary>
        /// Requests page nextPage of the replies, replaces BBSDetailsCommentDM with the response,
        /// appends each reply, and updates the reply count and paging state.
        /// </summary>
        private async Task GetDiscuss()
        {
            try
            {
                // A call made while a request is running returns at once and does nothing.
                if (isLoad)
                {
                    return;
                }
                isLoad = true;
                if (!isGetComment)
                {
                    // The busy indicator is shown only for a first load; later pages are appended
                    // without it.
                    BusyForGet.Visibility = System.Windows.Visibility.Visible;
                }
                var json =
                    await HttpHelp.GetString(string.Format("http://api.forum.example/V2discuss/getReplyList?discuss_id={0}&&page={1}",
                        id.ToString(), nextPage));
                if (json.IsNotNullOrEmpty())
                {
                    this.BBSDetailsCommentDM = json.Deserialize<BBSDetailsCommentDM>();

                    // No result list means nothing is appended. Because isGetComment stays false,
                    // a later bottom scroll asks for the same page again. If data itself is null,
                    // this access throws and the catch block handles it.
                    if (BBSDetailsCommentDM.data.result == null)
                    {
                        BusyForGet.Visibility = System.Windows.Visibility.Collapsed;
                        isLoad = false;
                        return;
                    }
                    foreach (var item in BBSDetailsCommentDM.data.result)
                    {
                        // Awaiting the DispatcherOperation waits for each reply's block to be
                        // added before the next one, so replies appear in response order.
                        await Dispatcher.BeginInvoke(new Action(() =>
                         {
                           AddDiscuss(item);
                         }), null);
                       // These values come from the same response on every pass, so after the loop
                       // nextPage is page.current + 1. With an empty result list they are not
                       // touched, and since isGetComment still becomes true, a totalPages of 0
                       // then stops further scroll loads.
                       DiscussCount.Text = BBSDetailsCommentDM.data.reply_count.ToString();
                       nextPage = BBSDetailsCommentDM.data.page.current + 1;
                       totalPages = BBSDetailsCommentDM.data.page.totalPages;
                    }
                    if (!isGetComment)
                    {
                        BusyForGet.Visibility = System.Windows.Visibility.Collapsed;
                    }
                    // Marks that a first response has been handled, which turns off the busy
                    // indicator for later loads.
                    isGetComment = true;
                    isLoad = false;
                }
                else
                {
                    // A null or empty response only releases the guard; the paging state stays the
                    // same.
                    isLoad = false;
                }
            }
            catch (Exception)
            {
                // Any failure, including a deserialization error, releases the guard, hides the
                // busy indicator and shows the network error toast. The paging state is unchanged,
                // so the next bottom scroll requests the same page again.
                isLoad = false;
                BusyForGet.Visibility = System.Windows.Visibility.Collapsed;
                ToastHelp.ShowDesktopToast("网络连接出错，请稍后重试", 2);
            }
        }
        /// <summary>
        /// Builds one reply block 770 px wide and adds it to ParagraphForDiscuss. The block holds a
        /// three-column grid (avatar in an auto column, name and time in a star column, floor label
        /// in an auto column), then the rich content, then a light-gray 1 px border that separates
        /// it from the next reply.
        /// </summary>
        private void AddDiscuss(DtaComtResult item)
        {
            StackPanel spParent = new StackPanel();
            spParent.Width = 770;
            Grid gd = new Grid();
            NorleDex.Controls.CircleImage cirImgFace =
                new NorleDex.Controls.CircleImage();
            StackPanel spUserInfo = new StackPanel();
            TextBlock txtTime = new TextBlock();
            gd.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            gd.ColumnDefinitions.Add(new ColumnDefinition()
            { Width = new GridLength(1, GridUnitType.Star) });
            gd.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            Grid.SetColumn(cirImgFace, 0);
            Grid.SetColumn(spUserInfo, 1);
            Grid.SetColumn(txtTime, 2);
            cirImgFace.UserImage = item.face;
            cirImgFace.Height = 50;
            cirImgFace.Width = 50;
            cirImgFace.Margin = new Thickness(0, 10, 10, 20);
            spUserInfo.VerticalAlignment = VerticalAlignment.Center;
            TextBlock txtUserName = new TextBlock();
            ResourceDictionary rd = new ResourceDictionary();
            // If the page resources lack AppTextForeground, the common style dictionary is loaded
            // and merged before the brush is read below.
            if (!this.Resources.Contains("AppTextForeground"))
            {
                rd = Application.LoadComponent(new Uri("/Resources/StyleForCommon.xaml",
                    UriKind.Relative)) as ResourceDictionary;
                this.Resources.MergedDictionaries.Add(rd);
            }
            // The `as` cast yields null when the resource is not a SolidColorBrush.
            txtUserName.Foreground = this.Resources["AppTextForeground"] as SolidColorBrush;
            txtUserName.FontSize = 15;
            txtUserName.Text = item.username;
            // Second line under the user name, showing the reply's add time; txtTime in column 2
            // holds the floor label.
            TextBlock txtTime2 = new TextBlock();
            txtTime2.FontSize = 16;
            txtTime2.Foreground = new SolidColorBrush(Colors.Gray);
            txtTime2.Text = item.addtime;

            txtTime.Margin = new Thickness(0, 0, 20, 0);
            txtTime.HorizontalAlignment = HorizontalAlignment.Right;
            txtTime.VerticalAlignment = VerticalAlignment.Center;
            txtTime.FontSize = 16;
            txtTime.Foreground = new SolidColorBrush(Color.FromArgb(255, 129, 173, 93));
            // The floor label is the floor value followed by a fixed suffix run.
            txtTime.Inlines.Add(new Run() { Text = item.floor });
            txtTime.Inlines.Add(new Run() { Text = "楼" });
            NorleDex.Controls.RichContentPostBox bb = new NorleDex.Controls.RichContentPostBox();
            // The reply body is rendered by RichContentPostBox from item.content.
            bb.RichContent = item.content;

            Border bd = new Border();
            bd.BorderBrush= new SolidColorBrush(Colors.LightGray);
            bd.BorderThickness = new Thickness(1);
            bd.Margin = new Thickness(0, 10, 0, 10);

            spUserInfo.Children.Add(txtUserName);
            spUserInfo.Children.Add(txtTime2);
            gd.Children.Add(cirImgFace);
            gd.Children.Add(spUserInfo);
            gd.Children.Add(txtTime);
            spParent.Children.Add(gd);
            spParent.Children.Add(bb);
            spParent.Children.Add(bd);
            // InlineCollection.Add(UIElement) wraps the panel in an InlineUIContainer, so it flows
            // inside the document paragraph.
            ParagraphForDiscuss.Inlines.Add(spParent);
        }
        /// <summary>
        /// Fetches the praise list and shows at most seven users. With more than seven, an extra
        /// entry that has only the add icon as its face is appended: 10 users give 7 + 1 = 8 items,
        /// while exactly 7 users give 7 items and no extra entry.
        /// </summary>
        private async Task GetPraisePeople()
        {
            var json =
                await HttpHelp.GetString(string.Format("http://api.forum.example/V2discuss/getPraise?discuss_id={0}", id.ToString()));
            if (json.IsNotNullOrEmpty())
            {
                this.PrasiePeopleList =
                    json.Deserialize<BBSDetailsPraisePeopleDM>();
                // When data is null, PraiseList and both count texts keep their previous values.
                if (PrasiePeopleList.data != null)
                {
                    PraiseList.Clear();
                    if (PrasiePeopleList.data.user != null)
                    {
                        if (PrasiePeopleList.data.user.Count > 7)
                        {
                            for (int i = 0; i < 7; i++)
                            {
                                PraiseList.Add(PrasiePeopleList.data.user[i]);
                            }
                            PraiseList.Add(new DetailsUser
                            {
                                face =
                                "pack://Application:,,,/Assets/ArticleDetail/add.png"
                            });
                        }
                        else
                        {
                            for (int i = 0; i < PrasiePeopleList.data.user.Count; i++)
                            {
                                PraiseList.Add(PrasiePeopleList.data.user[i]);
                            }
                        }
                    }
                    // all_praise_count goes to the praise button's count and user_praise_count
                    // goes to DingCount.
                    BtnForDingCount.Text =
                        PrasiePeopleList.
                        data.all_praise_count.ToString();
                    DingCount.Text = PrasiePeopleList.data.user_praise_count.ToString();
                }
            }

        }
        /// <summary>
        /// Loads the post detail. It sets the favorite look when is_favorite is 1, fills the source
        /// label and icon, then builds the body. A null or empty response, or a null article,
        /// leaves the page unchanged.
        /// </summary>
        private async Task GetDate()
        {

            var json =
                await HttpHelp.GetString(string.Format("http://api.forum.example/V2discuss/detail?discuss_id={0}",
                    id.ToString()));
            if (json.IsNotNullOrEmpty())
            {
                var article = json.Deserialize<BBSDetailsContentDM>();
                if (article != null)
                {
                    // Any value other than 1 keeps the button as the markup defines it.
                    if (article.is_favorite == 1)
                    {
                        BtnForCollect.ToolTip = "已收藏";
                        BtnForCollect.Background =
                            new ImageBrush(new BitmapImage(
                                 new Uri("pack://Application:,,,/Assets/ArticleDetail/1_11.png", UriKind.RelativeOrAbsolute)));
                    }
                    FromText.Text = switchTxt(article.resource);
                    // The icon path is built from the raw resource number, e.g. resource 1 gives
                    // Icons/1.png, even for values that switchTxt maps to its default label.
                    FromImg.Source =
                        new Uri(string.Format
                           ("pack://Application:,,,/Assets/Icons/{0}.png", 
                           article.resource)).ToBitmapImage();
                    InitArticleContent(article);
                }
            }
        }

        /// <summary>
        /// Maps 0, 1 and 2 to their source labels; any other value gets the same label as 0.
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
                default: return "来自网页";
            }
        }
        /// <summary>
        /// Fills ParagraphForArticle. The author header is set only when the username is non-empty,
        /// then a line break is added, then the title row (a 5 px colored left border beside the
        /// title text) when the title is not null. After that each content segment is added by
        /// type: "string", "em" or "image"; segments of any other type add nothing.
        /// </summary>
        private void InitArticleContent(BBSDetailsContentDM article)
        {
            if (article.username.IsNotNullOrEmpty())
            {
                ImgUserFace.UserImage = article.face;
                TxtUserName.Text = article.username;
                TxtUserAddTime.Text = article.addtime;
            }
            LineBreak lb = new LineBreak();
            ParagraphForArticle.Inlines.Add(lb);
            if (article.title != null)
            {
                StackPanel stackPanel = new StackPanel();
                stackPanel.Orientation = Orientation.Horizontal;
                stackPanel.Margin = new Thickness(0, 0, 0, 20);

                Border border = new Border();
                border.BorderBrush = new SolidColorBrush(Color.FromArgb(255, 81, 210, 182));
                border.BorderThickness = new Thickness(5, 0, 0, 0);

                TextBlock textBlockTitle = new TextBlock();
                textBlockTitle.FontSize = 16;
                textBlockTitle.Foreground = new SolidColorBrush(Colors.Black);
                textBlockTitle.Text = article.title;
                textBlockTitle.Margin = new Thickness(10, 0, 0, 0);

                stackPanel.Children.Add(border);
                stackPanel.Children.Add(textBlockTitle);

                InlineUIContainer inlinContainer = new InlineUIContainer();
                inlinContainer.Child = stackPanel;
                ParagraphForArticle.Inlines.Add(inlinContainer);
            }
            foreach (var item in article.content)
            {

                if (item.type == "string")
                {
                    // A segment that is only a line break is skipped entirely.
                    if (!item.str.Equals("\r\n"))
                    {
                        // Existing line breaks are doubled first. The breaks that the "*" and
                        // "&nbsp;" replacements insert afterwards are therefore not doubled again.
                        item.str = item.str.Replace("\r\n", "\r\n\r\n");
                        // Example: "a\r\nb*c&nbsp;d" becomes "a\r\n\r\nb*c&nbsp;d", then
                        // "a\r\n\r\nb\r\n\r\nc&nbsp;d", then "a\r\n\r\nb\r\n\r\nc\r\nd". The
                        // segment's str is overwritten in place.
                        item.str = item.str.Replace("*", "\r\n\r\n");
                        item.str = item.str.Replace("&nbsp;", "\r\n");

                        Run tempRun = new Run();
                        tempRun.FontFamily = new FontFamily("微软雅黑");
                        // Each text segment is framed by one extra line break before and after.
                        tempRun.Text = "\r\n" + item.str + "\r\n";

                        ParagraphForArticle.Inlines.Add(tempRun);
                    }
                }
                else if (item.type == "em")
                {
                    // An "em" segment becomes a 25x25 image from the Em asset folder, named by the
                    // segment's str.
                    var InlineUIContainer = new InlineUIContainer();

                    var image = new Image();
                    image.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
                    image.VerticalAlignment = VerticalAlignment.Center;
                    image.Height = 25;
                    image.Width = 25;
                    image.Margin = new System.Windows.Thickness(0, 10, 0, 10);
                    image.Stretch = Stretch.Fill;

                    string imgpath = string.Format("pack://application:,,,/Assets/Em/{0}.png",
                        item.str);
                    image.Source = new BitmapImage(new Uri(imgpath, UriKind.RelativeOrAbsolute));
                    InlineUIContainer.Child = image;

                    ParagraphForArticle.Inlines.Add(InlineUIContainer);
                }
                else if (item.type == "image")
                {
                    InlineUIContainer ic = new InlineUIContainer();
                    Image img = new Image();
                    img.Margin = new Thickness(0, 10, 0, 10);
                    // Both width and height must be present to size the image from the data.
                    if (item.width != null && item.height != null)
                    {
                        // Wider images are scaled to 500 px wide, with height divided by the same
                        // factor: 1000x600 gives width/500 = 2, so the result is 500x300.
                        if (item.width > 500)
                        {
                            img.Width = 500;
                            img.Height = item.height.Value / (item.width.Value / 500);
                        }
                        else
                        {
                            img.Width = item.width.Value;
                            img.Height = item.height.Value;
                        }
                    }
                    else
                    {
                        // Without dimensions, a 500x375 box is used.
                        img.Height = 375;
                        img.Width = 500;
                    }
                    // Uniform keeps the picture's aspect ratio inside the chosen box.
                    img.Stretch = Stretch.Uniform;
                    img.Source = item.img.ToUri().ToBitmapImage();
                    ic.Child = img;
                    ParagraphForArticle.Inlines.Add(ic);
                }
            }

        }


        /// <summary>
        /// Sends a praise request for the shared post id. On code "1" the shown count is raised by
        /// one and the praise list is reloaded, which rewrites the count from the server value;
        /// code "96" uses the pad toast, and every other code uses the desktop toast.
        /// </summary>
        private async void btn_Ding_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (isLoadForDing)
                {
                    return;
                }
                isLoadForDing = true;
                var json = await HttpHelp.GetString("http://api.forum.example/V2discuss/addPraise?discuss_id=" + PublicStatic.NowArticleDetails.id);
                if (json.IsNotNullOrEmpty())
                {
                    var result = json.Deserialize<HttpResult>();
                    if (result != null)
                    {
                        if (result.code == "1")
                        {
                            // int.Parse throws if the count text is not a number; the catch block
                            // then releases the guard.
                            BtnForDingCount.Text = (int.Parse(BtnForDingCount.Text) + 1).ToString();
                            await GetPraisePeople();
                            ToastHelp.ShowDesktopToast(result.msg, 2);
                        }
                        else if (result.code == "96")
                        {
                            ToastHelp.ShowPadToast(result.msg, 2);
                        }
                        else
                        {
                            ToastHelp.ShowDesktopToast(result.msg, 2);
                        }
                    }
                }
                // The guard is released on every path, including the silent catch below.
                isLoadForDing = false;
            }
            catch
            {
                isLoadForDing = false;
            }
        }

        /// <summary>
        /// Opens the store page for MSID through the shell, then sends a history request for this
        /// post. Any exception from either step is swallowed.
        /// </summary>
        private async void btn_Down_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(
                    string.Format("http://apps.microsoft.com/windows/zh-cn/app/{0}",
                    this.MSID)) { UseShellExecute = true });
                await HttpHelp.GetString(string.Format("http://api.forum.example/history/add?id={0}", id.ToString()));
            }
            catch
            {
            }
        }

        /// <summary>
        /// Goes back in the static user-center frame; does nothing when there is no back entry.
        /// </summary>
        private void img_BackButton_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (UserCenterPageForWindow.UserCenterFrame.NavigationService.CanGoBack)
            {
                UserCenterPageForWindow.UserCenterFrame.NavigationService.GoBack();
            }
        }

        /// <summary>
        /// Opens PostCommentPopup as a modal dialog for a logged-in user; otherwise shows a
        /// login-required toast.
        /// </summary>
        private void btn_Share_Click(object sender, RoutedEventArgs e)
        {
            if (PublicStatic.NowCommonInfo.IsLogined)
            {
                var p = new Controls.PostCommentPopup();
                p.ShowDialog();
            }
            else
            {
                ToastHelp.ShowPadToast("请先登录", 2);
            }
        }

        /// <summary>
        /// Acts on the clicked ImageButton's Name. Senders that are not ImageButtons, and unknown
        /// names, do nothing.
        /// </summary>
        private async void BtnForOperation_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as NorleDex.Controls.ImageButton;
            if (btn != null)
            {
                switch (btn.Name)
                {
                    case "BtnForCollect":
                        // Code "1" switches the button to the favorited tooltip and icon set, and
                        // "97" switches it back to the plain set. Code "98" opens the login window
                        // only in Desktop mode. A null deserialized result throws here and ends in
                        // the network error toast.
                        if (PublicStatic.NowCommonInfo.IsLogined)
                        {
                            try
                            {
                                var json = await HttpHelp.GetString(
                                    "http://api.forum.example/V2discuss/discussFavorite?discuss_id=" + PublicStatic.NowArticleDetails.id);
                                if (json.IsNotNullOrEmpty())
                                {
                                    var result = json.Deserialize<HttpResult>();
                                    if (result.code == "1")
                                    {
                                        BtnForCollect.ToolTip = "已收藏";
                                        BtnForCollect.ImgPath =
                                            "pack://Application:,,,/Assets/ArticleDetail/1_2.png";
                                        BtnForCollect.MouseOverImgPath =
                                            "pack://Application:,,,/Assets/ArticleDetailWindow/1_22.png";
                                        BtnForCollect.PressedImgPath =
                                             "pack://Application:,,,/Assets/ArticleDetail/1_222.png";
                                        
                                    }
                                    else if (result.code == "97")
                                    {
                                        BtnForCollect.ToolTip = "收藏";
                                        BtnForCollect.ImgPath =
                                           "pack://Application:,,,/Assets/ArticleDetail/1.png";
                                        BtnForCollect.MouseOverImgPath =
                                            "pack://Application:,,,/Assets/ArticleDetailWindow/1_1.png";
                                        BtnForCollect.PressedImgPath =
                                             "pack://Application:,,,/Assets/ArticleDetail/1_11.png";
                                      
                                    }
                                    else if (result.code == "98")
                                    {
                                        if (PublicStatic.CurrentAppMode ==
                                            AppMode.Desktop)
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
                        var result2 = new Controls.DialogWithResultWindow("举报", "确定举报吗？");
                        // ShowDialog returns a nullable bool; anything but true ends the handler
                        // without reporting.
                        if (!(result2.ShowDialog().Value))
                        {
                            return;
                        }
                        // RepeatArcicle is async void and is not awaited, so the click handler
                        // returns before the report finishes.
                        RepeatArcicle();
                        break;
                    case "BtnForDiscuss":
                        // Logged-in users get the reply toast; others get the login window.
                        if (PublicStatic.NowCommonInfo.IsLogined)
                        {
                            ToastHelp.
                                ShowDesktopReplyToast();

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
        /// <summary>
        /// Sends a report for the shared post id and shows the server message; a failure shows the
        /// network error toast.
        /// </summary>
        private async void RepeatArcicle()
        {
            try
            {
                var json = await HttpHelp.GetString("http://api.forum.example/V2discuss/report?discuss_id=" + PublicStatic.NowArticleDetails.id);
                if (json.IsNotNullOrEmpty())
                {
                    var result = json.Deserialize<HttpResult>();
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
        /// Same login check as BbsMainPageForWindow_CommnetPostEvent: a logged-in user gets the
        /// post toast, and anyone else gets the login window.
        /// </summary>
        private void BtnPost_Click(object sender, RoutedEventArgs e)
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
        /// Same scroll-to-top step as the MoveToTop handler, with the same null check on the
        /// lookup.
        /// </summary>
        private void BtnForMoveToTop_Click(object sender, RoutedEventArgs e)
        {
            var scroll = VisualHelp.FindVisualChildByName<ScrollViewer>(this.DocumentReaderForPost, "ScrollViewer");
            if (scroll != null)
            {
                scroll.ScrollToTop();
            }
        }
    }

}
