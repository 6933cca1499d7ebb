/*
 * Shows the machine's battery charge as a circle that fills from the bottom with a wavy,
 * water-like surface, plus a percentage and an estimated run time. On load it queries
 * Win32_Battery through WMI; with no battery it shows a placeholder area, otherwise GetBatteryInfo
 * reads the charge and a WMI watcher calls GetBatteryInfo again on each battery change. The first
 * reading starts timer2, which grows the fill from 0 toward the charge in 0.01 steps; once past
 * it, a tick disposes timer2 and starts timer, which moves the wave every 500 ms. Timer and WMI
 * callbacks push all drawing through the Dispatcher and share currIndex, batteryPrecent, currXY,
 * upY and downY.
 */
using System;
using System.CodeDom.Compiler;
using System.Management;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using NorleDex.Common;
using NorleDex.Common.Expand;
using NorleDex.Expand;
using NorleDex.Models;

namespace NorleDex.WindowViews.WanJi
{
    public partial class BatteryManagerPageForWindow : Page
    {
        /// <summary>
        /// Wave timer; started when the fill animation ends, or by a later GetBatteryInfo call if
        /// it is still null.
        /// </summary>
        private Timer timer = null;
        /// <summary>
        /// Fill timer ticking every 1 ms; swapped to null and disposed when the fill passes the
        /// charge.
        /// </summary>
        private Timer timer2 = null;
        /// <summary>
        /// Charge as a fraction from 0 to 1, e.g. 75% is stored as 0.75.
        /// </summary>
        private double batteryPrecent = 0;
        /// <summary>
        /// Fill level drawn so far by the fill animation, in the same 0–1 range.
        /// </summary>
        double currIndex = 0d;
        /// <summary>
        /// Vertical band for the wave's control points: 15 units above and below the surface,
        /// clamped to 0..180.
        /// </summary>
        double upY, downY;
        /// <summary>
        /// Half-width and height of the surface chord, as returned by GetXYPoint.
        /// </summary>
        double[] currXY;
        Random r = null;

        /// <summary>
        /// Only the first reading runs the fill animation; later readings draw the level directly.
        /// </summary>
        private bool isFirstLoad = true;

        public BatteryManagerPageForWindow()
        {
            this.InitializeComponent();

            // Records this page as the current one in PublicStatic.
            PublicStatic.CurrentPageKey = "WanJiBatteryManager";
            // Random source for the wave, seeded from the current timestamp.
            r = new Random(ExpendForTime.GetTimeStampInt());

            this.Loaded += BatteryManagerPageForWindow_Loaded;
        }

        private async void BatteryManagerPageForWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // A null result is treated as no battery.
            var mobj = await DeviceInfoHelper.GetManagmentObject("Win32_Battery");
            if (mobj == null)
            {
                DebugHelper.PrintMsgInConsole("没有检测到电池");

                area_Battery.Visibility = Visibility.Collapsed;
                area_NoBattery.Visibility = Visibility.Visible;
            }
            else
            {
                area_NoBattery.Visibility = Visibility.Collapsed;
                area_Battery.Visibility = Visibility.Visible;

                // Draws the current charge first, then starts listening for changes.
                GetBatteryInfo(mobj);

                BatteryStatusListener();

                // Logs every PowerStatus property through reflection to the debug console; the
                // display is not affected.
                PropertyInfo[] propInfo = typeof(System.Windows.Forms.PowerStatus).GetProperties();
                for (int i = 0; i < propInfo.Length; i++)
                {
                    object value = propInfo[i].GetValue(System.Windows.Forms.SystemInformation.PowerStatus, null);
                    DebugHelper.PrintMsgInConsole("\r\nThe value of the " + propInfo[i].Name + " property is: " + value.ToString());
                }
            }
        }

