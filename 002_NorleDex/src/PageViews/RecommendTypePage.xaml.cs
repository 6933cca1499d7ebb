/*
 * Offers two routes to picking an app for a review: the search image opens SearchForRecommendPage
 * and the download image opens DownloadAppsForRecommendPage, both inside the shared pad-mode main
 * page frame.
 */
using System.Windows.Controls;
using System.Windows.Input;
using NorleDex.Models;

namespace NorleDex.PageViews
{
    /// <summary>
    /// RecommendTypePage.xaml 的交互逻辑
    /// </summary>
    public partial class RecommendTypePage : Page
    {
        public RecommendTypePage()
        {
            InitializeComponent();
        }

        private void SearchImage_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var searchPage = new SearchForRecommendPage();
            PublicStatic.PadModeMainPage.FrameForPage.NavigationService.Navigate(searchPage);
        }

        private void DownLoadImage_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var downloadPage = new DownloadAppsForRecommendPage();
            PublicStatic.PadModeMainPage.FrameForPage.NavigationService.Navigate(downloadPage);
        }
    }
}
