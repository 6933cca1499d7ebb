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
        private Compass compassManager;
        private Geolocator geolocatorManager;

        public CompassPage()
        {
            InitializeComponent();
            if (NorleDex.Models.PublicStatic.PadModeMainPage != null)
            {
                NorleDex.Models.PublicStatic.PadModeMainPage.SetNavControlMenuType(Controls.NavControlForPage.MenuType.BtnForWanji);
            }
            NorleDex.Models.PublicStatic.CurrentPageKey = "WanJiCompass";
            this.compassManager = Compass.GetDefault();
            if (compassManager != null)
            {
                // Readings are requested about once per second. The geolocator is only created
                // when a compass exists, so devices without one show the fallback panel and never
                // get position updates.
                this.compassManager.ReportInterval = 1000;

                this.geolocatorManager = new Geolocator();
                geolocatorManager.ReportInterval=1000;
                geolocatorManager.DesiredAccuracy= PositionAccuracy.Default;
                // The movement threshold is in meters, so position events are suppressed until the
                // device moves about 100 m.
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
            // heading of 30 gives degree 330. The sensor event arrives off the UI thread, so the
            // update is marshalled through the Dispatcher.
            double degree = 360 - (float)args.Reading.HeadingTrueNorth.Value;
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
                Result.Text = degree.ToString("0") + "°";
            }));
        }

        private void Geolocator_StatusChanged(Geolocator sender, StatusChangedEventArgs args)
        {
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
                // The value is formatted to six decimals with '°' replacing the point, and the
                // last six digits are then split as two digits before "'" and "." and two after.
                // For example, 31.234567 shows as 31°2345'67.", so it shows decimal digits and is
                // not converted to minutes and seconds.
                string latitudeStr = args.Position.Coordinate.Latitude.ToString("0.000000").Replace('.', '°');
                string longitudeStr = args.Position.Coordinate.Longitude.ToString("0.000000").Replace('.', '°');
                LatitudeText.Text = string.Format("{0}'{1}.{2}\"", latitudeStr.Substring(0, latitudeStr.Length - 4), latitudeStr.Substring(latitudeStr.Length - 4, 2), latitudeStr.Substring(latitudeStr.Length - 2, 2));
                LongitudeText.Text = string.Format("{0}'{1}.{2}\"", longitudeStr.Substring(0, longitudeStr.Length - 4), longitudeStr.Substring(longitudeStr.Length - 4, 2), longitudeStr.Substring(longitudeStr.Length - 2, 2));
            }));
        }
    }
}
