/*
 * Pad-mode article search. The button clears the list, requests the first 16 matching articles for
 * the typed keyword and fills ListForArticle, showing a toast when nothing is found or the request
 * throws. Selecting a result stores its id in PublicStatic and navigates the pad main page's frame
 * to the article detail page.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using NorleDex.Common;
using NorleDex.Common.Expand;
using NorleDex.Common.Models.Search;
using NorleDex.Models;
using NorleDex.PageViews;

namespace NorleDex.Pad_Pages
{
    /// <summary>
    /// SearchPage.xaml 的交互逻辑：按关键字搜索文章，点开结果进入文章详情
    /// </summary>
    public partial class SearchPage : BasePage
    {
        public ObservableCollection<ItemForSearch> ListForArticle { get; } = new ObservableCollection<ItemForSearch>();

        public SearchPage()
        {
            InitializeComponent();
        }

        private async void BtnForSearch_Click(object sender, RoutedEventArgs e)
        {
            ListForArticle.Clear();
            try
            {
                // The keyword is escaped, so "a b" is sent as "a%20b"; only page 1 is ever
                // requested.
                var jsonStr = await HttpHelp.GetString(String.Format("http://winapi.example/search/article?k={0}&page={1}&page_size={2}", Uri.EscapeDataString(TextBoxForSearch.Text), 1, 16));
                // Empty text, the literal "null" or a null result all end in the no-data toast.
                var jsonObj = jsonStr.IsNotNullOrEmpty() ? ExpandForConvert.Deserialize<JsonForSearch>(jsonStr) : null;
                if (jsonObj != null && jsonObj.applist != null && jsonObj.applist.Count > 0)
                {
                    foreach (var search in jsonObj.applist)
                    {
                        ListForArticle.Add(search);
                    }
                }
                else
                {
                    ToastHelp.ShowPadToast("暂无数据", 2);
                }
            }
            catch
            {
                ToastHelp.ShowPadToast("网络异常,请稍候重试", 2);
            }
        }

        private void ListViewForArticle_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var search = ListViewForArticle.SelectedItem as ItemForSearch;
            if (search != null)
            {
                PublicStatic.NowSelectedArticleId = search.id;
                PublicStatic.PadModeMainPage.FrameForPage.NavigationService.Navigate(new ArticleDetailPage());
                // Clearing the selection raises this handler again with no item, which is skipped,
                // and it lets the same result be opened a second time.
                ListViewForArticle.SelectedItem = null;
            }
        }
    }
}
