/*
 * Shows the signed-in user's saved articles in a horizontally scrolling list and saved forum posts
 * in a vertical list. Each list is filled from a paged JSON endpoint by appending items to an
 * observable collection bound to the view. Each list keeps its own next-page number, page total
 * and busy flag, and scrolling near the end of a list asks its loader for the next page. Two
 * toggle buttons switch which list is visible and fetch a list's first page only while that list
 * is empty. Delete buttons drop an item locally only when the server returns a success code. Taps
 * open a detail page, passing an article through shared static state and a post through the page
 * constructor.
 */
using Newtonsoft.Json;
using NorleDex.Common;
using NorleDex.Common.Expand;
using NorleDex.Common.Models;
using NorleDex.Common.Models.Bbs;
using NorleDex.Common.Models.UserCenter;
using NorleDex.Models;
using NorleDex.PageViews;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace NorleDex.Pad_Pages.UserCenter
{
    public partial class UserCollectionPage : BasePage
    {
        /// <summary>
        /// Bound article list. The loaders call Clear and Add on this same instance, and its own
        /// change events update the view, so the setter is only needed when the whole collection is
        /// replaced.
        /// </summary>
        private ObservableCollection<ItemForUserCenterCollection> _listForCollection = new ObservableCollection<ItemForUserCenterCollection>();

        public ObservableCollection<ItemForUserCenterCollection> ListForCollection
        {
            get { return _listForCollection; }
            set
            {
                _listForCollection = value;
                OnNotifyPropertyChanged("ListForCollection");
            }
        }

        /// <summary>
        /// Forum post list, filled only by GetBbsList, which this page calls from the post toggle
        /// button and from the vertical scroll handler.
        /// </summary>
        private ObservableCollection<ItemForBbsList> _listForBbsList = new ObservableCollection<ItemForBbsList>();

        public ObservableCollection<ItemForBbsList> ListForBbsList
        {
            get { return _listForBbsList; }
            set
            {
                _listForBbsList = value;
                OnNotifyPropertyChanged("ListForBbsList");
            }
        }

        /// <summary>
        /// Article paging: after each load, nextPage becomes the server's current page plus one,
        /// and the scroll handler loads more only while nextPage is at most totalPages. Example:
        /// after page 2 of 3, next is 3 and one more load runs; after page 3, next is 4 and loading
        /// stops. totalPages starts at 0, so scrolling fetches nothing until a first page has
        /// arrived.
        /// </summary>
        private int nextPageForCollection = 1;
        private int totalPagesForCollection;
        private bool isLoadForCollection;
        //帖子收藏列表的页数与加载状态
        private int nextPageForBbsList = 1;
        private int totalPagesForBbsList;
        private bool isLoadForBbsList;

        /// <summary>
        /// The post list gets a fixed size taken from the main window when the page is constructed:
        /// 378 less in height and 148 less in width. Nothing here changes that size if the window
        /// is resized later.
        /// </summary>
        public UserCollectionPage()
        {
            this.InitializeComponent();
            this.Loaded += UserCollectionPage_Loaded;
            ListViewForBbsList.Height = PublicStatic.MainWindow.Height - 378;
            ListViewForBbsList.Width = PublicStatic.MainWindow.Width - 148;
        }

        /// <summary>
        /// Loaded can fire again when the page is navigated back to, so the first load runs only
        /// while the article list is still empty. The scroll bars exist only once the templates
        /// are applied, so the load-more handlers are attached here, on the first load.
        /// </summary>
        private async void UserCollectionPage_Loaded(object sender, RoutedEventArgs e)
        {
            if (ListForCollection.Count <= 0)
            {
                var scrollBarForCollect = VisualHelp.GetHorizontalScrollBar(this.ListViewForCollect);
                if (scrollBarForCollect != null)
                {
                    scrollBarForCollect.ValueChanged += scrollBarForCollect_ValueChanged;
                }
                var scrollBar2 = VisualHelp.GetVerticalScrollBar(this.ListViewForBbsList);
                if (scrollBar2 != null)
                {
                    scrollBar2.ValueChanged += this.scrollBar2_ValueChanged;
                }
                // Only the article list is fetched on load; the post list waits for its toggle
                // button.
                await GetCollectList(true);
            }
        }

        private async void scrollBarForCollect_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            var scrollBar = sender as ScrollBar;
            // Fires once the scroll value is within two units of the end: with Maximum 50, any
            // value from 48 up asks for more. ValueChanged can fire many times near the end, so
            // the busy flag in the loader drops the extra calls while one is running.
            if (scrollBar != null && e.NewValue >= scrollBar.Maximum - 2)
            {
                //加载更多
                if (nextPageForCollection <= totalPagesForCollection)
                {
                    await GetCollectList(false);
                }
            }
        }

        private async void scrollBar2_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            var scrollBar = sender as ScrollBar;
            // Same rule as the article scroll handler, but on the post list's vertical bar and
            // with the post list's own page counters.
            if (scrollBar != null && e.NewValue >= scrollBar.Maximum - 2)
            {
                //加载更多
                if (nextPageForBbsList <= totalPagesForBbsList)
                {
                    await GetBbsList(false);
                }
            }
        }

        /// <summary>
        /// 下载资讯收藏列表
        /// </summary>
        private async Task GetCollectList(bool isRefresh)
        {
            // A second call while this list is loading returns here, outside the try, so the
            // finally below belongs to the running load. GetBbsList has its own flag.
            if (isLoadForCollection)
            {
                return;
            }
            isLoadForCollection = true;
            try
            {
                // Requests 16 articles per page for the current user's uid, at the stored next
                // page number.
                var json =
                    await
                        HttpHelp.GetString(
                            string.Format(
                                "http://api.example/articlefav/getlist?uid={0}&page={1}&page_size=16",
                                PublicStatic.NowUserInfo.uid, nextPageForCollection));
                if (json.IsNotNullOrEmpty())
                {
                    JsonForUserCenterCollection result = ExpandForConvert.Deserialize<JsonForUserCenterCollection>(json);
                    // The list is cleared only after a non-empty page has been parsed. If the
                    // request fails or the result is empty, the old items stay on screen and the
                    // page counters keep their values.
                    if (result != null && result.items != null && result.items.Count > 0)
                    {
                        if (isRefresh)
                        {
                            ListForCollection.Clear();
                        }
                        // Without page info the counters are left unchanged, so the items are
                        // appended but the next scroll asks for the same page number again.
                        if (result.page != null)
                        {
                            nextPageForCollection = result.page.current + 1;
                            totalPagesForCollection = result.page.totalPages;
                        }
                        foreach (var model in result.items)
                        {
                            ListForCollection.Add(model);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Any error from the request or the parse lands here and only shows a toast; the
                // list and counters stay as they were.
                ToastHelp.ShowPadToast("数据或网络异常，请稍后重试", 2);
            }
            finally
            {
                isLoadForCollection = false;
                // The busy indicator is hidden on every exit path of a load that ran.
                PublicStatic.PadModeMainPage.BusyForGet.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// 下载帖子收藏列表
        /// </summary>
        private async Task GetBbsList(bool isRefresh)
        {
            if (isLoadForBbsList)
            {
                return;
            }
            isLoadForBbsList = true;
            try
            {
                // This loader shows the shared busy indicator before the request, and the finally
                // below hides it again.
                PublicStatic.PadModeMainPage.BusyForGet.Visibility = Visibility.Visible;
                // Requests 10 posts per page; this URL carries no user id.
                var json =
                    await
                        HttpHelp.GetString(
                            String.Format("http://api.example/V2discuss/getFavoriteList?page={0}&page_size=10",
                                nextPageForBbsList));
                if (json.IsNotNullOrEmpty())
                {
                    var result = ExpandForConvert.Deserialize<JsonForMyBbsList>(json);
                    // Only a code of 1 with a non-empty item list changes anything; any other code
                    // leaves the list and the counters untouched.
                    if (result != null && result.code == 1 && result.data.items != null &&
                        result.data.items.Count > 0)
                    {
                        if (isRefresh)
                        {
                            ListForBbsList.Clear();
                        }
                        if (result.data.page != null)
                        {
                            nextPageForBbsList = result.data.page.current + 1;
                            totalPagesForBbsList = result.data.page.totalPages;
                        }
                        foreach (var model in result.data.items)
                        {
                            ListForBbsList.Add(model);
                        }
                    }
                }
            }
            catch
            {
            }
            finally
            {
                isLoadForBbsList = false;
                PublicStatic.PadModeMainPage.BusyForGet.Visibility = Visibility.Hidden;
            }
        }

        private void ListViewForCollect_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The id is stored in the shared static before the detail page is created.
            // ArticleDetailPage is built with no arguments, so this static is the only way the id
            // is handed over here.
            var selected = ListViewForCollect.SelectedItem as ItemForUserCenterCollection;
            if (selected != null)
            {
                PublicStatic.NowSelectedArticleId = selected.id;
                ArticleDetailPage article = new ArticleDetailPage();
                PublicStatic.PadModeMainPage.FrameForPage.NavigationService.Navigate(article);
            }
        }

        /// <summary>
        /// Same navigation as a list selection, but reached by tapping a Grid whose Tag holds the
        /// article.
        /// </summary>
        private void Grid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var sendItem = sender as Grid;
            if (sendItem != null)
            {
                var seletedItem = sendItem.Tag as ItemForUserCenterCollection;
                if (seletedItem != null)
                {
                    PublicStatic.NowSelectedArticleId = seletedItem.id;
                    ArticleDetailPage page = new ArticleDetailPage();
                    PublicStatic.PadModeMainPage.FrameForPage.NavigationService.Navigate(page);
                }
            }
        }

        /// <summary>
        /// Maps a source code to a label. Any value other than 1 or 2, including negatives, gets
        /// the same label as 0.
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
        /// Both toggle buttons share this handler and are told apart by their Name.
        /// </summary>
        private async void tbtn_Checked(object sender, RoutedEventArgs e)
        {
            var sendItem = sender as ToggleButton;
            if (sendItem != null)
            {
                switch (sendItem.Name)
                {
                    case "tbtn_App":
                        {
                            // The named elements are checked for null because Checked can fire
                            // while the XAML is still loading, before these fields are assigned.
                            if (GridForBbsList != null && ListViewForCollect != null)
                            {
                                GridForBbsList.Visibility = Visibility.Hidden;
                                ListViewForCollect.Visibility = Visibility.Visible;
                            }
                            // A list that already has items is only shown again, not refetched, so
                            // switching tabs keeps the pages already loaded.
                            if (ListForCollection.Count <= 0)
                            {
                                // The page counter is reset because an empty list starts again
                                // from page one.
                                nextPageForCollection = 1;
                                await GetCollectList(true);
                            }
                        }
                        break;
                    case "tbtn_Post":
                        {
                            if (GridForBbsList != null && ListViewForCollect != null)
                            {
                                GridForBbsList.Visibility = Visibility.Visible;
                                ListViewForCollect.Visibility = Visibility.Hidden;
                            }
                            // Same as the article branch: the post list is fetched from page one
                            // only while it is empty.
                            if (ListForBbsList.Count <= 0)
                            {
                                nextPageForBbsList = 1;
                                await GetBbsList(true);
                            }
                        }
                        break;
                }
            }
        }

        private async void ImageForCollectionDelete_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var image = sender as Image;
            if (image != null)
            {
                // Marking the event handled stops the tap from bubbling further up the element
                // tree, where an enclosing Grid's handler could also open the article.
                e.Handled = true;
                var seletedItem = image.Tag as ItemForUserCenterCollection;

                if (seletedItem != null)
                {
                    try
                    {
                        var json =
                        await HttpHelp.GetString("http://api.example/articlefav/del?id=" + seletedItem.id);
                        if (json.IsNotNullOrEmpty())
                        {
                            HttpResult result = ExpandForConvert.Deserialize<HttpResult>(json);
                            // Code "1" means success, and only then is the item removed locally;
                            // any other code is ignored without a message.
                            if (result.code == "1")
                            {
                                ListForCollection.Remove(seletedItem);
                            }
                        }
                    }
                    catch
                    {
                        ToastHelp.ShowPadToast("网络连接出错，请稍后重试", 2);
                    }
                }
            }
        }

        private async void btn_PostDelete_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            if (button != null)
            {
                var seletedItem = button.Tag as ItemForBbsList;
                if (seletedItem != null)
                {
                    try
                    {
                        var json =
                             await HttpHelp.GetString("http://api.example/discuss/discussFavorite?discuss_id=" + seletedItem._id);
                        if (json.IsNotNullOrEmpty())
                        {
                            var result = ExpandForConvert.Deserialize<HttpResult>(json);
                            // For this endpoint success is code "97". Any other code shows the
                            // server's msg and keeps the post in the list.
                            if (result.code == "97")
                            {
                                ListForBbsList.Remove(seletedItem);
                                return;
                            }
                            ToastHelp.ShowPadToast(result.msg, 2);
                        }
                    }
                    catch
                    {
                        ToastHelp.ShowPadToast("网络连接出错，请稍后重试", 2);
                    }
                }
            }
        }

        private void btn_PostDetails_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            if (button != null)
            {
                var seletedItem = button.Tag as ItemForBbsList;
                if (seletedItem != null)
                {
                    DebugHelper.PrintMsgInConsole("点击帖子详情," + seletedItem._id);

                    // The post id is passed straight to the detail page's constructor rather than
                    // through shared static state.
                    PublicStatic.PadModeMainPage.FrameForPage.NavigationService.Navigate(new BBSDetailsPage_UserC(seletedItem._id));
                }
            }
        }
    }
}
