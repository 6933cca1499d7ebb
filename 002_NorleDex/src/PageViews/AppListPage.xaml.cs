/*
 * Shows a paged list of app articles for the category whose id is in
 * PublicStatic.NowSelectedAppTypeId, and lets the user open or praise an item. The first page is
 * fetched when the page loads. Later pages are fetched when the list's horizontal scroll bar nears
 * its end. Both go through GetData, which appends results to ListForApp and advances nextPage from
 * the server's page info. The isLoad flag allows one request at a time, and the main page's busy
 * indicator is shown around each request.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls.Primitives;
using NorleDex.Common;
using NorleDex.Common.Expand;
using NorleDex.Common.Models.AppList;
using NorleDex.Controls;
using NorleDex.Models;

namespace NorleDex.PageViews
{
    public partial class AppListPage : BasePage
    {
        /// <summary>
        /// Filled in place by GetData rather than replaced, so the ObservableCollection raises one
        /// add notification per item.
        /// </summary>
        private ObservableCollection<ItemForAppList> _listForApp = new ObservableCollection<ItemForAppList>();
        /// <summary>
        /// 资讯列表
        /// </summary>
        public ObservableCollection<ItemForAppList> ListForApp
        {
            get { return _listForApp; }
            set
            {
                _listForApp = value;
                this.OnNotifyPropertyChanged("ListForApp");
            }
        }
        private static bool _isDebugPad;
        public static bool isDebugPad { get; set; }

        private bool isLoad;
        /// <summary>
        /// nextPage is the page to request next and totalPages is the last page the server
        /// reported; because totalPages starts at 0, scrolling loads nothing until a response with
        /// page info has arrived.
        /// </summary>
        private int nextPage = 1;
        private int totalPages;
        public DelegateCommand PraiseCommand { get; set; }
        public DelegateCommand ViewDetailsCommand { get; set; }

        /// <summary>
        /// typeTitle is used only as the heading; the category to load is read from
        /// PublicStatic.NowSelectedAppTypeId each time GetData runs.
        /// </summary>
        public AppListPage(string typeTitle)
        {
            InitializeComponent();
            PublicStatic.PadModeMainPage.SetNavControlMenuType(NavControlForPage.MenuType.BtnForRecommend);
            PublicStatic.CurrentPageKey = "App";
            PraiseCommand=new DelegateCommand(Praise);
            ViewDetailsCommand=new DelegateCommand(ViewDetails);
            AppTypeTitle.Text = typeTitle;
            Loaded += AppListPage_Loaded;
            DataContext = this;
        }

        private void ViewDetails(object obj)
        {
            var item = obj as ItemForAppList;
            if (item != null)
            {
                // The article id goes into shared static state before navigating, since the detail
                // page is built with no arguments.
                PublicStatic.NowSelectedArticleId = item.id;
                var detailPage = new ArticleDetailPage();
                PublicStatic.PadModeMainPage.FrameForPage.NavigationService.Navigate(detailPage);
                ListViewForApp.SelectedItem = null;
            }
        }

        /// <summary>
        /// The server's code decides the local change: 1 marks the item praised and adds one to
        /// top_count (for example "12" becomes "13"), 2 clears the flag and subtracts one, and any
        /// other code leaves the item unchanged. The returned msg is toasted in all these cases,
        /// and any failure, such as a non-numeric top_count or a missing field, is swallowed.
        /// </summary>
        async void Praise(object obj)
        {
            ItemForAppList item = obj as ItemForAppList;
            if (item != null)
            {
                try
                {
                    var result = await HttpHelp.GetString(
                        $"http://winapi.appcatalog.example/articleheat/addheat?id={item.id}");
                    if (result.IsNotNullOrEmpty())
                    {
                        var jsonObject = Windows.Data.Json.JsonObject.Parse(result);
                        var code = jsonObject.GetNamedNumber("code");
                        if (code == 1)
                        {
                            item.is_praise = 1;
                            item.top_count = (Convert.ToInt32(item.top_count) + 1).ToString();
                        }
                        else if (code == 2)
                        {
                            item.is_praise = 0;
                            item.top_count = (Convert.ToInt32(item.top_count) - 1).ToString();
                        }
                        ToastHelp.ShowPadToast(jsonObject.GetNamedString("msg"), 2);
                    }
                }
                catch
                {
                }
            }
        }

        private async void AppListPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Only fetches when the list is empty, so loading the page again with items present
            // keeps the existing list.
            if (ListForApp.Count <= 0)
            {
                await GetData(true, nextPage);
            }
            // Paging depends on the horizontal scroll bar, so if none is found no further pages
            // are loaded.
            var scrollBar = VisualHelp.GetHorizontalScrollBar(ListViewForApp);
            if (scrollBar != null)
            {
                scrollBar.ValueChanged += scrollBar_ValueChanged;
            }
        }

        private async void scrollBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            ScrollBar sb = sender as ScrollBar;
            // Loads when the thumb is within 2 units of Maximum and pages remain; for example,
            // after page 4 of 5, nextPage is 5 and one more load is allowed, after which nextPage
            // 6 exceeds totalPages.
            if (sb != null && e.NewValue >= sb.Maximum - 2 && nextPage <= totalPages)
            {
                await GetData(false, nextPage);
            }
        }

        private async System.Threading.Tasks.Task GetData(bool isRefresh, int pageIndex)
        {
            try
            {
                // A load already in progress makes this call return at once, so rapid scroll
                // events cannot start overlapping requests.
                if (isLoad)
                {
                    return;
                }
                isLoad = true;
                PublicStatic.PadModeMainPage.BusyForGet.Visibility = Visibility.Visible;
                var result =
                    await
                        HttpHelp.GetString(
                            $"http://winapi.appcatalog.example/article/getArticleListByCategory?id={PublicStatic.NowSelectedAppTypeId}&page={pageIndex}&page_size=30");
                if (result.IsNotNullOrEmpty())
                {
                    try
                    {
                        var obj = result.Deserialize<JsonForAppList>();
                        if (obj != null && obj.items != null && obj.items.Count > 0)
                        {
                            // A refresh clears the old items only once a non-empty page has
                            // arrived, so an empty or failed response leaves the current list
                            // visible.
                            if (isRefresh) //如果是下拉刷新
                            {
                                ListForApp.Clear();
                            }
                            if (obj.page != null)
                            {
                                // The next page comes from the server's current page, not from
                                // pageIndex.
                                nextPage = obj.page.current + 1;
                                totalPages = obj.page.totalPages;
                            }
                            foreach (var item in obj.items)
                            {
                                ListForApp.Add(item);
                            }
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
                        PublicStatic.PadModeMainPage.BusyForGet.Visibility = Visibility.Collapsed;
                    }
                }
                // Every path past the guard ends here or in a catch with isLoad reset and the busy
                // indicator hidden.
                isLoad = false;
                PublicStatic.PadModeMainPage.BusyForGet.Visibility = Visibility.Collapsed;
            }
            catch
            {
                isLoad = false;
                PublicStatic.PadModeMainPage.BusyForGet.Visibility = Visibility.Collapsed;
            }
        }
    }
}
