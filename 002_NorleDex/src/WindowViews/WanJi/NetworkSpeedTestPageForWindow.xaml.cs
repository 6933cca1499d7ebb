/*
 * Runs a staged network speed test behind a dial: a button click times one page fetch as the ping,
 * then times four downloads of a fixed text file for the download figure and four more for the
 * upload figure, which is each pass's download rate divided by a random factor. Results and the
 * needle position flow through a NetInfo object set as the page's DataContext. ComputingAngle
 * turns each rate into a needle angle, SmoothSlide moves the needle and progress in small steps,
 * and CreateAngleStoryBoard builds an endless sway around the reached angle. The resource
 * storyboards are fetched on Loaded, before the button can run.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using NorleDex.Expand;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Media.Animation;
using NorleDex.Common;
using System.Linq;
using NorleDex.Models;

namespace NorleDex.WindowViews.WanJi
{
    /// <summary>
    /// NetworkSpeedTestPageForWindow.xaml 的交互逻辑
    /// </summary>
    public partial class NetworkSpeedTestPageForWindow : Page
    {
        private const string nestAddress = "http://download.example/cms/down10.txt";
        /// <summary>
        /// Bound as DataContext; its Angle and CurrentPrecent are written by SmoothSlide and by the
        /// click handler.
        /// </summary>
        private NetInfo netInfo;
        private Storyboard sbPingStart;
        private Storyboard sbDownloadStart;
        private Storyboard sbUploadStart;
        /// <summary>
        /// Replaced by a new storyboard after every measured pass; the previous one is paused
        /// first.
        /// </summary>
        private Storyboard sbAngleStory;

        public NetworkSpeedTestPageForWindow()
        {
            InitializeComponent();
            PublicStatic.CurrentPageKey = "WanJiNetworkSpeedTest";
            netInfo = new NetInfo();
            this.DataContext = netInfo;
            this.Loaded += NetworkSpeedTestPageForWindow_Loaded;
        }

        private void NetworkSpeedTestPageForWindow_Loaded(object sender, RoutedEventArgs e)
        {
            sbPingStart = (Storyboard)this.Resources["pingStart"];
            sbDownloadStart = (Storyboard)this.Resources["downloadStart"];
            sbUploadStart = (Storyboard)this.Resources["uploadStart"];
        }

        /// <summary>
        /// Any exception in the timed steps, including Average on an empty list when every fetch
        /// returned null, lands in the catch; the finally block then stops all storyboards, puts
        /// the needle at 60, progress at 0 and re-enables the button.
        /// </summary>
        private async void Button_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            btn.Content = "正在测速";
            btn.IsEnabled = false;
            pingSpeed.Visibility = Visibility.Hidden;
            downloadSpeed.Visibility = Visibility.Hidden;
            uploadSpeed.Visibility = Visibility.Hidden;

            DateTime preTime = DateTime.Now;
            DateTime curTime = DateTime.Now;
            var smoothTimes = 20;
            // Sway offsets are ran.Next(8) + 3, so the needle swings 3 to 10 degrees either side.
            var swingRandom = 8;
            var swingBase = 3;

            sbPingStart.Begin();
            Random ran = new Random();
            //角度从60度开始，随机模拟数
            double tImagineVal = ran.NextDouble() * 1024 * 1024 * 10;
            double theTmpAngle = ComputingAngle(tImagineVal);
            //启动平滑动画
            await SmoothSlide(netInfo.Angle, theTmpAngle, smoothTimes, "Angle");
            netInfo.Angle = theTmpAngle;
            //启动依次晃动动画
            sbAngleStory = CreateAngleStoryBoard(theTmpAngle, theTmpAngle - (ran.Next(swingRandom) + swingBase), theTmpAngle, theTmpAngle + (ran.Next(swingRandom) + swingBase), theTmpAngle);
            sbAngleStory.Begin();

            //ping
            preTime = DateTime.Now;

            try
            {
                var result = await HttpHelp.GetString("http://www.baidu.com");
                curTime = DateTime.Now;
                // Ping is the wall-clock time of one complete GET of a web page, in milliseconds.
                double pingTime = (curTime - preTime).TotalMilliseconds;
                sbPingStart.Stop();
                var pingSpeedStr = "";
                PingSpeedConverter(pingTime, out pingSpeedStr);
                netInfo.PING = pingSpeedStr;

                pingSpeed.Visibility = Visibility.Visible;

                int downloadTimes = 4, uploadTimes = 4;

                //下载速度测试
                List<double> downloadSpeeds = new List<double>();
                List<double> uploadSpeeds = new List<double>();
                // A repeat count of 60 keeps the indicator running across the passes; it is
                // stopped explicitly once the loop ends.
                sbDownloadStart.RepeatBehavior = new RepeatBehavior(60);
                sbDownloadStart.Begin();
                for (int i = 0; i < downloadTimes; i++)
                {
                    preTime = DateTime.Now;
                    var value = await HttpHelp.GetString(nestAddress.ToTimeAddress());
                    curTime = DateTime.Now;
                    sbAngleStory.Pause();
                    if (value != null)
                    {
                        // Rate is the returned value's length per second; a length of 1,000,000
                        // fetched in 0.5 s gives 2,000,000, later shown as 2.0 MB/s.
                        tImagineVal = value.Length / (curTime - preTime).TotalSeconds;
                        downloadSpeeds.Add(tImagineVal);
                        theTmpAngle = ComputingAngle(tImagineVal);
                        await SmoothSlide(netInfo.Angle, theTmpAngle, smoothTimes, "Angle");
                        netInfo.Angle = theTmpAngle;
                        sbAngleStory = CreateAngleStoryBoard(theTmpAngle, theTmpAngle - (ran.Next(swingRandom) + swingBase), theTmpAngle, theTmpAngle + (ran.Next(swingRandom) + swingBase), theTmpAngle);
                        sbAngleStory.Begin();
                    }

                    // Progress spans all eight passes: download pass i ends at (i+1)/8, so 0.125
                    // to 0.5, and upload passes continue from 0.625 to 1.
                    await SmoothSlide(netInfo.CurrentPrecent, (i + 1.0) / (downloadTimes + uploadTimes), smoothTimes, "CurrentPrecent");
                }
                sbDownloadStart.Stop();
                NetSpeedConverter(downloadSpeeds.Average(), out pingSpeedStr, out var downSpeedTypeStr);
                netInfo.DownloadSpeed = pingSpeedStr;
                netInfo.DownloadSpeedType = downSpeedTypeStr;
                downloadSpeed.Visibility = Visibility.Visible;

                //上传速度测试
                sbUploadStart.RepeatBehavior = new RepeatBehavior(60);
                sbUploadStart.Begin();
                for (int i = 0; i < uploadTimes; i++)
                {
                    preTime = DateTime.Now;
                    var value = await HttpHelp.GetString(nestAddress.ToTimeAddress());
                    curTime = DateTime.Now;
                    sbAngleStory.Pause();
                    if (value != null)
                    {
                        tImagineVal = value.Length / (curTime - preTime).TotalSeconds;
                        // Divisor lies between 2 and 5; a pass measuring 3,000,000 per second with
                        // a factor of 3 records 1,000,000 as upload.
                        var tTimePow = 2 + ran.NextDouble() * 3;
                        tImagineVal = tImagineVal / tTimePow;
                        uploadSpeeds.Add(tImagineVal);
                        theTmpAngle = ComputingAngle(tImagineVal);
                        await SmoothSlide(netInfo.Angle, theTmpAngle, smoothTimes, "Angle");
                        netInfo.Angle = theTmpAngle;
                        sbAngleStory = CreateAngleStoryBoard(theTmpAngle, theTmpAngle - (ran.Next(swingRandom) + swingBase), theTmpAngle, theTmpAngle + (ran.Next(swingRandom) + swingBase), theTmpAngle);
                        sbAngleStory.Begin();
                    }
                    
                    await SmoothSlide(netInfo.CurrentPrecent, (i + downloadTimes + 1.0) / (downloadTimes + uploadTimes), smoothTimes, "CurrentPrecent");
                }
                sbAngleStory.Pause();
                sbUploadStart.Stop();
                NetSpeedConverter(uploadSpeeds.Average(), out pingSpeedStr, out var uploadSpeedTypeStr);
                netInfo.UploadSpeed = pingSpeedStr;
                netInfo.UploadSpeedType = uploadSpeedTypeStr;
                uploadSpeed.Visibility = Visibility.Visible;

                // After both stages the needle glides back to 60, the rest position the finally
                // block also sets.
                await SmoothSlide(netInfo.Angle, 60, smoothTimes, "Angle");
            }
            catch
            {
                "当前网络不稳定，请稍后再试~".ShowPadToast(2);
            }
            finally
            {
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
        /// Key frames sit 0.5 s apart, so five angles span 2 s; with SpeedRatio 2 one sway takes 1
        /// s and repeats forever on angleRotate's Angle.
        /// </summary>
        private Storyboard CreateAngleStoryBoard(params double[] angle)
        {
            DoubleAnimationUsingKeyFrames tCurrentImagineDouble = new DoubleAnimationUsingKeyFrames();
            tCurrentImagineDouble.RepeatBehavior = RepeatBehavior.Forever;
            tCurrentImagineDouble.SpeedRatio = 2;
            Storyboard.SetTarget(tCurrentImagineDouble, angleRotate);
            Storyboard.SetTargetProperty(tCurrentImagineDouble, new PropertyPath(RotateTransform.AngleProperty));
            for (int i = 0; i < angle.Length; i++)
            {
                LinearDoubleKeyFrame tLinearDouble = new LinearDoubleKeyFrame();
                tLinearDouble.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(i * 0.5));
                tLinearDouble.Value = angle[i];
                tCurrentImagineDouble.KeyFrames.Add(tLinearDouble);
            }

            Storyboard tSbTmpRotate = new Storyboard();
            tSbTmpRotate.Children.Add(tCurrentImagineDouble);
            return tSbTmpRotate;
        }

        /// <summary>
        /// 平滑滑动
        /// </summary>
        private async Task SmoothSlide(double preValue, double curValue, int times, string smoothName)
        {
            // Moves in times equal steps 10 ms apart and the last step lands exactly on curValue;
            // 20 steps from 60 to 120 advance 3 degrees each. Any other name does nothing.
            if ("Angle".Equals(smoothName))
            {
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
        /// 计算角度
        /// </summary>
        private double ComputingAngle(double speed)
        {
            // Bands use 1000 as the unit step and the dial is linear within each: 0–256 K covers
            // 60–180, up to 512 K reaches 210, up to 1024 K reaches 240, 1–5 M reaches 270, 5–10 M
            // reaches 300, and anything above 10 M is fixed at 305.
            double theAngle = 0;
            if (speed <= 1000 * 1000)
            {
                speed = speed / 1000;
                if (speed <= 256)
                {
                    // 128,000 per second gives 128 and an angle of 60 + 128·30/64 = 120.
                    theAngle = 60 + speed * 30 / 64;
                }
                else if (speed <= 512)
                {
                    theAngle = 60 + (speed - 256) * 30 / 256 + 30 * 4;
                }
                else if (speed <= 1024)
                {
                    theAngle = 60 + (speed - 512) * 30 / 512 + 30 * 5;
                }
            }
            else
            {
                speed = speed / 1000 / 1000;
                if (speed <= 5)
                {
                    // 3,000,000 per second gives 3 and an angle of 60 + 2·30/4 + 180 = 255.
                    theAngle = 60 + (speed - 1) * 30 / 4 + 30 * 6;
                }
                else if (speed <= 10)
                {
                    theAngle = 60 + (speed - 5) * 30 / 5 + 30 * 7;
                }
                else
                {
                    theAngle = 240 + 30 * 2 + 5;
                }
            }
            return theAngle;
        }

        /// <summary>
        /// Below 1,000,000 the value is shown in KB/s, otherwise in MB/s, to one decimal: 640,000
        /// gives "640.0" "KB/s", 2,500,000 gives "2.5" "MB/s".
        /// </summary>
        private void NetSpeedConverter(double speed, out string speedFormat, out string speedType)
        {
            if (speed < 1000 * 1000)
            {
                speed /= 1000;
                speedType = "KB/s";
            }
            else
            {
                speed /= 1000 * 1000;
                speedType = "MB/s";
            }
            speedFormat = string.Format("{0:F1}", speed);
        }

        /// <summary>
        /// 换算PING值
        /// </summary>
        private void PingSpeedConverter(double speed, out string speedFormat)
        {
            // Rounds milliseconds to a whole number; 83.6 gives "84".
            speedFormat = string.Format("{0:F0}", speed);
        }
    }
}
