/*
 * Shows a fixed list of nine tool entries in a list box and reports each pick to a listener
 * through a public callback. The list is bound to the box only once the control has loaded. Each
 * selection is checked against the tools that may stay selected. When the gesture entry is picked,
 * the previous selection is restored, but a callback is still raised for the gesture type, so the
 * listener can open it without the list marking it as current. SetCurrentSelection lets callers
 * move the highlight and keeps the stored current type in step with it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
namespace NorleDex.Controls
{
    public partial class NavControlForWanJiOfDesktop : UserControl
    {
        /// <summary>
        /// Callers subscribe by assigning or combining delegates on the public field, which is a
        /// plain delegate rather than an event; each pick calls it synchronously.
        /// </summary>
        public delegate void NavForWanJiClickedHandler(NavForWanJiClickedEventArgs e);
        public NavForWanJiClickedHandler NavForWanJiClicked;
        /// <summary>
        /// Holds the items in display order; Image and ImageActive are the normal and highlighted
        /// icons of the same entry.
        /// </summary>
        private List<NavItemForWanJi> NavItemForWanJiList = new List<NavItemForWanJi>() {
            new NavItemForWanJi(){Name="优化加速",Image=new System.Windows.Media.Imaging.BitmapImage(new Uri("../Assets/WanJiForDesktop/SpeedUp.png",UriKind.Relative)),ImageActive=new System.Windows.Media.Imaging.BitmapImage(new Uri("../Assets/WanJiForDesktop/SpeedUp_hl.png",UriKind.Relative)),NavItemType=WanJiType.SpeedUp },
            new NavItemForWanJi(){Name="系统清理",Image=new System.Windows.Media.Imaging.BitmapImage(new Uri("../Assets/WanJiForDesktop/SystemCleanUp.png",UriKind.Relative)),ImageActive=new System.Windows.Media.Imaging.BitmapImage(new Uri("../Assets/WanJiForDesktop/SystemCleanUp_hl.png",UriKind.Relative)),NavItemType=WanJiType.SystenClean },
            new NavItemForWanJi(){Name="电池管理",Image=new System.Windows.Media.Imaging.BitmapImage(new Uri("../Assets/WanJiForDesktop/BatteryManager.png",UriKind.Relative)),ImageActive=new System.Windows.Media.Imaging.BitmapImage(new Uri("../Assets/WanJiForDesktop/BatteryManager_hl.png",UriKind.Relative)),NavItemType=WanJiType.BatteryManager },
            new NavItemForWanJi(){Name="设备信息",Image=new System.Windows.Media.Imaging.BitmapImage(new Uri("../Assets/WanJiForDesktop/DeviceInfo.png",UriKind.Relative)),ImageActive=new System.Windows.Media.Imaging.BitmapImage(new Uri("../Assets/WanJiForDesktop/DeviceInfo_hl.png",UriKind.Relative)),NavItemType=WanJiType.DeviceInfo },
             new NavItemForWanJi(){Name="指南针",Image=new System.Windows.Media.Imaging.BitmapImage(new Uri("../Assets/WanJiForDesktop/Compass.png",UriKind.Relative)),ImageActive=new System.Windows.Media.Imaging.BitmapImage(new Uri("../Assets/WanJiForDesktop/Compass_hl.png",UriKind.Relative)),NavItemType=WanJiType.Compass },
             new NavItemForWanJi(){Name="壁纸更换",Image=new System.Windows.Media.Imaging.BitmapImage(new Uri("../Assets/WanJiForDesktop/WallPaperChange.png",UriKind.Relative)),ImageActive=new System.Windows.Media.Imaging.BitmapImage(new Uri("../Assets/WanJiForDesktop/WallPaperChange_hl.png",UriKind.Relative)),NavItemType=WanJiType.WallPaper },
             new NavItemForWanJi(){Name="网速测试",Image=new System.Windows.Media.Imaging.BitmapImage(new Uri("../Assets/WanJiForDesktop/NetworkSpeedTest.png",UriKind.Relative)),ImageActive=new System.Windows.Media.Imaging.BitmapImage(new Uri("../Assets/WanJiForDesktop/NetworkSpeedTest_hl.png",UriKind.Relative)),NavItemType=WanJiType.NetworkSpeedTest },
            new NavItemForWanJi(){Name="屏幕坏点检测",Image=new System.Windows.Media.Imaging.BitmapImage(new Uri("../Assets/WanJiForDesktop/ScreenCheck.png",UriKind.Relative)),ImageActive=new System.Windows.Media.Imaging.BitmapImage(new Uri("../Assets/WanJiForDesktop/ScreenCheck_hl.png",UriKind.Relative)),NavItemType=WanJiType.ScreenCheck },
            new NavItemForWanJi(){Name="自定义全局手势",Image=new System.Windows.Media.Imaging.BitmapImage(new Uri("../Assets/WanJiForDesktop/Gesture.png",UriKind.Relative)),ImageActive=new System.Windows.Media.Imaging.BitmapImage(new Uri("../Assets/WanJiForDesktop/Gesture_hl.png",UriKind.Relative)),NavItemType=WanJiType.Gesture },
        };
        public NavControlForWanJiOfDesktop()
        {
            this.InitializeComponent();
            // Binding waits for Loaded, so SelectedItem set through SetCurrentSelection before
            // then finds no bound items in the box.
            this.Loaded += NavControlForWanJiOfDesktop_Loaded;
        }

        private void NavControlForWanJiOfDesktop_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            NavListBoxForWanJi.ItemsSource = NavItemForWanJiList;
        }

        /// <summary>
        /// Tracks the last item that may stay selected; until one is picked it holds the enum's
        /// default value.
        /// </summary>
        private WanJiType CurrentSelectedType;
        private void NavListBoxForWanJi_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            NavItemForWanJi selectedItem = NavListBoxForWanJi.SelectedItem as NavItemForWanJi;
            if (selectedItem != null)
            {
                // Of the nine entries, all but Gesture are listed here.
                switch (selectedItem.NavItemType)
                {
                    case WanJiType.SpeedUp:
                    case WanJiType.SystenClean:
                    case WanJiType.BatteryManager:
                    case WanJiType.DeviceInfo:
                    case WanJiType.Compass:
                    case WanJiType.WallPaper:
                    case WanJiType.NetworkSpeedTest:
                    case WanJiType.ScreenCheck:
                        CurrentSelectedType = selectedItem.NavItemType;
                        break;
                    default:
                        // Re-selecting the previous item raises SelectionChanged again, so the
                        // listener first gets the restored type and then, from the code below, the
                        // Gesture type.
                        SetCurrentSelection(CurrentSelectedType);
                        break;
                }

                // This runs for the fallback case too, so a click on Gesture still reaches the
                // listener.
                if (NavForWanJiClicked != null)
                {
                    NavForWanJiClicked(new NavForWanJiClickedEventArgs(selectedItem.NavItemType));
                }

            }
        }

        /// <summary>
        /// Does a linear search by type and selects the first match; an unknown type leaves both
        /// the box and CurrentSelectedType unchanged.
        /// </summary>
        public void SetCurrentSelection(WanJiType wanjiType)
        {
            foreach (NavItemForWanJi navitem in NavItemForWanJiList)
            {
                if (navitem.NavItemType == wanjiType)
                {
                    NavListBoxForWanJi.SelectedItem = navitem;
                    CurrentSelectedType = wanjiType;
                    return;
                }
            }
        }
    }
    /// <summary>
    /// Carries the type of the picked entry, including one the list refused to keep selected.
    /// </summary>
    public class NavForWanJiClickedEventArgs : EventArgs
    {
        public WanJiType wanjiType;
        public NavForWanJiClickedEventArgs(WanJiType wanjiType)
        {
            this.wanjiType = wanjiType;
        }
    }
}
