/*
 * Shows the battery charge as a circle filled to the charge level with a wobbling water surface,
 * plus the percentage and an hours-and-minutes estimate. On Loaded the page reads the
 * Win32_Battery object over WMI, passes it to GetBatteryInfo and starts a WMI listener that feeds
 * later changes back into GetBatteryInfo. The first reading starts timer2, which raises the drawn
 * level in 0.01 steps until it passes batteryPrecent and then starts timer, which moves the
 * surface's Bezier control points every 500 ms. Later readings redraw the level directly. Timer
 * and WMI callbacks run off the UI thread and change shapes only through the Dispatcher.
 */
using System;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using NorleDex.Models;
using NorleDex.Common;
using NorleDex.Expand;

namespace NorleDex.PageViews.WanJi
{
    /// <summary>
    /// BatteryManagerPage.xaml 的交互逻辑
    /// </summary>
    public partial class BatteryManagerPage : Page
    {
        /// <summary>
        /// Drives TimerCallbackOfWaterAnimation every 500 ms; stays null until the fill animation
        /// ends or a later reading starts it.
        /// </summary>
        private Timer timer;
        /// <summary>
        /// Drives the fill animation at a 1 ms period; it is swapped to null with
        /// Interlocked.Exchange, so only one of the fill callback and Unloaded gets it to dispose.
        /// </summary>
        private Timer timer2;
        /// <summary>
        /// Latest charge as a fraction from 0 to 1, so 73 % is 0.73; timer callbacks read it on
        /// pool threads.
        /// </summary>
        private double batteryPrecent;
        /// <summary>
        /// 第一次加载
        /// </summary>
        private bool isFirstLoad = true;

        /// <summary>
        /// Level currently drawn by the fill animation, as a fraction that grows by 0.01 per tick.
        /// </summary>
        private double currIndex = 0.0;

        /// <summary>
        /// Band 15 units above and below the waterline, clamped to the 0..180 drawing box; the
        /// wobble picks control-point heights inside it.
        /// </summary>
        private double upY = 0.0;
        private double downY = 0.0;
        /// <summary>
        /// Half-chord width and waterline height from GetXYPoint for the current charge.
        /// </summary>
        private double[] currXY = new double[2];

        /// <summary>
        /// Used only inside Dispatcher callbacks, so every draw happens on the UI thread.
        /// </summary>
        private Random r;

        /// <summary>
        /// 电池信息监听器
        /// </summary>
        private ManagementEventWatcher mew;

        public BatteryManagerPage()
        {
            InitializeComponent();

            //初始化UI
            PublicStatic.PadModeMainPage.SetNavControlMenuType(Controls.NavControlForPage.MenuType.BtnForWanji);
            PublicStatic.CurrentPageKey = "WanJiBatteryManager";

            // Seeded from the time stamp.
            r = new Random(ExpendForTime.GetTimeStampInt());

            this.Loaded += BatteryManagerPage_Loaded;
            this.Unloaded += BatteryManagerPage_Unloaded;
        }

        /// <summary>
        /// Stops the listener and the timers when the page leaves; Loaded starts the listener and
        /// the wobble again.
        /// </summary>
        private void BatteryManagerPage_Unloaded(object sender, RoutedEventArgs e)
        {
            if (mew != null)
            {
                mew.Stop();
                mew.Dispose();
                mew = null;
            }
            Timer fillTimer = Interlocked.Exchange(ref timer2, null);
            if (fillTimer != null)
            {
                fillTimer.Dispose();
            }
            if (timer != null)
            {
                timer.Dispose();
                timer = null;
            }
        }

