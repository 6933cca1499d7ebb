/*
 * Lists the user's own posts or replies, ten per page, and opens a post's details on click.
 * Choosing a radio button stores its tag as the is_reply value and reloads from page 1. Scrolling
 * to the bottom appends the next page while pages remain. GetPostList is the only loader:
 * isLoading keeps two requests from overlapping, and nextPage and totalPages, both taken from each
 * reply's page block, decide whether scrolling loads more.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using NorleDex.Common;
using NorleDex.Common.Expand;
using NorleDex.Common.Models.UserCenter;
using NorleDex.WindowViews.UserCenter;

namespace NorleDex.PC_Pages.UserCenter
{
    /// <summary>
    /// 我的帖子与我的回复（is_reply 为 "0" 或 "1"），分页加载，点击打开帖子详情
    /// </summary>
    public partial class PostManagerPageForWindow : System.Windows.Controls.Page
    {
        private readonly ObservableCollection<ItemForUserPost> listForUserPost = new ObservableCollection<ItemForUserPost>();
        private string isReply = "0";
        private int nextPage = 1;
        /// <summary>
        /// Stays 0 until a reply carries a page block, so scrolling loads nothing before the first
        /// page arrives.
        /// </summary>
        private int totalPages;
        private bool isLoading;

        public PostManagerPageForWindow()
        {
            InitializeComponent();
            ListViewForPost.ItemsSource = listForUserPost;
            rb_Post.IsChecked = true;
        }

        private async void PostType_Checked(object sender, RoutedEventArgs e)
        {
            isReply = (string)(sender as RadioButton).Tag;
            await GetPostList(true);
        }

        private async Task GetPostList(bool isRefresh)
        {
            // A call made while a load is running returns at once, so a refresh requested during a
            // scroll load is dropped rather than queued.
            if (isLoading) return;
            isLoading = true;
            BusyForGet.Visibility = Visibility.Visible;
            try
            {
                if (isRefresh) nextPage = 1;
                string resultString = await HttpHelp.GetString(string.Format("http://winapi.example/V2discuss/userDiscuss?is_reply={0}&page={1}&page_size=10", isReply, nextPage));
                if (resultString.IsNotNullOrEmpty())
                {
                    var posts = resultString.Deserialize<JsonForUserPost>();
                    // The list is cleared only after a non-empty reply, so a failed refresh leaves
                    // the old items on screen.
                    if (isRefresh) listForUserPost.Clear();
                    if (posts.page != null)
                    {
                        // Example: a reply with current 3 and totalPages 3 sets nextPage to 4,
                        // after which the scroll test 4 <= 3 fails and loading stops.
                        nextPage = posts.page.current + 1;
                        totalPages = posts.page.totalPages;
                    }
                    if (posts.items != null)
                    {
                        foreach (var item in posts.items)
                        {
                            listForUserPost.Add(item);
                        }
                    }
                }
            }
            catch
            {
            }
            finally
            {
                isLoading = false;
                BusyForGet.Visibility = Visibility.Collapsed;
            }
        }

        private async void ListViewForPost_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Loads more only when scrolling down and the view's bottom is within 2 units of the
            // end. With extent 1000 and viewport 200, an offset of 798 qualifies (998 >= 998) but
            // 790 does not.
            if (e.VerticalChange > 0 && e.VerticalOffset + e.ViewportHeight >= e.ExtentHeight - 2 && nextPage <= totalPages)
            {
                await GetPostList(false);
            }
        }

        private void BtnForDetails_Click(object sender, RoutedEventArgs e)
        {
            var item = (sender as Button).Tag as ItemForUserPost;
            // Opens the details in the user center's shared frame, not this page's own navigation
            // service. The button's Tag must hold the bound ItemForUserPost.
            UserCenterPageForWindow.UserCenterFrame.NavigationService.Navigate(new BBSDetailsPageForWindow_UserC(item.id));
        }
    }
}
