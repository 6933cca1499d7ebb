/*
 * Shows a compass rose that turns against the device heading and, when a compass exists, the
 * current latitude and longitude in degrees, minutes and seconds. The constructor looks for a
 * compass sensor. Only when it finds one does it set up a geolocator and show the compass area;
 * otherwise it shows the no-compass area. The Loaded handler then attaches the sensor and position
 * events, and both data handlers pass their UI updates through the Dispatcher. Without a compass
 * the geolocator is never created, so no position is shown either.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Windows.Devices.Geolocation;
using Windows.Devices.Sensors;
using NorleDex.Common;
using NorleDex.Models;


namespace NorleDex.Pad_Pages.WanJi
{
    public partial class CompassPage : Page
    {
        /// <summary>
        /// Null when the device has no compass. The geolocator below is created only when this is
        /// set, so later code tests both through this field alone.
        /// </summary>
        private Compass compassManager;
        private Geolocator geolocatorManager;

        public CompassPage()
        {
            InitializeComponent();
            // The pad main page may not exist yet, so the navigation menu is switched only when it
            // does.
            if (NorleDex.Models.PublicStatic.PadModeMainPage != null)
            {
                NorleDex.Models.PublicStatic.PadModeMainPage.SetNavControlMenuType(Controls.NavControlForPage.MenuType.BtnForWanji);
            }
            NorleDex.Models.PublicStatic.CurrentPageKey = "WanJiCompass";
            this.compassManager = Compass.GetDefault();
            if (compassManager != null)
            {
                // Readings are requested about once per 1000 ms. The geolocator below uses the
                // same interval and reports a move only after 100 metres.
                this.compassManager.ReportInterval = 1000;

                this.geolocatorManager = new Geolocator();
                geolocatorManager.ReportInterval=1000;
                geolocatorManager.DesiredAccuracy= PositionAccuracy.Default;
                geolocatorManager.MovementThreshold=100;
                area_Compass.Visibility = Visibility.Visible;
            }
            else
            {
                DebugHelper.PrintMsgInConsole("不支持指南针");
                area_NoCompass.Visibility = Visibility.Visible;
            }
            Loaded += CompassPage_Loaded;
        }

        private void CompassPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing first means the sensor and position handlers are attached only once,
            // even if the page is loaded again.
            Loaded -= CompassPage_Loaded;
            if (compassManager != null)
            {
                compassManager.ReadingChanged += compassManager_ReadingChanged;
                geolocatorManager.StatusChanged += Geolocator_StatusChanged;
                geolocatorManager.PositionChanged += Geolocator_PositionChanged;
            }
        }

        private void compassManager_ReadingChanged(Compass sender, CompassReadingChangedEventArgs args)
        {
            // The rose is rotated opposite to the heading so north stays pointing north. The
            // labels are rotated back by the same angle so they stay upright. For example, a
            // heading of 30 gives degree 330. A sensor without a true-north heading gives the
            // magnetic one. The sensor event arrives off the UI thread, so the update is
            // marshalled through the Dispatcher.
            double degree = 360 - (float)(args.Reading.HeadingTrueNorth.HasValue ? args.Reading.HeadingTrueNorth.Value : args.Reading.HeadingMagneticNorth);
            Dispatcher.BeginInvoke(new Action(()=> 
            {
                Transform.Angle = degree;
                Transform90.Angle = -degree;
                Transform120.Angle = -degree;
                Transform150.Angle = -degree;
                Transform180.Angle = -degree;
                Transform210.Angle = -degree;
                Transform240.Angle = -degree;
                Transform270.Angle = -degree;
                Transform300.Angle = -degree;
                Transform330.Angle = -degree;
                Transform0.Angle = -degree;
                Transform30.Angle = -degree;
                Transform60.Angle = -degree;
                TransformEast.Angle = -degree;
                TransformSouth.Angle = -degree;
                TransformWest.Angle = -degree;
                TransformNorth.Angle = -degree;
                // The "0" format rounds to whole degrees, so a heading of 0 shows as "360°", and
                // so does 0.4, since 360 - 0.4 = 359.6.
                Result.Text = degree.ToString("0") + "°";
            }));
        }

        private void Geolocator_StatusChanged(Geolocator sender, StatusChangedEventArgs args)
        {
            // Only these three states raise a toast; Ready, Initializing and NotInitialized pass
            // silently.
            switch (args.Status)
            {
                case PositionStatus.Disabled:
                    ToastHelp.ShowPadToast("位置服务设置被禁用", 2);
                    break;
                case PositionStatus.NotAvailable:
                    ToastHelp.ShowPadToast("无法使用", 2);
                    break;
                case PositionStatus.NoData:
                    ToastHelp.ShowPadToast("无数据", 2);
                    break;
            }
        }

        private void Geolocator_PositionChanged(Geolocator sender, PositionChangedEventArgs args)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // Degrees, minutes and seconds; for example, 31.234567 shows as 31°14'04.44".
                LatitudeText.Text = ToDegreeMinuteSecond(args.Position.Coordinate.Latitude);
                LongitudeText.Text = ToDegreeMinuteSecond(args.Position.Coordinate.Longitude);
            }));
        }

        /// <summary>
        /// 转换为度分秒，秒保留两位小数
        /// </summary>
        private static string ToDegreeMinuteSecond(double value)
        {
            // Working in whole hundredths of an arc-second (3600 × 100 per degree) and rounding
            // once lets 59.996 seconds carry into the next minute instead of showing 60.00. The
            // sign is taken from the input and the magnitude is split on its own, so -0.5 gives
            // "-0°30'00.00"" even though its whole degrees are 0.
            long hundredths = (long)Math.Round(Math.Abs(value) * 360000);
            return string.Format("{0}{1}°{2:00}'{3:00.00}\"", value < 0 ? "-" : "", hundredths / 360000, hundredths / 6000 % 60, hundredths % 6000 / 100.0);
        }
    }
}
