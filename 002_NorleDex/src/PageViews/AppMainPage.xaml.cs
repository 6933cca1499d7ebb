/*
 * Shows the home page's app category list. On first load it fetches the category entries into an
 * observable collection bound by the view, and tapping a category navigates the shared main page
 * frame to the matching page. The constructor also sets shared navigation state and the button
 * visibility of the shared search/setting control before the page loads.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using NorleDex.Common;
using NorleDex.Common.Expand;
using NorleDex.Common.Models.MainPage;
using NorleDex.Controls;
using NorleDex.Models;

namespace NorleDex.PageViews
{
    /// <summary>
    /// 应用首页
    /// </summary>
    public partial class AppMainPage
    {
        #region 配置属性

        /// <summary>
        /// 应用类型数据对象
        /// </summary>
        private ObservableCollection<AppTypeModel> _listForAppType = new ObservableCollection<AppTypeModel>();

        /// <summary>
        /// 应用类型数据对象
        /// </summary>
        public ObservableCollection<AppTypeModel> ListForAppType
        {
            get { return _listForAppType; }
            // Replacing the whole collection raises a change notification so bindings pick up the
            // new instance, while adds to the existing instance are reported by
            // ObservableCollection itself.
            set
            {
                _listForAppType = value;
                OnNotifyPropertyChanged("ListForAppType");
            }
        }

        #endregion

        #region 基本方法

        /// <summary>
        /// 初始化一个新的实例
        /// </summary>
        public AppMainPage()
        {
            InitializeComponent();

            // Marks the recommend entry in the shared navigation menu and records this page's key
            // in shared static state, so code reading PublicStatic.CurrentPageKey sees this page
            // as current.
            PublicStatic.PadModeMainPage.SetNavControlMenuType(NavControlForPage.MenuType.BtnForRecommend);
            PublicStatic.CurrentPageKey = "AppRecommendMain";
            //搜索按钮可见
            if (SearchOrSettingControlForPage._SearchOrSettingControlForPage != null)
            {
                // The shared control is a static instance that may not exist yet. When it is
                // present, the post button is hidden and the search and recommend buttons are
                // shown.
                SearchOrSettingControlForPage._SearchOrSettingControlForPage.BtnForPost.Visibility = Visibility.Collapsed;
                SearchOrSettingControlForPage._SearchOrSettingControlForPage.BtnForSearch.Visibility = Visibility.Visible;
                SearchOrSettingControlForPage._SearchOrSettingControlForPage.BtnForRecommend.Visibility =
                    Visibility.Visible;
            }

            Loaded += MainPage_Loaded;
        }

        /// <summary>
        /// 页面加载完毕
        /// </summary>
        private async void MainPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Fetching only while the list is empty keeps a repeated Loaded event from appending
            // the same categories twice. After a failed fetch the list stays empty, so a later
            // Loaded tries again.
            if (ListForAppType.Count <= 0)
                await GetData();
        }

        /// <summary>
        /// 当前页面获取数据
        /// </summary>
        private async Task GetData()
        {
            try
            {
                // The busy indicator on the shared main page is hidden on the success path and in
                // the catch, so it does not stay visible after this method ends.
                PublicStatic.PadModeMainPage.BusyForGet.Visibility = Visibility.Visible;
                var str =
                    await HttpHelp.GetString("http://winapi.example/index/navCount");
                if (str.IsNotNullOrEmpty())
                {
                    var types = str.Deserialize<List<AppTypeModel>>();
                    // Entries are appended, not replaced, and a null or empty result leaves the
                    // list unchanged.
                    if (types != null && types.Count > 0)
                    {
                        foreach (var type in types)
                        {
                            ListForAppType.Add(type);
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
        /// 选择改变
        /// </summary>
        private void ListViewForType_OnSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            var item = ListViewForType.SelectedItem as AppTypeModel;
            if (item != null)
            {
                // Dispatch is by the category's display name. A name matching none of the four
                // cases navigates nowhere, and only the selection is cleared. The last two cases
                // open the same type page with a different key, "game" or "soft".
                switch (item.name)
                {
                    case "每日推荐":
                        var everyDayPage = new EveryDayRecommendPage();
                        PublicStatic.PadModeMainPage.FrameForPage.NavigationService.Navigate(everyDayPage);
                        break;
                    case "大家推荐":
                        var personPage = new ArticleListPage();
                        PublicStatic.PadModeMainPage.FrameForPage.NavigationService.Navigate(personPage);
                        break;
                    case "游戏":
                        var gamePage = new AppTypePage("game");
                        PublicStatic.PadModeMainPage.FrameForPage.NavigationService.Navigate(gamePage);
                        break;
                    case "软件":
                        var softWarePage = new AppTypePage("soft");
                        PublicStatic.PadModeMainPage.FrameForPage.NavigationService.Navigate(softWarePage);
                        break;
                }
                // Clearing the selection lets the same category be tapped again. This raises the
                // handler once more, but with a null item it does nothing.
                ListViewForType.SelectedItem = null;
            }
        }

        #endregion
    }
}
