/*
 * Hosts a navigation bar (WanJiNav) and a frame that shows the selected tool page. On load it
 * restores the last tool page saved in settings under PublicStatic.CurrentPageKey plus "_D" and
 * highlights the matching nav item; if there is none it falls back to the device info page. After
 * that, each nav click maps a WanJiType to a page URI and navigates the frame.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using NorleDex.Common;
using NorleDex.Controls;
using NorleDex.Expand;
using NorleDex.Models;

namespace NorleDex.WindowViews.WanJi
{
    /// <summary>
    /// WanJiMainPageForWindow.xaml 的交互逻辑
    /// </summary>
    public partial class WanJiMainPageForWindow : Page
    {
        public WanJiMainPageForWindow()
        {
            this.InitializeComponent();
            this.Loaded += WanJiMainPageForWindow_Loaded;
        }

        /// <summary>
        /// The saved URL is used only when it is non-empty and the current page key starts with
        /// "WanJi". For example, the key "WanJiCompass" reads the setting "WanJiCompass_D", selects
        /// Compass and navigates to the stored relative URL. A "WanJi" key that matches no case
        /// still navigates, but leaves the nav selection unchanged.
        /// </summary>
        private void WanJiMainPageForWindow_Loaded(object sender, RoutedEventArgs e)
        {
            WanJiNav.NavForWanJiClicked += WanJiNav_NavForWanJiClicked;
            var nowKey = PublicStatic.CurrentPageKey + "_D";
            var nowUrl = ExpandForSetting.GetValue(nowKey);
            if (!string.IsNullOrEmpty(nowUrl) && PublicStatic.CurrentPageKey.StartsWith("WanJi"))
            {
                var nowPageUrl = new Uri(nowUrl, UriKind.Relative);
                switch (PublicStatic.CurrentPageKey)
                {
                    case "WanJiBatteryManager":
                        WanJiNav.SetCurrentSelection(WanJiType.BatteryManager);
                        break;
                    case "WanJiDeviceInfo":
                        WanJiNav.SetCurrentSelection(WanJiType.DeviceInfo);
                        break;
                    case "WanJiScreenCheck":
                        WanJiNav.SetCurrentSelection(WanJiType.ScreenCheck);
                        break;
                    case "WanJiWallPaper":
                        WanJiNav.SetCurrentSelection(WanJiType.WallPaper);
                        break;
                    case "WanJiNetworkSpeedTest":
                        WanJiNav.SetCurrentSelection(WanJiType.NetworkSpeedTest);
                        break;
                    case "WanJiCompass":
                        WanJiNav.SetCurrentSelection(WanJiType.Compass);
                        break;
                    case "WanJiSystemClean":
                        WanJiNav.SetCurrentSelection(WanJiType.SystenClean);
                        break;
                    case "WanJiSystemSpeedup":
                        WanJiNav.SetCurrentSelection(WanJiType.SpeedUp);
                        break;
                }
                FrameForPage.Navigate(nowPageUrl);
            }
            else
            {
                // With no saved URL, or with a key from another section, the frame opens device
                // info and the nav highlights that same entry.
                FrameForPage.Navigate(new Uri("/WindowViews/WanJi/DeviceInfoPageForWindow.xaml", UriKind.Relative));
                WanJiNav.SetCurrentSelection(WanJiType.DeviceInfo);
            }
        }

        /// <summary>
        /// Maps each nav choice to its page. The targets sit in three folders (WindowViews,
        /// Pad_Pages and PageViews), so moving a page means updating its URI here. Any WanJiType
        /// without a case shows a toast instead of navigating.
        /// </summary>
        private void WanJiNav_NavForWanJiClicked(NavForWanJiClickedEventArgs e)
        {
            switch (e.wanjiType)
            {

                case WanJiType.SpeedUp:
                    FrameForPage.Navigate(new Uri("/Pad_Pages/WanJi/SystemSpeedUpPage.xaml", UriKind.Relative));
                    break;
                case WanJiType.SystenClean:
                    FrameForPage.Navigate(new Uri("/PageViews/WanJi/SystemCleanUpPage.xaml", UriKind.Relative));
                    break;
                case WanJiType.Compass:
                    FrameForPage.Navigate(new Uri("/Pad_Pages/WanJi/CompassPage.xaml", UriKind.Relative));
                    break;
                case WanJiType.WallPaper:
                    FrameForPage.Navigate(new Uri("/WindowViews/WanJi/WallPaperPageForWindow.xaml", UriKind.Relative));
                    break;
                case WanJiType.BatteryManager:
                    FrameForPage.Navigate(new Uri("/WindowViews/WanJi/BatteryManagerPageForWindow.xaml", UriKind.Relative));
                    break;
                case WanJiType.NetworkSpeedTest:
                    FrameForPage.Navigate(new Uri("/WindowViews/WanJi/NetworkSpeedTestPageForWindow.xaml", UriKind.Relative));
                    break;
                case WanJiType.DeviceInfo:
                    FrameForPage.Navigate(new Uri("/WindowViews/WanJi/DeviceInfoPageForWindow.xaml", UriKind.Relative));
                    break;
                case WanJiType.ScreenCheck:
                    FrameForPage.Navigate(new Uri("/WindowViews/WanJi/ScreenCheckPageForWindow.xaml", UriKind.Relative));
                    break;
                default:
                    ToastHelp.ShowPadToast("该功能即将开放", 2);
                    break;
            }
        }
    }
}