        /// <summary>
        /// With no battery instance the page shows the no-battery panel and stops, so no listener
        /// or timer is started. Otherwise the first reading goes through GetBatteryInfo while
        /// isFirstLoad is still true, which starts the fill animation, and only then is the
        /// listener attached.
        /// </summary>
        private async void BatteryManagerPage_Loaded(object sender, RoutedEventArgs e)
        {
            //电池
            ManagementObject mo = await DeviceInfoHelper.GetManagmentObject("Win32_Battery");
            if (mo == null)
            {
                DebugHelper.PrintMsgInConsole("没有检测到电池");

                area_Battery.Visibility = Visibility.Collapsed;
                area_NoBattery.Visibility = Visibility.Visible;

                return;
            }
            else
            {
                area_NoBattery.Visibility = Visibility.Collapsed;
                area_Battery.Visibility = Visibility.Visible;

                GetBatteryInfo(mo);

                BatteryStatusListener();


                //使用Winform获取电池电量
                PropertyInfo[] properties = typeof(System.Windows.Forms.PowerStatus).GetProperties();
                foreach (PropertyInfo property in properties)
                {
                        object value = property.GetValue(System.Windows.Forms.SystemInformation.PowerStatus, null);
                        DebugHelper.PrintMsgInConsole("\r\nThe value of the " + property.Name + " property is: " + value.ToString());
                }
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread at the 1 ms period, and ticks can overlap because Timer
        /// does not wait for the previous callback. For a charge of 0.5 the level is drawn at 0,
        /// 0.01, 0.02 and so on, and stops after about 51 ticks.
        /// </summary>
        private async void TimerCallbackOfBatteryQuantity(object state)
        {
            await this.Dispatcher.BeginInvoke(new Action(() =>
            {
                DisplayBatteryQuantity(currIndex);
                currIndex += 0.01;
            }));

            // currIndex is read here without waiting for the queued increment, so the check may
            // lag by one step; several ticks can reach this branch, and only the one that takes
            // timer2 goes on.
            if (currIndex > batteryPrecent)
            {
                Timer fillTimer = Interlocked.Exchange(ref timer2, null);
                if (fillTimer == null)
                {
                    return;
                }
                fillTimer.Dispose();

                await this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Green only at full charge (1.0), grey otherwise.
                    if (batteryPrecent >= 1)
                    {
                        BatteryEllipseBorder.Background = new SolidColorBrush(Color.FromRgb(125, 242, 22));
                    }
                    else
                    {
                        BatteryEllipseBorder.Background = new SolidColorBrush(Color.FromRgb(196, 196, 196));
                    }
                }));

                // Example: 0.5 gives currXY (90, 90) and a band of 75..105; 0.95 gives about
                // (39.2, 9) and, after clamping, a band of 0..24.
                currXY = GetXYPoint(batteryPrecent);
                upY = currXY[1] - 15.0;
                downY = currXY[1] + 15.0;
                upY = upY < 0 ? 0.0 : upY;
                downY = downY > 180 ? 180 : downY;

                timer = new Timer(TimerCallbackOfWaterAnimation, null, TimeSpan.FromSeconds(0), TimeSpan.FromMilliseconds(500));
            }
        }

