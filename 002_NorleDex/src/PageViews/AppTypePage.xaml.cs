/*
 * Shows the app categories of one kind, game or soft, and opens the app list for a tapped
 * category. The constructor records the kind and sets the shared page key. The Loaded handler sets
 * the title and, on first load only, calls GetData, which fetches all categories in one request
 * and copies the matching array into ListForAppType. Choosing a category stores its id in
 * PublicStatic.NowSelectedAppTypeId before navigating to AppListPage, which reads that id when it
 * loads.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using NorleDex.Common;
using NorleDex.Common.Expand;
using NorleDex.Common.Models.AppType;
using NorleDex.Controls;
using NorleDex.Models;

namespace NorleDex.PageViews
{
    public partial class AppTypePage : BasePage
    {
        private ObservableCollection<ItemForType> _listForAppType = new ObservableCollection<ItemForType>();
        public ObservableCollection<ItemForType> ListForAppType
        {
            get { return _listForAppType; }
            set
            {
                _listForAppType = value;
                this.OnNotifyPropertyChanged("ListForAppType");
            }
        }

        private bool isLoad;
        private int nextPage = 1;
        private int totalPages;
        private string appType;

        /// <summary>
        /// type selects the page key, the title and which array of the response is listed; any
        /// value other than "game" or "soft" sets none of these, so the list stays empty.
        /// </summary>
        public AppTypePage(string type)
        {
            InitializeComponent();
            PublicStatic.PadModeMainPage.SetNavControlMenuType(NavControlForPage.MenuType.BtnForRecommend);
            if (type=="game")
            {
                PublicStatic.CurrentPageKey = "AppGameRecommend";
            }
            else if(type=="soft")
            {
                PublicStatic.CurrentPageKey = "AppSoftwareRecommend";
            }
            appType = type;
            Loaded += AppTypePage_Loaded;
        }

        private async void AppTypePage_Loaded(object sender, RoutedEventArgs e)
        {
            if (appType=="game")
            {
                TextBlockTitle.Text = "游戏";
            }
            else if (appType == "soft")
            {
                TextBlockTitle.Text = "软件";
            }
            if (ListForAppType.Count <= 0)
            {
                await GetData();
            }
        }

        private async Task GetData()
        {
            try
            {
                // Stops a second fetch while one is running; isLoad is cleared again on every
                // later path.
                if (isLoad)
                {
                    return;
                }
                isLoad = true;
                PublicStatic.PadModeMainPage.BusyForGet.Visibility = Visibility.Visible;
                var result =
                  await
                      HttpHelp.GetString(
                          "http://winapi.appcatalog.example/article/getCategory");
                if (result.IsNotNullOrEmpty())
                {
                    var obj = result.Deserialize<JsonForAppType>();
                    if (obj != null)
                    {
                        // The response holds both kinds at once, so only the array matching
                        // appType is added; if that array is null, the foreach throws and the
                        // catch below resets isLoad and hides the busy indicator.
                        switch (appType)
                        {
                            case "game":
                                foreach (var item in obj.game)
                                {
                                    ListForAppType.Add(item);
                                }
                                break;
                            case "soft":
                                foreach (var item in obj.soft)
                                {
                                    ListForAppType.Add(item);
                                }
                                break;
                        }
                    }
                }
                isLoad = false;
                PublicStatic.PadModeMainPage.BusyForGet.Visibility = Visibility.Collapsed;
            }
            catch
            {
                isLoad = false;
                PublicStatic.PadModeMainPage.BusyForGet.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Setting SelectedItem back to null raises this handler again with no item, which does
        /// nothing, and lets the same category be chosen again later.
        /// </summary>
        private void ListViewForType_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var item = ListViewForType.SelectedItem as ItemForType;
            if (item != null)
            {
                PublicStatic.NowSelectedAppTypeId = item.id;
                // The category title becomes the list page's heading, and its id reaches that page
                // through the shared static set just above.
                var listPage = new AppListPage(item.title);
                PublicStatic.PadModeMainPage.FrameForPage.NavigationService.Navigate(listPage);
                ListViewForType.SelectedItem = null;
            }
        }
    }
}
