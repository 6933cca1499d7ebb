/*
 * Shows the detail page for one article. On first load it fetches the article for the id in
 * PublicStatic.NowSelectedArticleId and builds its title, text, emoticons and images into a
 * flow-document paragraph. It also fills the header, counters and top-user list. Comments are
 * fetched page by page into ListForDiscuss as the reader's scroll viewer nears the bottom, with
 * isLoad, nextPage and totalPages tracking the paging. GetData stores the detail in
 * PublicStatic.NowArticleDetails, and the download, favourite, report, share and ding handlers all
 * read it from there, so they rely on GetData having filled it first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using Windows.System;
using NorleDex.Common;
using NorleDex.Common.Expand;
using NorleDex.Common.Models;
using NorleDex.Common.Models.ArticleDetail;
using NorleDex.Controls;
using NorleDex.Expand;
using NorleDex.Models;
using NorleDex.WindowViews.UserCenter;

namespace NorleDex.WindowViews
{
    public partial class ArticleDetailPageForWindow : BasePage
    {
        /// <summary>
        /// Avatars of users who dinged the article. The setter raises change notification, so
        /// GetData can swap in a whole new collection and listeners see the replacement.
        /// </summary>
        private ObservableCollection<TopUsersModel> _listForTopUsers = new ObservableCollection<TopUsersModel>();
        public ObservableCollection<TopUsersModel> ListForTopUsers
        {
            get { return _listForTopUsers; }
            set { _listForTopUsers = value; OnNotifyPropertyChanged("ListForTopUsers"); }
        }

        private ObservableCollection<ContentModel> _listForContennt = new ObservableCollection<ContentModel>();
        public ObservableCollection<ContentModel> ListForContent
        {
            get { return _listForContennt; }
            set { _listForContennt = value; OnNotifyPropertyChanged("ListForContent"); }
        }

        private ObservableCollection<DiscussContent> _listForDiscuss = new ObservableCollection<DiscussContent>();
        public ObservableCollection<DiscussContent> ListForDiscuss
        {
            get { return _listForDiscuss; }
            set { _listForDiscuss = value; OnNotifyPropertyChanged("ListForDiscuss"); }
        }

        /// <summary>
        /// Re-entry guard for btn_Ding_Click: it is set before the request and cleared on every
        /// exit, so clicks made while a request is pending are dropped.
        /// </summary>
        private bool isLoadForDing;
        /// <summary>
        /// Re-entry guard for GetDiscuss, so that bursts of ScrollChanged events start at most one
        /// comment request at a time.
        /// </summary>
        private bool isLoad;
        /// <summary>
        /// Page number sent on the next comment request. It starts at 1, becomes the server's
        /// current page plus one after each page, and goes back to 1 after a comment is published.
        /// </summary>
        private int nextPage = 1;
        /// <summary>
        /// Stays 0 until a response with paging info arrives; the scroll handler treats 0 as
        /// "paging not known yet".
        /// </summary>
        private int totalPages;
        private string nowArticleId;
        /// <summary>
        /// Becomes true after the first non-empty comment response. It limits the busy indicator to
        /// the first load and blocks the scroll handler's no-paging fallback from fetching again.
        /// </summary>
        private bool isGetComment;
        /// <summary>
        /// Sets the shared page key and defers data loading to Loaded. The Navigated subscription
        /// is made only when the user-center frame already exists.
        /// </summary>
        public ArticleDetailPageForWindow()
        {
            InitializeComponent();
            PublicStatic.CurrentPageKey = "AppArticle";
            Loaded += ArticleDetailPageForWindow_Loaded;
            if (UserCenterPageForWindow.UserCenterFrame != null)
            {
                UserCenterPageForWindow.UserCenterFrame.NavigationService.Navigated +=
                    NavigationService_Navigated;
            }
        }

        /// <summary>
        /// Reveals the back button after any navigation of the user-center frame; this handler only
        /// ever shows it and never hides it.
        /// </summary>
        void NavigationService_Navigated(object sender, NavigationEventArgs e)
        {
            if (img_BackButton.Visibility == Visibility.Collapsed)
            {
                img_BackButton.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// The page argument is not used; construction is the same as the parameterless
        /// constructor.
        /// </summary>
        public ArticleDetailPageForWindow(AppRecommendMainPage page)
            : this()
        {

        }

        private async void ArticleDetailPageForWindow_Loaded(object sender, RoutedEventArgs e)
        {
            //文章只在第一次加载时获取，返回本页时保留已显示的内容
            this.Loaded -= ArticleDetailPageForWindow_Loaded;
            // The id is copied once, so later changes to the shared selection do not alter the
            // comment requests this page makes.
            nowArticleId = PublicStatic.NowSelectedArticleId;
            DebugHelper.PrintMsgInConsole(nowArticleId);
            // The MoveToTop and scroll subscriptions are made only after the article request
            // completes, so scroll paging cannot start while the article is still loading.
            await GetData();
            PublicStatic.MainPageForWindow.MoveToTop += MainPageForWindow_MoveToTop;
            // The scroll viewer is looked up by the name "ScrollViewer" inside the reader's visual
            // tree, which is in place once the page has loaded.
            VisualHelp.FindVisualChildByName<ScrollViewer>(DocumentReaderForArticle, "ScrollViewer").ScrollChanged += scrollviewer_ScrollChanged;
        }

        /// <summary>
        /// Example: with ScrollableHeight 2000, any VerticalOffset above 1990 counts as reaching
        /// the bottom. Both branches call GetDiscuss, whose isLoad guard drops calls that overlap a
        /// pending request.
        /// </summary>
        async void scrollviewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            var view = sender as ScrollViewer;
            if (e.VerticalOffset > view.ScrollableHeight - 10) //Scroll当前位置 + 一屏的高度 > Scroll的总高度 -10  加载下一页
            {
                // Known paging with pages left: e.g. after page 2 of 5, nextPage is 3 and 3 <= 5,
                // so page 3 is fetched; once nextPage is 6 nothing more loads.
                if (totalPages != 0 && nextPage <= totalPages)
                {
                    await GetDiscuss();
                }
                // No paging info has arrived yet and no successful response either, so the first
                // page is requested again.
                if (totalPages == 0 && isGetComment == false)
                {
                    await GetDiscuss();
                }
            }
        }

        /// <summary>
        /// 获取视图树中的滚动条
        /// </summary>
        /// <param name="parent">视图树父节点</param>
        /// <param name="name">滚动条名字，可取“ScrollBar”</param>
        /// <param name="type">方向，Orientation.Horizontal：横向，Orientation.Vertical：纵向</param>
        /// <returns>滚动条</returns>
        public static ScrollBar FindScrollBar(DependencyObject parent, string name, Orientation type)
        {
            // Depth-first search of the visual tree. Each child's runtime type name is compared by
            // its last dot-separated segment, so "System.Windows.Controls.Primitives.ScrollBar"
            // matches "ScrollBar". Any exception during the walk yields null.
            try
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
                {
                    var child = VisualTreeHelper.GetChild(parent, i);
                    var childType = child.GetType().ToString();
                    var child2 = childType.Split('.');
                    if (child2[child2.Count() - 1] == name)
                    {
                        var sc = child as ScrollBar;
                        // A name match with the wrong orientation is not returned; the search
                        // continues into that child's own children.
                        if (sc != null && sc.Orientation == type)
                            return sc;
                    }
                    var childOfChild = FindScrollBar(child, name, type);
                    if (childOfChild != null)
                        return childOfChild;
                }
                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Raised by the main page to scroll this article back to the top; if the scroll viewer is
        /// not found, nothing happens.
        /// </summary>
        void MainPageForWindow_MoveToTop(object sender, EventArgs e)
        {
            var scroll = VisualHelp.FindVisualChildByName<ScrollViewer>(DocumentReaderForArticle, "ScrollViewer");
            if (scroll != null)
            {
                scroll.ScrollToTop();
            }
        }

        private async Task GetDiscuss()
        {
            try
            {
                // The flag is set before the first await, so a second scroll event arriving during
                // the request returns here immediately.
                if (isLoad)
                {
                    return;
                }
                isLoad = true;
                // The busy indicator appears only until the first successful response; later pages
                // load without it.
                if (isGetComment == false)
                {
                    BusyForGet.Visibility = Visibility.Visible;
                }
                // Requests ten comments per page for the current article, using nextPage as the
                // page number.
                string str = await HttpHelp.GetString(string.Format("http://winapi.ixrelor.com/comment/getlist?id={0}&page={1}&page_size=10", nowArticleId, nextPage));
                if (str.IsNotNullOrEmpty())
                {
                    var model = str.Deserialize<JsonForDiscussContent>();
                    // Items are appended only when both items and page are present. A non-empty
                    // response without them still sets isGetComment below but leaves the paging
                    // unchanged.
                    if (model != null && model.items != null && model.page != null)
                    {
                        foreach (var item in model.items)
                        {
                            ListForDiscuss.Add(item);
                        }
                        DiscussCount.Text = model.page.totalRows.ToString();
                        // Example: a response with current 2 sets nextPage to 3, and totalPages is
                        // taken as sent.
                        nextPage = model.page.current + 1;
                        totalPages = model.page.totalPages;
                    }
                    if (isGetComment == false)
                    {
                        BusyForGet.Visibility = Visibility.Collapsed;
                    }
                    isGetComment = true;
                    isLoad = false;
                }
                else
                {
                    // An empty response leaves nextPage unchanged, so the next scroll to the
                    // bottom asks for the same page again.
                    isLoad = false;
                }
            }
            catch
            {
                // Clearing the flag on failure lets a later scroll retry the same page.
                isLoad = false;
            }
        }

        /// <summary>
        /// add a comment to the discussion
        /// </summary>
        /// <param name="item"></param>
        private void AddDiscuss(DiscussContent item)
        {
            var paradiscuss = new StackPanel();
            paradiscuss.Width = 770;
            var grid1 = new Grid();
            var img = new CircleImage();
            var sp = new StackPanel();
            var txtfloot = new TextBlock();
            grid1.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid1.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid1.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            Grid.SetColumn(img, 0);
            Grid.SetColumn(sp, 1);
            Grid.SetColumn(txtfloot, 2);

            img.UserImage = item.face;
            img.Height = 50;
            img.Width = 50;
            img.Margin = new Thickness(0, 10, 10, 20);

            sp.VerticalAlignment = System.Windows.VerticalAlignment.Center;

            var txtName = new TextBlock();
            var r = new ResourceDictionary();
            // The common style dictionary is loaded and merged only when the key is missing. After
            // the first merge the lookup finds the key, so later calls do not load it again.
            if (!this.Resources.Contains("AppTextForeground"))
            {
                r = Application.LoadComponent(new Uri("/Resources/StyleForCommon.xaml", UriKind.Relative)) as ResourceDictionary;
                Resources.MergedDictionaries.Add(r);
            }
            txtName.Foreground = this.Resources["AppTextForeground"] as SolidColorBrush;
            txtName.FontSize = 15;
            txtName.Text = item.username;


            var txtAddTime = new TextBlock();
            txtAddTime.FontSize = 16;
            txtAddTime.Foreground = new SolidColorBrush(Colors.Gray);
            txtAddTime.Text = item.addtime_date;

            txtfloot.Margin = new Thickness(0, 0, 20, 0);
            txtfloot.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
            txtfloot.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            txtfloot.FontSize = 16;
            txtfloot.Foreground = new SolidColorBrush(Color.FromArgb(255, 81, 210, 182));
            // The floor label is two runs: the floor number from the item, followed by a fixed
            // suffix.
            txtfloot.Inlines.Add(new Run { Text = item.floot });
            txtfloot.Inlines.Add(new Run { Text = "楼" });

            var ctx = new RichContentBox();
            ctx.RichContent = item.content;

            // The border has no child; with a 1px stroke and vertical margins it serves as the
            // line between comments.
            var b = new Border { BorderBrush = new SolidColorBrush(Colors.LightGray), BorderThickness = new Thickness(1), Margin = new Thickness(0, 10, 0, 10) };

            sp.Children.Add(txtName);
            sp.Children.Add(txtAddTime);

            grid1.Children.Add(img);
            grid1.Children.Add(sp);
            grid1.Children.Add(txtfloot);

            paradiscuss.Children.Add(grid1);
            paradiscuss.Children.Add(ctx);
            paradiscuss.Children.Add(b);
            ParagraphForDiscuss.Inlines.Add(paradiscuss);
        }
        /// <summary>
        /// get the detail of article
        /// </summary>
        /// <returns></returns>
        private async Task GetData()
        {
            try
            {
                // The reader is hidden and the busy indicator shown while the request runs. Both
                // are restored after a success, an empty response or an exception.
                DocumentReaderForArticle.Visibility = Visibility.Collapsed;
                BusyForGet.Visibility = Visibility.Visible;
                string str = await HttpHelp.GetString("http://winapi.ixrelor.com/article/detail?id=" + nowArticleId);
                if (str.IsNotNullOrEmpty())
                {
                    var model = str.Deserialize<JsonForArticleDetails>();
                    if (model != null && model.detail != null)
                    {
                        // Shared article detail; the report, ding, favourite and download handlers
                        // read its id and appinfo from PublicStatic.
                        PublicStatic.NowArticleDetails = model.detail;
                        // Only is_favorite 1 changes the collect button, to the collected tooltip
                        // and images; any other value keeps the button as declared.
                        if (model.detail.is_favorite == 1)
                        {
                            BtnForCollect.ToolTip = "已收藏";
                            BtnForCollect.ImgPath = "pack://Application:,,,/Assets/ArticleDetail/1_2.png";
                            BtnForCollect.MouseOverImgPath = "pack://Application:,,,/Assets/ArticleDetailWindow/1_22.png";
                            BtnForCollect.PressedImgPath = "pack://Application:,,,/Assets/ArticleDetail/1_222.png";
                        }
                        InitArticleContent(model.detail);
                        DingCount.Text = model.top_users_count.ToString();
                        BtnForDingCount.Text = model.detail.top_count;
                        // The app's id, logo, Store id and title are copied into the shared
                        // share-app object, which the share page can then read.
                        PublicStatic.NowSelectedShareApp.id = model.detail.appinfo.id;
                        PublicStatic.NowSelectedShareApp.logo = model.detail.appinfo.logo;
                        PublicStatic.NowSelectedShareApp.ms_id = model.detail.appinfo.ms_id;
                        PublicStatic.NowSelectedShareApp.title = model.detail.appinfo.title;
                        if (model.top_users != null)
                        {
                            ListForTopUsers.Clear();
                            // Example: with top_users_count 10, the first seven users are added,
                            // followed by a placeholder whose uid is "add", giving 8 entries. With
                            // 7 or fewer, the server's collection replaces the list through the
                            // notifying setter.
                            if (model.top_users_count > 7)
                            {
                                for (var i = 0; i < 7; i++)
                                {
                                    ListForTopUsers.Add(model.top_users[i]);
                                }
                                ListForTopUsers.Add(new TopUsersModel { face = "pack://Application:,,,/Assets/ArticleDetail/add.png", uid = "add" });

                            }
                            else
                            {
                                ListForTopUsers = model.top_users;
                            }
                        }
                    }
                }
                // Reached on both the success path and the empty-response path, so the reader is
                // always shown again.
                DocumentReaderForArticle.Visibility = Visibility.Visible;
                BusyForGet.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                DebugHelper.PrintMsgInConsole(ex.Message);
                DocumentReaderForArticle.Visibility = Visibility.Visible;
                BusyForGet.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The author header is filled only when a username is present. The paragraph then gets a
        /// line break and a title row (a 5px green left bar plus the 500-wide title text), followed
        /// by each content item by type; items of any other type add nothing.
        /// </summary>
        private void InitArticleContent(ArticleDetailModel article)
        {
            if (article.username.IsNotNullOrEmpty())
            {
                ImgUserFace.UserImage = article.face;
                TxtUserName.Text = article.username;
                TxtUserAddTime.Text = article.addtime;
            }
            ImgAppLogo.Source = ExpandForImageUri.ToBitmapImage(ExpandForConvert.ToUri(article.logo));
            TxtAppName.Text = article.appinfo.title;
            TxtAppDesc.Text = article.note;
            var lbk = new LineBreak();
            ParagraphForArticle.Inlines.Add(lbk);
            var stackPanelForTitle = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 0, 0, 20), Width = 500, };
            var bd = new Border { BorderBrush = new SolidColorBrush(Color.FromArgb(255, 116, 168, 61)), BorderThickness = new Thickness(5, 0, 0, 0) };
            var txt1 = new TextBlock { FontSize = 16, Foreground = new SolidColorBrush(Color.FromArgb(255, 28, 28, 28)), Text = article.title, Margin = new Thickness(10, 0, 0, 0) };
            stackPanelForTitle.Children.Add(bd);
            stackPanelForTitle.Children.Add(txt1);
            var inlineTitle = new InlineUIContainer();
            inlineTitle.Child = stackPanelForTitle;
            ParagraphForArticle.Inlines.Add(inlineTitle);
            foreach (var item in article.content)
            {
                if (item.type == "string")
                {
                    // Items that are exactly a CRLF are skipped. In other items, CRLF, asterisks
                    // and "&nbsp;" become spaces, so "a\r\nb*" becomes "a b ". The result is
                    // wrapped in CRLFs so each block sits on its own lines.
                    if (!item.str.Equals("\r\n"))
                    {
                        item.str = item.str.Replace("\r\n", " ").Replace("*", " ").Replace("&nbsp;", " ");
                        var txtContent = new TextBlock { TextWrapping = System.Windows.TextWrapping.WrapWithOverflow, LineHeight = 24, FontFamily = new FontFamily("微软雅黑"), FontSize = 16, Foreground = new SolidColorBrush(Color.FromArgb(255, 125, 125, 125)) };
                        txtContent.Text = "\r\n" + item.str + "\r\n";
                        ParagraphForArticle.Inlines.Add(txtContent);
                    }
                }
                else if (item.type == "em")
                {
                    // The item's str names a PNG under /Assets/Em/, shown inline at 25x25.
                    InlineUIContainer e = new InlineUIContainer();
                    var img = new Image { Height = 25, Width = 25, Stretch = Stretch.Uniform, Source = new BitmapImage(new Uri("/Assets/Em/" + item.str + ".png", UriKind.RelativeOrAbsolute)) };
                    e.Child = img;
                    ParagraphForArticle.Inlines.Add(e);
                }
                else if (item.type == "image")
                {
                    InlineUIContainer uic = new InlineUIContainer();
                    var img = new Image { Margin = new Thickness(0) };
                    // Example: width 1000 and height 600 give 500x300, since 600 / (1000 / 500) =
                    // 300. Width 400 and height 300 are kept as they are. Missing sizes fall back
                    // to 500x375. Uniform stretch keeps the aspect ratio inside that box.
                    if (item.width != null && item.height != null)
                    {
                        if (item.width > 500)
                        {
                            img.Width = 500;
                            img.Height = (double)item.height / ((double)item.width / 500);
                        }
                        else
                        {
                            img.Width = (double)item.width;
                            img.Height = (double)item.height;
                        }
                    }
                    else
                    {
                        img.Height = 375;
                        img.Width = 500;
                    }
                    img.Stretch = Stretch.Uniform;
                    img.Source = ExpandForImageUri.ToBitmapImage(ExpandForConvert.ToUri(item.img));
                    uic.Child = img;
                    ParagraphForArticle.Inlines.Add(uic);
                }
            }
        }

        /// <summary>
        /// Sends the report request with the shared article id and toasts the server's msg. A
        /// network exception shows a fixed error toast. Because the method is async void, callers
        /// continue without waiting for it.
        /// </summary>
        private async void RepeatArcicle()
        {
            try
            {
                string str = await HttpHelp.GetString("http://winapi.ixrelor.com/articlereport/add?id=" + PublicStatic.NowArticleDetails.id);
                if (str.IsNotNullOrEmpty())
                {
                    var result = str.Deserialize<HttpResult>();
                    if (result != null)
                    {
                        ToastHelp.ShowDesktopToast(result.msg);
                    }
                }
            }
            catch
            {
                ToastHelp.ShowDesktopToast("网络连接出错，请稍后重试");
            }
        }

        /// <summary>
        /// Only a successful publish acts: paging restarts at page 1, the list is cleared, and the
        /// first page is reloaded so the new comment appears. A failed publish does nothing here.
        /// </summary>
        private async void PublishComment_OnBtnForPublishClick(object sender, PublishComment.CommentControlEventArgs e)
        {
            if (e.IsSuccess)
            {
                ToastHelp.ShowDesktopToast("回复成功！");
                nextPage = 1;
                ListForDiscuss.Clear();
                await GetDiscuss();
            }
        }

        private async void btn_Ding_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (isLoadForDing)
                {
                    return;
                }
                // The guard is set before the request; it is cleared after both the normal path
                // and an exception.
                isLoadForDing = true;

                string str = await HttpHelp.GetString("http://winapi.ixrelor.com/articleheat/addheat?id=" + PublicStatic.NowArticleDetails.id);
                if (str.IsNotNullOrEmpty())
                {
                    var result = str.Deserialize<HttpResult>();
                    if (result != null)
                    {
                        if (result.code == "1")  //添加顶成功
                        {
                            // The counters live only in the TextBlocks: each is parsed as an int,
                            // changed and written back. Code "1" always bumps the button's count.
                            BtnForDingCount.Text = (int.Parse(BtnForDingCount.Text) + 1).ToString();
                            // The summary count and the user's avatar are added only when the
                            // current user has a name; the button count above was already bumped
                            // either way.
                            if (PublicStatic.NowUserInfo.name != null) //前端 添加用户头像
                            {
                                DingCount.Text = (int.Parse(DingCount.Text) + 1).ToString();
                                ListForTopUsers.Add(new TopUsersModel { face = PublicStatic.NowUserInfo.face, uid = PublicStatic.NowUserInfo.uid, username = PublicStatic.NowUserInfo.name });
                            }
                        }
                        else if (result.code == "2")  //取消顶成功
                        {
                            // Each count is decremented only if the result stays non-negative,
                            // e.g. "0" stays "0".
                            var danum = int.Parse(BtnForDingCount.Text) - 1;
                            if (danum >= 0)
                            {
                                BtnForDingCount.Text = danum.ToString();
                            }
                            var dinum = int.Parse(DingCount.Text) - 1;
                            if (dinum >= 0)
                            {
                                DingCount.Text = dinum.ToString();
                            }
                            // The loop keeps the last entry whose uid matches the current user,
                            // and only that single entry is removed.
                            TopUsersModel model = null;
                            for (var i = 0; i < ListForTopUsers.Count; i++)
                            {
                                if (ListForTopUsers[i].uid == PublicStatic.NowUserInfo.uid)
                                {
                                    model = ListForTopUsers[i];
                                }
                            }
                            if (model != null)
                            {

                                ListForTopUsers.Remove(model);
                            }
                        }
                    }
                }
                isLoadForDing = false;
            }
            catch
            {
                isLoadForDing = false;
            }
        }

        /// <summary>
        /// Goes back in the user-center frame only when that frame exists and has history to return
        /// to.
        /// </summary>
        private void img_BackButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (UserCenterPageForWindow.UserCenterFrame != null)
            {
                if (UserCenterPageForWindow.UserCenterFrame.NavigationService.CanGoBack)
                {
                    UserCenterPageForWindow.UserCenterFrame.NavigationService.GoBack();
                }
            }
        }

        private void btn_Down_Click(object sender, RoutedEventArgs e)
        {
            DownloadApp();
        }

        /// <summary>
        /// When ms_id is empty, the Store product page is opened by productid; otherwise it is
        /// opened by appid. A history entry is then recorded with the app id. Any failure of that
        /// request is swallowed, so the user gets no feedback.
        /// </summary>
        private async void DownloadApp()
        {
            if (string.IsNullOrEmpty(PublicStatic.NowArticleDetails.appinfo.ms_id))
            {
                var opstatus = await Launcher.LaunchUriAsync(new Uri(string.Format("ms-windows-store:PDP?productid={0}", PublicStatic.NowArticleDetails.appinfo.productid)));
            }
            else
            {
                var opstatus = await Launcher.LaunchUriAsync(new Uri(string.Format("ms-windows-store:PDP?appid={0}", PublicStatic.NowArticleDetails.appinfo.ms_id)));
            }
            try
            {
                await
                    HttpHelp.GetString(
                        string.Format(
                            "http://winapi.ixrelor.com/history/add?id={0}",
                            PublicStatic.NowArticleDetails.appinfo.id));
            }
            catch
            {

            }
        }

        /// <summary>
        /// Logged-in users are taken to a new share page in the recommend frame, and only if that
        /// frame exists; everyone else gets a login toast.
        /// </summary>
        private void btn_Share_Click(object sender, RoutedEventArgs e)
        {
            if (PublicStatic.NowCommonInfo.IsLogined)
            {
                var page = new AppRecommendAppPageForWindow();
                if (AppRecommendMainPage.RecommendPageFrame != null)
                {
                    AppRecommendMainPage.RecommendPageFrame.NavigationService.Navigate(page);
                }
            }
            else
            {
                ToastHelp.ShowPadToast("请先登录");
            }

        }

        /// <summary>
        /// One handler serves several image buttons and dispatches on the sender's Name. The case
        /// labels must match the control names, and unknown names do nothing.
        /// </summary>
        private async void BtnForOperation_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as ImageButton;
            if (btn != null)
            {
                switch (btn.Name)
                {
                    case "BtnForDown":
                        DownloadApp();
                        break;
                    case "BtnForCollect":
                        // The response code decides the outcome: "1" switches to the collected
                        // images, "97" switches back to the not-collected images, and "98" opens
                        // the login window only in desktop mode. Any other code toasts the
                        // server's msg.
                        if (PublicStatic.NowCommonInfo.IsLogined)
                        {
                            try
                            {
                                string str =
                                    await HttpHelp.GetString("http://winapi.ixrelor.com/articlefav/add?id=" + PublicStatic.NowArticleDetails.id);
                                if (str.IsNotNullOrEmpty())
                                {
                                    var result = str.Deserialize<HttpResult>();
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
                                        ToastHelp.ShowDesktopToast(result.msg);
                                    }
                                }
                            }
                            catch
                            {
                                ToastHelp.ShowPadToast("网络连接出错，请稍后重试");
                            }
                        }
                        else
                        {
                            // Users who are not logged in get the login window straight away, and
                            // no request is sent.
                            PublicStatic.DesktopModeMainPage.ShowUserLoginWindow();
                        }
                        break;
                    case "BtnForReport":
                        // The report goes ahead only when the dialog returns true. RepeatArcicle
                        // is not awaited, so the handler ends before the report result arrives.
                        var tmpMsg = new DialogWithResultWindow("举报", "确定举报吗？");
                        if (!tmpMsg.ShowDialog().Value) return;
                        RepeatArcicle();
                        break;
                    case "BtnForDiscuss":
                        // Logged-in users get the comment editor panel; everyone else is sent to
                        // the login window instead.
                        if (PublicStatic.NowCommonInfo.IsLogined)
                        {
                            PublishComment.Visibility = Visibility.Visible;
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
    }
}