        /// <summary>
        /// Moves only the control points of both surfaces. Point1 gets an x in 90..90+half-chord
        /// and Point2 an x in 90−half-chord..90, each with a height from upY..downY. The end points
        /// set by DisplayBatteryQuantity do not move, so the surface stays within the chord and the
        /// band.
        /// </summary>
        private void TimerCallbackOfWaterAnimation(object state)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                OutterBezierSeg.Point1 = new Point(r.NextDouble() * currXY[0] + 90, r.NextDouble() * (downY - upY) + upY);
                OutterBezierSeg.Point2 = new Point(90 - r.NextDouble() * currXY[0], r.NextDouble() * (downY - upY) + upY);
                InnerBezierSeg.Point1 = new Point(r.NextDouble() * currXY[0] + 90, r.NextDouble() * (downY - upY) + upY);
                InnerBezierSeg.Point2 = new Point(90 - r.NextDouble() * currXY[0], r.NextDouble() * (downY - upY) + upY);
            }));
        }

        /// <summary>
        /// Maps a charge fraction to the water surface in a circle of radius 90 inside a 180 box:
        /// filled height h is fraction×180, waterline y is 180−h and half-chord x is
        /// √(90²−(90−h)²). Example: 0.25 gives h 45, y 135 and x ≈ 77.9.
        /// </summary>
        private double[] GetXYPoint(double batteryQuantity)
        {
            double r = 90.0;

            batteryQuantity = batteryQuantity * 2.0 * r;
            double y = 2.0 * r - batteryQuantity;

            double x = Math.Sqrt(Math.Pow(r, 2) - Math.Pow(r - batteryQuantity, 2));

            return new double[] { x, y };
        }

        /// <summary>
        /// Builds both water shapes for a fill fraction. Each is an arc along the circle from the
        /// left chord end p1 to the right end p2, then a Bezier back to p1 with control points at
        /// one and two thirds of the chord, so the surface starts flat. Example: 0.25 gives p1 ≈
        /// (12.1, 135), p2 ≈ (167.9, 135) and control points near x 64.0 and 116.0.
        /// </summary>
        private void DisplayBatteryQuantity(double batteryQuantity)
        {
            int r = 90;

            batteryQuantity = batteryQuantity * 2 * r;

            Point p1, p2;
            double x_offset;
            double y_offset;
            bool b = false;
            // Above half full the arc below the chord spans more than half the circle, so
            // IsLargeArc is set.
            if (batteryQuantity > r)
            {
                b = true;

                x_offset = Math.Sqrt(Math.Pow(r, 2) - Math.Pow(r - batteryQuantity, 2));
                y_offset = 2 * r - batteryQuantity;

                p1 = new Point(r - x_offset, y_offset);
                p2 = new Point(r + x_offset, y_offset);
            }
            else if (batteryQuantity == r)
            {
                // Exactly half full: the chord is the horizontal diameter at y 90.
                x_offset = r;
                y_offset = 90;


                p1 = new Point(0, 90);
                p2 = new Point(180, 90);
            }
            else
            {
                // The squared term gives the same value as in the first branch; only the large-arc
                // flag differs.
                x_offset = Math.Sqrt(Math.Pow(r, 2) - Math.Pow(batteryQuantity - r, 2));
                y_offset = 2 * r - batteryQuantity;

                p1 = new Point(r - x_offset, y_offset);
                p2 = new Point(r + x_offset, y_offset);
            }


            // x is the left chord end; the control points sit one and two thirds of the way along
            // the chord width 2·x_offset.
            double x = r - x_offset;
            double left_point = 2.0 * x_offset / 3.0 + x;
            double right_point = 2.0 * x_offset / 3.0 * 2.0 + x;


            InnerPathFigure.StartPoint = p1;
            InnerArcSeg.Point = p2;
            InnerArcSeg.IsLargeArc = b;

            InnerBezierSeg.Point1 = new Point(left_point, y_offset);
            InnerBezierSeg.Point2 = new Point(right_point, y_offset);
            InnerBezierSeg.Point3 = p1;



            OutterPathFigure.StartPoint = p1;
            OutterArcSeg.Point = p2;
            OutterArcSeg.IsLargeArc = b;

            OutterBezierSeg.Point1 = new Point(left_point, y_offset);
            OutterBezierSeg.Point2 = new Point(right_point, y_offset);
            OutterBezierSeg.Point3 = p1;
        }


        /// <summary>
        /// 监听电池信息改变
        /// </summary>
        private void BatteryStatusListener()
        {
            // Polls WMI every 10 seconds for modifications to any Win32_Battery instance. The
            // watcher is kept in mew so that Unloaded can stop it.
            WqlEventQuery wqlEQ = new WqlEventQuery("__InstanceModificationEvent", TimeSpan.FromSeconds(10),
                "TargetInstance ISA 'Win32_Battery'"); //类似于WMI的触发器
            mew = new ManagementEventWatcher(wqlEQ);//侦听器模式的订阅
            //添加新的事件处理
            mew.EventArrived += delegate (object ss, EventArrivedEventArgs ee)
            {
                // Runs on a WMI thread. GetBatteryInfo pulls the battery out of this event's
                // TargetInstance and sends its UI work through the Dispatcher.
                if (ee.NewEvent != null)
                {
                    GetBatteryInfo(ee.NewEvent);
                }
            };

            mew.Start();
        }

        /// <summary>
        /// Accepts either the battery ManagementObject from Loaded or the listener's event object.
        /// It updates the percentage text and the time estimate on the UI thread. On the first call
        /// it starts the fill animation; on later calls it redraws the level, colour and wobble
        /// band directly.
        /// </summary>
        private async void GetBatteryInfo(ManagementBaseObject mobj)
        {
            StringBuilder sb = new StringBuilder();
            foreach (PropertyData pd in mobj.Properties)
            {
                sb.Append(pd.Name);
                sb.Append(":");
                sb.Append(pd.Value == null ? "" : pd.Value.ToString());
                sb.Append("\n");
            }
            sb.Append("\n");
            DebugHelper.PrintMsgInConsole(sb.ToString());


            ManagementBaseObject mo;
            if (mobj is ManagementObject) mo = mobj;
            else mo = (ManagementBaseObject)mobj["TargetInstance"];


            //获取电池当前电量百分比
            PropertyData propertyData = mo.Properties["EstimatedChargeRemaining"];//字段合集中，EstimatedChargeRemaining:电池电量百分比， EstimatedRunTime 预估剩余电池时间 以分钟为单位
            //获取电池预估运行时间（分钟）
            PropertyData runData = mo.Properties["EstimatedRunTime"];
            int runTime = Convert.ToInt32(runData.Value);

            await this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // propertyData is captured by the lambda and read on the UI thread.
                tb_BatteryQuantity.Text = propertyData.Value.ToString() + "%";
                UpdateRemainderBatteryInfo(propertyData.Value.ToString());
            }));


            //电池扇形
            batteryPrecent = Convert.ToInt32(propertyData.Value) / 100.0;
            // isFirstLoad is never set back, so when the same page is loaded again after Unloaded
            // it draws the level directly instead of replaying the fill.
            if (isFirstLoad == true)
            {
                timer2 = new Timer(TimerCallbackOfBatteryQuantity, null, TimeSpan.FromSeconds(0), TimeSpan.FromMilliseconds(1));

                isFirstLoad = false;
            }
            else
            {
                await this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    DisplayBatteryQuantity(batteryPrecent);
                    if (batteryPrecent >= 1)
                    {
                        BatteryEllipseBorder.Background = new SolidColorBrush(Color.FromRgb(125, 242, 22));
                    }
                    else
                    {
                        BatteryEllipseBorder.Background = new SolidColorBrush(Color.FromRgb(196, 196, 196));
                    }
                }));

                //电池水面动画
                currXY = GetXYPoint(batteryPrecent);
                upY = currXY[1] - 15.0;
                downY = currXY[1] + 15.0;
                upY = upY < 0 ? 0.0 : upY;
                downY = downY > 180 ? 180 : downY;

                // Starts the wobble only when it is not running, as after the page is loaded again
                // and Unloaded has cleared timer.
                if (timer == null)
                {
                    await this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        BatteryEllipseBorder.Background = new SolidColorBrush(Color.FromRgb(196, 196, 196));
                    }));

                    timer = new Timer(TimerCallbackOfWaterAnimation, null, TimeSpan.FromSeconds(0), TimeSpan.FromMilliseconds(500));
                }
            }
        }


        /// <summary>
        /// 更新剩余电量信息
        /// </summary>
        private void UpdateRemainderBatteryInfo(string remainder)
        {
            // Spreads the percentage over a fixed 240-minute span: 37 % gives 88.8, which is cut
            // to 88 minutes and shown as 1 hour 28 minutes.
            int time = (int)(Convert.ToDouble(remainder) / 100.0 * 240.0);

            run_RuntimeHours.Text = (time / 60).ToString();
            run_RuntimeMinues.Text = (time % 60).ToString();
        }

        #region 头部导航栏

        private void LayoutGrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// 底部导航栏消息
        /// </summary>
        private void NavControlForPage_OnNavigationClick(object sender, Controls.NavControlForPage.NavEventArgs e)
        {

        }


        private void SaveToggle_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void SaveToggle_Unchecked(object sender, RoutedEventArgs e)
        {
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            CommonHelper.OpenPowerConfig();
        }
        #endregion
    }
}
