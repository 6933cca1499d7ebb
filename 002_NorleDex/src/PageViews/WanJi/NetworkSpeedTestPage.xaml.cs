/*
 * Runs a network speed test on a page whose DataContext is a NetInfo object, and animates a dial
 * needle and a progress value while it measures. On a click it times one HTTP GET for the ping
 * figure. It then downloads a fixed text file four times to get a download rate, and four more
 * times with each rate divided by a random factor to give the upload figure. Each rate is mapped
 * to a needle angle by ComputingAngle and slid there with SmoothSlide. A looping storyboard from
 * CreateAngleStoryBoard then keeps the needle swinging. The three phase storyboards are read from
 * page resources in the Loaded handler, so Button_Click relies on Loaded having run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using NorleDex.Common;
using static NorleDex.Controls.NavControlForPage;
using NorleDex.Expand;
using NorleDex.Models;
using NorleDex.WindowViews.WanJi;

namespace NorleDex.PageViews.WanJi
{
    /// <summary>
    /// NetworkSpeedTestPage.xaml 的交互逻辑
    /// </summary>
    public partial class NetworkSpeedTestPage : Page
    {
        /// <summary>
        /// Every download sample, upload samples included, requests this address, passed through
        /// ExpendForTime.ToTimeAddress on each request.
        /// </summary>
        private const string nestAddress = "http://downloads.example/cms/down10.txt";
        /// <summary>
        /// Set as the page's DataContext. Angle drives the needle and CurrentPrecent the progress.
        /// The result strings written to it appear once their panels are made visible.
        /// </summary>
        private NetInfo netInfo;
        public NetworkSpeedTestPage()
        {
            InitializeComponent();
            //初始化主界面导航控制菜单
            PublicStatic.PadModeMainPage.SetNavControlMenuType(MenuType.BtnForWanji);
            PublicStatic.CurrentPageKey = "WanJiNetworkSpeedTest";
            netInfo = new NetInfo();
            this.DataContext = netInfo;
            this.Loaded += NetworkSpeedTestPageForWindow_Loaded;
        }
        /// <summary>
        /// Filled in the Loaded handler. Button_Click starts and stops them around each phase, and
        /// its finally block stops all of them.
        /// </summary>
        private Storyboard sbPingStart, sbDownloadStart, sbUploadStart;
        private void NetworkSpeedTestPageForWindow_Loaded(object sender, RoutedEventArgs e)
        {
            sbPingStart = (Storyboard)this.Resources["pingStart"];
            sbDownloadStart = (Storyboard)this.Resources["downloadStart"];
            sbUploadStart = (Storyboard)this.Resources["uploadStart"];
        }

        /// <summary>
        /// Runs the whole test in order on the UI thread using awaits. The button is disabled at
        /// the start so a second test cannot begin until the finally block enables it again.
        /// </summary>
        private async void Button_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            btn.Content = "正在测速";
            btn.IsEnabled = false;
            // Each result panel stays hidden until its own phase has finished and written its
            // value.
            this.pingSpeed.Visibility = Visibility.Hidden;
            this.downloadSpeed.Visibility = Visibility.Hidden;
            this.uploadSpeed.Visibility = Visibility.Hidden;

            DateTime startTime = DateTime.Now;
            DateTime endTime = DateTime.Now;

            //仪表控件的动画flag
            int smoothTimes = 20;
            // Swing amplitude is r.Next(8) + 3, so the needle swings 3 to 10 degrees either side
            // of its target.
            int swingRandom = 8;
            int swingBase = 3;

            sbPingStart.Begin();
            Random r = new Random();
            // Before any real measurement, the needle moves to a random rate between 0 and
            // 10,485,760 so the dial shows movement during the ping.
            double speedTest = r.NextDouble() * 1024 * 1024 * 10;
            var targetAngle = ComputingAngle(speedTest);
            await SmoothSlide(netInfo.Angle, targetAngle, smoothTimes, "Angle");
            netInfo.Angle = targetAngle;

            // Five keyframes: target, below, target, above, target. The loop therefore starts and
            // ends on the measured angle.
            sbAngleStory = CreateAngleStoryBoard(targetAngle,
                targetAngle - (r.Next(swingRandom) + swingBase),
                targetAngle,
                targetAngle + (r.Next(swingRandom) + swingBase),
                targetAngle
                );
            sbAngleStory.Begin();
            #region ping测速
            startTime = DateTime.Now;
            try
            {
                // The ping figure is the elapsed milliseconds of a full HTTP GET. Any exception
                // from here to the end of the upload phase goes to the catch block.
                string httpData = await HttpHelp.GetString("http://www.baidu.com");
                endTime = DateTime.Now;

                double totalTime = (endTime - startTime).TotalMilliseconds;
                sbPingStart.Stop();
                string s;
                PingSpeedConverter(totalTime, out s);
                netInfo.PING = s;
                this.pingSpeed.Visibility = Visibility.Visible;
                #endregion
                #region 下载文件测速
                //下载文件总次数
                int downloadTimes = 4;
                //模拟上传测速总次数
                int uploadTimes = 4;
                List<double> downloadSpeeds = new List<double>();
                List<double> uploadSpeeds = new List<double>();
                // RepeatBehavior(60) plays the storyboard 60 times and then it stops on its own;
                // Stop after the loop ends it earlier.
                sbDownloadStart.RepeatBehavior = new RepeatBehavior(60);
                sbDownloadStart.Begin();
                // Progress advances in eighths. Download pass i ends at (i+1)/8 and upload pass i
                // at (i+5)/8, so the value reaches 1.0 after the last upload.
                for (int i = 0; i < downloadTimes; i++)
                {
                    startTime = DateTime.Now;
                    httpData = await HttpHelp.GetString(ExpendForTime.ToTimeAddress(nestAddress));
                    endTime = DateTime.Now;
                    // The current swing is paused before the needle slides to the new sample, and
                    // a new storyboard replaces it afterwards.
                    sbAngleStory.Pause();
                    // A null response adds no sample, but progress still advances.
                    if (httpData != null)
                    {
                        // The rate is string length per second of wall time. For example, 500,000
                        // characters in 0.5 s gives 1,000,000, which ComputingAngle maps to about
                        // 238.6 degrees.
                        speedTest = httpData.Length / (endTime - startTime).TotalSeconds;
                        downloadSpeeds.Add(speedTest);
                        targetAngle = ComputingAngle(speedTest);
                        await SmoothSlide(netInfo.Angle, targetAngle, smoothTimes, "Angle");
                        netInfo.Angle = targetAngle;
                        sbAngleStory = CreateAngleStoryBoard(targetAngle,
                            targetAngle - (r.Next(swingRandom) + swingBase),
                            targetAngle,
                            targetAngle + (r.Next(swingRandom) + swingBase),
                            targetAngle
                            );
                        sbAngleStory.Begin();
                    }

                    //计算百分比速度到数值速度的平滑过度
                    await SmoothSlide(netInfo.CurrentPrecent, (i + 1) *1.0/ (downloadTimes + uploadTimes), smoothTimes, "CurrentPrecent");
                }
                sbDownloadStart.Stop();
                string downLoadSpeed, downLoadType;
                // If every download returned null, the list is empty, Average throws
                // InvalidOperationException, and the catch block shows the toast.
                NetSpeedConverter(downloadSpeeds.Average(), out downLoadSpeed, out downLoadType);
                netInfo.DownloadSpeed = downLoadSpeed;
                netInfo.DownloadSpeedType = downLoadType;
                this.downloadSpeed.Visibility = Visibility.Visible;
                #endregion
                #region 模拟上传测速
                sbUploadStart.RepeatBehavior = new RepeatBehavior(60);
                sbUploadStart.Begin();
                for (int i = 0; i < uploadTimes; i++)
                {
                    startTime = DateTime.Now;
                    httpData = await HttpHelp.GetString(ExpendForTime.ToTimeAddress(nestAddress));
                    endTime = DateTime.Now;
                    sbAngleStory.Pause();
                    if (httpData != null)
                    {
                        speedTest = httpData.Length / (endTime - startTime).TotalSeconds;
                        //制造下载速度比本地较小的差距（本地速度可能大于在家用宽带带来的bug）
                        double tmp = 2 + r.NextDouble() * 3;
                        // The factor lies in [2, 5). For example, a 3,000,000 sample with a factor
                        // of 3 is recorded as 1,000,000.
                        speedTest = speedTest / tmp;
                        uploadSpeeds.Add(speedTest);
                        targetAngle = ComputingAngle(speedTest);
                        await SmoothSlide(netInfo.Angle, targetAngle, smoothTimes, "Angle");
                        netInfo.Angle = targetAngle;
                        sbAngleStory = CreateAngleStoryBoard(targetAngle,
                            targetAngle - (r.Next(swingRandom) + swingBase),
                            targetAngle,
                            targetAngle + (r.Next(swingRandom) + swingBase),
                            targetAngle
                            );
                        sbAngleStory.Begin();
                    }
                    //计算百分比速度到数值速度的平滑过度
                    await SmoothSlide(netInfo.CurrentPrecent, (i +downloadTimes+1) *1.0 / (downloadTimes + uploadTimes), smoothTimes, "CurrentPrecent");
                }
                // The last swing is paused, and the needle then slides back to the rest angle of
                // 60.
                sbAngleStory.Pause();
                sbUploadStart.Stop();
                string upLoadSpeed, upLoadType;
                NetSpeedConverter(uploadSpeeds.Average(), out upLoadSpeed, out upLoadType);
                netInfo.UploadSpeed = upLoadSpeed;
                netInfo.UploadSpeedType = upLoadType;
                this.uploadSpeed.Visibility = Visibility.Visible;
                #endregion
                //还原
                await SmoothSlide(netInfo.Angle, 60, smoothTimes, "Angle");
                
            }
            catch
            {
                // Any failure in any phase ends here. Results already shown stay visible.
                ToastHelp.ShowPadToast("当前网络不稳定，请稍后再试~",2);
            }
            finally {
                // Runs after both success and failure: every animation is stopped, the needle and
                // progress are reset to 60 and 0, and the button is enabled again.
                sbAngleStory.Stop();
                sbPingStart.Stop();
                sbDownloadStart.Stop();
                sbUploadStart.Stop();
                netInfo.Angle = 60;
                netInfo.CurrentPrecent = 0;
                btn.Content = "重新测速";
                btn.IsEnabled = true;
            }
        }
        /// <summary>
        /// 创建循环的指针动画
        /// </summary>
        /// <param name="angle">指针的4中状态角度</param>
        /// <returns></returns>
        private Storyboard sbAngleStory;
        /// <summary>
        /// Builds a forever-looping keyframe animation on angleRotate's Angle. Key i sits at 0.5*i
        /// seconds, so five angles make a 2-second cycle, which SpeedRatio 2 plays in 1 second.
        /// Values move linearly between keys.
        /// </summary>
        private Storyboard CreateAngleStoryBoard(params double[] angle)
        {
            DoubleAnimationUsingKeyFrames doubleAnimationUsingKeyFrames = new DoubleAnimationUsingKeyFrames();
            doubleAnimationUsingKeyFrames.RepeatBehavior = RepeatBehavior.Forever;
            //指针默认是一个比较频繁的状态改变
            doubleAnimationUsingKeyFrames.SpeedRatio = 2;
            //需要修改动画的属性
            Storyboard.SetTarget(doubleAnimationUsingKeyFrames, angleRotate);
            Storyboard.SetTargetProperty(doubleAnimationUsingKeyFrames, new PropertyPath("Angle"));

            //创建指针的4中状态动作
            for (int i = 0; i < angle.Length; i++)
            {
                LinearDoubleKeyFrame key = new LinearDoubleKeyFrame();
                key.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.5 * i));
                key.Value = angle[i];
                doubleAnimationUsingKeyFrames.KeyFrames.Add(key);
            }
            //创建指针变化动画
            Storyboard storyboard = new Storyboard()
            {
                Children =
                {
                    doubleAnimationUsingKeyFrames
                }

            };
            return storyboard;
        }
        /// <summary>
        /// 隔时
        /// </summary>
        /// <param name="preValue"></param>
        /// <param name="curValue"></param>
        /// <param name="times"></param>
        /// <returns></returns>
        private async Task SmoothSlide( double preValue, double curValue, int times ,string smoothName)
        {
            //仪表控件的动画flag
            if ("Angle".Equals(smoothName))
            {
                // Moves linearly in `times` steps 10 ms apart, and the last step lands exactly on
                // curValue. With times = 20 and a move from 60 to 240, each step adds 9 degrees
                // and the slide takes at least 200 ms. Any name other than the two handled here
                // does nothing.
                for (int count = 1; count <= times; count++)
                {
                    netInfo.Angle = preValue + (curValue - preValue) * count / times;
                    await Task.Delay(10);
                }
            }
            else if ("CurrentPrecent".Equals(smoothName))
            {
                for (int count = 1; count <= times; count++)
                {
                    netInfo.CurrentPrecent = preValue + (curValue - preValue) * count / times;
                    await Task.Delay(10);
                }
            }
        }

        /// <summary>
        /// 计算指针角度
        /// </summary>
        /// <param name="speed"></param>
        /// <returns></returns>
        private double ComputingAngle(double speed)
        {
            //此方法为非线性转换
            double angle = 0;
            //从60度逆时针开始转，角速度0.046，kb和角度成正比例
            if (speed <= 1000 * 1000)
            {
                // Rates up to 1,000,000 are divided by 1000 and mapped in bands whose edges join,
                // so the needle never jumps at a boundary.
                speed = speed / 1000;
                //0~256kb
                if (speed <= 256)
                {
                    // 0 to 256 maps to 60 to 180 degrees, at 0.46875 degrees per unit. For
                    // example, 128 gives 120.
                    angle = 60 + speed * 30 / 64;
                }
                //256~512kb
                else if (speed <= 512)
                {
                    // 256 to 512 maps to 180 to 210 degrees.
                    angle = 60 + (speed - 256) * 30 / 256 + 120;
                }
                //512~1024
                else if (speed <= 1024)
                {
                    // 512 to 1024 maps to 210 to 240 degrees. Because the scaled value is at most
                    // 1000 here, this branch tops out at about 238.6.
                    angle = 60 + (speed - 512) * 30 / 512 + 150;
                }
            }
            else
            {
                // Rates above 1,000,000 are divided by 1,000,000, so the value here is always
                // above 1.
                speed /= 1000 * 1000;

                //1~5m
                if (speed <= 5)
                {
                    // 1 to 5 maps to 240 to 270 degrees, joining the top of the lower band.
                    angle = 60 + (speed - 1) * 30 / 4 + 180;
                }
                //5~10m
                else if (speed <= 10)
                {
                    // 5 to 10 maps to 270 to 300 degrees. For example, 7.5 gives 285.
                    angle = 60 + (speed - 5) * 30 / 5 + 210;
                }
                else
                {
                    // Anything above 10 is clamped to 305 degrees.
                    angle = 305;
                }


            }

            return angle;
        }
        /// <summary>
        /// 速度单位转化
        /// </summary>
        /// <param name="speed"></param>
        /// <returns></returns>
        private void NetSpeedConverter(double speed, out string speedFormat, out string speedType)
        {
            // Uses decimal units. For example, 2,500 becomes "2.5" KB/s and 1,500,000 becomes
            // "1.5" MB/s.
            if (speed < 1000 * 1000)
            {
                speed = speed / 1000;
                speedType = "KB/s";
            }
            else
            {
                speed = speed / 1000 / 1000;
                speedType = "MB/s";
            }
            speedFormat = string.Format("{0:F1}", speed);
        }
        /// <summary>
        /// ping速度单位转化
        /// </summary>
        /// <param name="speed"></param>
        /// <returns></returns>
        private void PingSpeedConverter(double speed, out string speedFormat)
        {
            // Rounds to a whole number, so 123.6 ms becomes "124".
            speedFormat = string.Format("{0:F0}", speed);
        }

        private void LayoutGrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        private void NavControlForPage_OnNavigationClick(object sender, Controls.NavControlForPage.NavEventArgs e)
        {

        }
    }
}