        /// <summary>
        /// Each tick draws currIndex on the UI thread and raises it by 0.01, checking only after
        /// that update; a charge of 0.75 takes about 76 ticks before currIndex exceeds it.
        /// </summary>
        private async void TimerCallbackOfBatteryQuantity(object state)
        {
            await this.Dispatcher.BeginInvoke(new Action(() =>
            {
                DisplayBatteryQuantity(currIndex);
                currIndex += 0.01d;
            }));
            if (currIndex > batteryPrecent)
            {
                // Only the tick that takes the fill timer goes on; overlapping ticks stop here.
                Timer fillTimer = Interlocked.Exchange(ref timer2, null);
                if (fillTimer == null)
                {
                    return;
                }
                fillTimer.Dispose();
                await this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // One border color is used at a full charge of 1.0 or more, another below it.
                    if (batteryPrecent >= 1)
                    {
                        BatteryEllipseBorder.Background = new SolidColorBrush(Color.FromRgb(125, 242, 22));
                    }
                    else
                    {
                        BatteryEllipseBorder.Background = new SolidColorBrush(Color.FromRgb(196, 196, 196));
                    }
                }));

                // Computes the wave band for the final level: 0.75 gives surface y 45, so upY 30
                // and downY 60.
                currXY = GetXYPoint(batteryPrecent);
                upY = currXY[1] - 15;
                downY = currXY[1] + 15;
                upY = upY < 0 ? 0 : upY;
                downY = downY > 180 ? 180 : downY;
                // Starts the wave at once, repeating every 500 ms.
                timer = new Timer(TimerCallbackOfWaterAnimation,
                              null,
                              TimeSpan.FromSeconds(0),
                              TimeSpan.FromMilliseconds(500));
            }
        }

        /// <summary>
        /// Moves the control points of both surface curves to random spots: Point1 x in
        /// 90..90+half-width, Point2 x in 90-half-width..90, and every y within upY..downY, so the
        /// surface ripples inside the circle.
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
        /// 根据剩余电量比例，获取电量刻度在圆上的点坐标，范围：0-1
        /// 坐标原点：左上角
        /// X轴：向右；Y轴：向下
        /// </summary>
        /// <param name="batteryQuantity"></param>
        /// <returns></returns>
        private double[] GetXYPoint(double batteryQuantity)
        {
            // Circle of radius 90, 180 across; the level becomes a fill height from the bottom, y
            // is the surface line and x is half the chord there. Example: 0.25 gives height 45, y
            // 135 and x = sqrt(8100 - 2025) ≈ 77.9; 0.5 gives y 90 and x 90.
            double r = 90;
            batteryQuantity = batteryQuantity * 2 * r;
            double y = 2 * r - batteryQuantity;
            double x = Math.Sqrt(Math.Pow(r, 2) - Math.Pow(r - batteryQuantity, 2));

            return new double[] { x, y };
        }

        /// <summary>
        /// 根据电量值显示电池电量的值（范围：0-1）
        /// </summary>
        /// <param name="batteryQuantity"></param>
        private void DisplayBatteryQuantity(double batteryQuantity)
        {
            // Same geometry; above half full the arc must take the larger way around, so
            // isLargeArc is set. Example 0.75: height 135 > 90, x ≈ 77.9, y 45, chord from (12.1,
            // 45) to (167.9, 45).
            int r = 90;
            batteryQuantity = batteryQuantity * 2 * 90;

            Point startP, endP;
            double x, y;
            bool isLargeArc = false;
            if (batteryQuantity > r)
            {
                isLargeArc = true;
                x = Math.Sqrt(Math.Pow(r, 2) - Math.Pow(r - batteryQuantity, 2));
                y = 2 * r - batteryQuantity;
                startP = new Point(r - x, y);
                endP = new Point(r + x, y);
            }
            else if (batteryQuantity == r)
            {
                // Exactly half full: the chord is the horizontal diameter at y 90.
                x = r;
                y = 90;
                startP = new Point(0, 90);
                endP = new Point(180, 90);
            }
            else
            {
                x = Math.Sqrt(Math.Pow(r, 2) - Math.Pow(batteryQuantity - r, 2));
                y = 2 * r - batteryQuantity;
                startP = new Point(r - x, y);
                endP = new Point(r + x, y);
            }

            // The curve back from endP to startP has control points at one and two thirds of the
            // chord, closing the filled shape; for 0.75, x1 is 12.1, x2 ≈ 64.1 and x3 ≈ 116.0. The
            // wave timer later moves Point1 and Point2.
            double x1 = (r - x);
            double distance = 2 * x / 3;
            double x2 = distance + x1;
            double x3 = distance * 2 + x1;
            InnerPathFigure.StartPoint = startP;
            InnerArcSeg.Point = endP;
            InnerArcSeg.IsLargeArc = isLargeArc;
            InnerBezierSeg.Point1 = new Point(x2, y);
            InnerBezierSeg.Point2 = new Point(x3, y);
            InnerBezierSeg.Point3 = startP;

            OutterPathFigure.StartPoint = startP;
            OutterArcSeg.Point = endP;
            OutterArcSeg.IsLargeArc = isLargeArc;
            OutterBezierSeg.Point1 = new Point(x2, y);
            OutterBezierSeg.Point2 = new Point(x3, y);
            OutterBezierSeg.Point3 = startP;
        }

        private void BatteryStatusListener()
        {
            // WMI polls every 10 seconds for modifications to Win32_Battery instances, and each
            // event object is passed to GetBatteryInfo.
            WqlEventQuery query = new WqlEventQuery("__InstanceModificationEvent", TimeSpan.FromSeconds(10), "TargetInstance ISA 'Win32_Battery'");
            ManagementEventWatcher watcher = new ManagementEventWatcher(query);
            watcher.EventArrived += new EventArrivedEventHandler((ss, ee) =>
            {
                if (ee.NewEvent != null)
                {
                    GetBatteryInfo(ee.NewEvent);
                }
            });
            watcher.Start();
        }

        /// <summary>
        /// 获取电池相关信息
        /// </summary>
        /// <param name="mobj"></param>
        private async void GetBatteryInfo(ManagementBaseObject mobj)
        {
            // Logs every property of the received object to the debug console.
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

            ManagementBaseObject mobj2;
            // The initial query passes the battery object itself, while watcher events carry it
            // under TargetInstance.
            if (mobj is ManagementObject)
            {
                mobj2 = mobj;
            }
            else
            {
                mobj2 = mobj["TargetInstance"] as ManagementBaseObject;
            }

            PropertyData chargeRemaining = mobj2.Properties["EstimatedChargeRemaining"];//获取剩余电量
            PropertyData runTime = mobj2.Properties["EstimatedRunTime"];//获取电池可运行时间
            int runRemaintime = Convert.ToInt32(runTime.Value);

            // The text is set through the Dispatcher because this method also runs from WMI event
            // callbacks.
            await this.Dispatcher.BeginInvoke(new Action(() =>
            {
                tb_BatteryQuantity.Text = chargeRemaining.Value.ToString() + "%";

                UpdateRemainderBatteryInfo(chargeRemaining.Value.ToString());
            }));

            // e.g. a reading of 75 becomes 0.75.
            batteryPrecent = Convert.ToInt32(chargeRemaining.Value) / 100d;

            // The first reading animates the fill from empty; later readings redraw the level at
            // once.
            if (isFirstLoad)
            {
                timer2 = new Timer(TimerCallbackOfBatteryQuantity,
                              null,
                              TimeSpan.FromSeconds(0),
                              TimeSpan.FromMilliseconds(1));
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

                // Recomputes the wave band for the new level and starts the wave timer if the fill
                // animation has not started it yet.
                currXY = GetXYPoint(batteryPrecent);
                upY = currXY[1] - 15;
                downY = currXY[1] + 15;
                upY = upY < 0 ? 0 : upY;
                downY = downY > 180 ? 180 : downY;
                if (timer == null)
                {
                    await this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        BatteryEllipseBorder.Background = new SolidColorBrush(Color.FromRgb(196, 196, 196));
                    }));

                    timer = new Timer(TimerCallbackOfWaterAnimation,
                                      null,
                                      TimeSpan.FromSeconds(0),
                                      TimeSpan.FromMilliseconds(500));
                }
            }
        }

        /// <summary>
        /// 根据当前电池电量，更新剩余使用时间估算值
        /// 假设：满电可用时间是4个小时(240分钟)
        /// </summary>
        /// <param name="remainder"></param>
        private void UpdateRemainderBatteryInfo(string remainder)
        {
            // Assumes 240 minutes at full charge; "37" gives 88.8, truncated to 88, shown as 1 h
            // 28 min.
            int remainderMinutes = (int)(Convert.ToDouble(remainder) / 100 * 240);
            run_RuntimeHours.Text = (remainderMinutes / 60).ToString();
            run_RuntimeMinues.Text = (remainderMinutes % 60).ToString();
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
    }
}
