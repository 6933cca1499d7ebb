/*
 * Hub page of tool tiles: building it switches the shared navigation control to the BtnForWanji
 * menu and sets the global CurrentPageKey. Clicks on tiles open the matching tool page in the
 * shared frame held by PadModeMainPage. Large tiles are Grids and small ones are StackPanels, so
 * each kind has its own handler, and both route by the clicked element's Name. A name matching no
 * case does nothing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NorleDex.Common;
using NorleDex.Controls;
using static NorleDex.Models.PublicStatic;
using NorleDex.Pad_Pages.WanJi;


namespace NorleDex.PageViews.WanJi
{
    /// <summary>
    /// WanJiMainPage.xaml 的交互逻辑
    /// </summary>
    public partial class WanJiMainPage : Page
    {
        public WanJiMainPage()
        {
            InitializeComponent();

            // Runs after InitializeComponent, on every construction, so the shared nav control
            // shows this page's menu type whenever a new instance is built.
            PadModeMainPage.SetNavControlMenuType(NavControlForPage.MenuType.BtnForWanji);

            // CurrentPageKey comes from the static import of PublicStatic, so this writes global
            // state shared by all pages rather than a field of this page.
            CurrentPageKey = "WanJiMain";
        }

        private void MainArea_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The as-cast gives null when the sender is not a Grid, and a null name matches no
            // case, so such a click is ignored.
            var name = (sender as Grid)?.Name;
            switch (name)
            {
                // Each case builds a new page object on every click and navigates the shared frame
                // to it.
                case "area_SpeedUp":
                    SystemSpeedUpPage systemSpeedUpPage = new SystemSpeedUpPage();
                    PadModeMainPage.FrameForPage.NavigationService.Navigate(systemSpeedUpPage);
                    break;
                case "area_SystemClean":
                    SystemCleanUpPage systemCleanUpPage = new SystemCleanUpPage();
                    PadModeMainPage.FrameForPage.NavigationService.Navigate(systemCleanUpPage);
                    break;
                case "area_Battery":
                    BatteryManagerPage batteryManagerPage = new BatteryManagerPage();
                    PadModeMainPage.FrameForPage.NavigationService.Navigate(batteryManagerPage);
                    break;
                case "area_DeviceInfo":
                    DeviceInfoPage deviceInfoPage = new DeviceInfoPage();
                    PadModeMainPage.FrameForPage.NavigationService.Navigate(deviceInfoPage);
                    break;
            }
        }


        private void SubArea_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Small tiles are StackPanels; if this handler were attached to a Grid, the cast would
            // give a null name and nothing would happen.
            var name = (sender as StackPanel)?.Name;

            switch (name)
            {
                // These two names share one branch that only shows a pad toast and navigates
                // nowhere.
                case "area_Shortcut":
                case "area_CustomGesture":
                    ToastHelp.ShowPadToast("该功能即将上线");
                    break;
                case "area_Compass":
                    CompassPage compassPage = new CompassPage();
                    PadModeMainPage.FrameForPage.NavigationService.Navigate(compassPage);
                    break;
                case "area_WallPaperChange":
                    WallPaperPage wallPaperPage = new WallPaperPage();
                    PadModeMainPage.FrameForPage.NavigationService.Navigate(wallPaperPage);
                    break;
                case "area_NetworkSpeedTest":
                    NetworkSpeedTestPage networkSpeedTestPage = new NetworkSpeedTestPage();
                    PadModeMainPage.FrameForPage.NavigationService.Navigate(networkSpeedTestPage);
                    break;
                case "area_ScreenCheck":
                    ScreenCheckPage screenCheckPage = new ScreenCheckPage();
                    PadModeMainPage.FrameForPage.NavigationService.Navigate(screenCheckPage);
                    break;
            }
        }

    }
}
