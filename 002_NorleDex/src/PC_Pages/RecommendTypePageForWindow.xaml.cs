/*
 * Page offering two ways to recommend an app. Each button's handler navigates the hosting
 * NavigationService to a freshly created page: one for searching, one for the user's own
 * downloads.
 */
using System.Windows;
using System.Windows.Controls;

namespace NorleDex.PC_Pages
{
    /// <summary>
    /// 选择推荐应用的方式：搜索或我的下载
    /// </summary>
    public partial class RecommendTypePageForWindow : Page
    {
        public RecommendTypePageForWindow()
        {
            InitializeComponent();
        }

        private void BtnForSearch_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new RecommendSearchPageForWindow());
        }

        private void BtnForDownload_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new RecommendDownloadPageForWindow());
        }
    }
}
