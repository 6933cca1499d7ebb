/*
 * Fills a device-information page: on load it shows disk and memory usage as figures and as ring
 * gauges, then fills text blocks with base, device, CPU and video details fetched from
 * DeviceInfoHelper. The constructor records the page key in PublicStatic and hooks Loaded, so
 * nothing is queried before the page loads. Disk and memory each turn their used share into an
 * angle and move the end point of two arc segments, one for the used part and one for the
 * background, around a ring of radius 80.
 */
using NorleDex.Common;
using System;
using System.Windows;
using System.Windows.Controls;
using NorleDex.Models;

namespace NorleDex.WindowViews.WanJi
{
    /// <summary>
    /// DeviceInfoPageForWindow.xaml 的交互逻辑
    /// </summary>
    public partial class DeviceInfoPageForWindow : Page
    {
        public DeviceInfoPageForWindow()
        {
            InitializeComponent();
            PublicStatic.CurrentPageKey = "WanJiDeviceInfo";
            this.Loaded += DeviceInfoPageForWindow_Loaded;
        }

        private async void DeviceInfoPageForWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // DisplayDiskInfo is async void and not awaited, so its disk query can still be
            // running while the text queries below proceed.
            DisplayDiskInfo();
            DisplayMemoryInfo();

            // The four queries are awaited in turn, so each text block is filled only after the
            // previous one.
            tb_BaseInfo.Text = await DeviceInfoHelper.GetBaseInfo();
            tb_DeviceInfo.Text = await DeviceInfoHelper.GetDeviceInfo();
            tb_CPUInfo.Text = await DeviceInfoHelper.GetCPUInfo();
            tb_VideoInfo.Text = await DeviceInfoHelper.GetVideoInfo();

            var bat = await DeviceInfoHelper.GetManagmentByWin32("Win32_Battery");
        }

        private void DisplayMemoryInfo()
        {
            var total = PublicInfo.GetHardwareInfo("Win32_OperatingSystem", "TotalVisibleMemorySize");
            var free = PublicInfo.GetHardwareInfo("Win32_OperatingSystem", "FreePhysicalMemory");
            // If either WMI value is null or empty, the whole memory section is left unchanged.
            if (!string.IsNullOrEmpty(total) && !string.IsNullOrEmpty(free))
            {
                // Both WMI values are in kilobytes, so one division gives megabytes and a second
                // gives gigabytes; 16,777,216 becomes 16,384 M and then shows as 16G.
                var totalMemory = Convert.ToInt64(total) / 1024.0;
                var totalGMemory = totalMemory / 1024.0;
                if (totalGMemory >= 1)
                {
                    tb_TotalMemory.Text = string.Format("{0:N0}G", totalGMemory);
                }
                else
                {
                    tb_TotalMemory.Text = string.Format("{0:N0}M", totalMemory);
                }
                var freeMemory = Convert.ToInt64(free) / 1024.0;
                run_FreeMemory.Text = string.Format("{0:N0} M", freeMemory);
                var usedMemory = totalMemory - freeMemory;
                run_UsedMemory.Text = string.Format("{0:N0} M", usedMemory);

                // Used share scaled to 0–360 degrees and truncated; 6,144 M used of 16,384 M gives
                // 135.
                var memoryAngle = (int)(usedMemory / totalMemory * 360);
                DebugHelper.PrintMsgInConsole("Memory Angle:" + memoryAngle);
                double lengthRadius = 80.0;
                double y = 80.0, z = 160.0;
                bool isLeft = false;
                // The four branches together place the point at the angle measured clockwise from
                // the bottom of the ring; after the shift below, 0 gives (80, 160), 90 the left
                // edge (0, 80), 135 about (23.4, 23.4), 180 the top (80, 0) and 270 the right edge
                // (160, 80).
                if (memoryAngle > 270)
                {
                    y = Math.Cos((memoryAngle - 270) * Math.PI / 180) * lengthRadius;
                    z = Math.Sin((memoryAngle - 270) * Math.PI / 180) * lengthRadius;
                    isLeft = true;
                }
                else if (memoryAngle > 180)
                {
                    y = Math.Sin((memoryAngle - 180) * Math.PI / 180) * lengthRadius;
                    z = -(Math.Cos((memoryAngle - 180) * Math.PI / 180) * lengthRadius);
                    isLeft = true;
                }
                else if (memoryAngle > 90)
                {
                    y = -(Math.Cos((memoryAngle - 90) * Math.PI / 180) * lengthRadius);
                    z = -(Math.Sin((memoryAngle - 90) * Math.PI / 180) * lengthRadius);
                    isLeft = false;
                }
                else
                {
                    y = -(Math.Sin((memoryAngle) * Math.PI / 180) * lengthRadius);
                    z = Math.Cos((memoryAngle) * Math.PI / 180) * lengthRadius;
                    isLeft = false;
                }
                // The offsets above are relative to the ring centre; adding 80 moves them into the
                // 160-by-160 drawing area.
                y = y + 80;
                z = z + 80;
                arcseg_Memory.Point = new Point(y, z);
                // Past 180 degrees the used arc is the large arc and the background the small one,
                // and the reverse at 180 or below, so the two segments together close the ring.
                arcseg_Memory.IsLargeArc = isLeft;
                arcseg_MemoryBg.Point = new Point(y, z);
                arcseg_MemoryBg.IsLargeArc = !isLeft;
            }
        }

        private async void DisplayDiskInfo()
        {
            // Read by the keys "Size" and "FreeSpace"; dividing by 1024 three times gives the G
            // figures, with free and used shown to one decimal.
            var driveDic = await DeviceInfoHelper.GetDiskInfo();

            var total = driveDic["Size"] / 1024.0 / 1024.0;
            var totalG = total / 1024.0;
            tb_TotalDisk.Text = string.Format("{0:N0}G", totalG);

            var free = driveDic["FreeSpace"] / 1024.0 / 1024.0;
            var freeG = free / 1024.0;
            run_FreeDisk.Text = string.Format("{0:N1} G", freeG);

            var used = totalG - freeG;
            run_UsedDisk.Text = string.Format("{0:N1} G", used);

            // Same 0–360 mapping as memory; 250 G used of 500 G gives 180, placing the end point
            // at the top, (80, 0).
            var diskAngle = (int)((total - free) / total * 360);
            DebugHelper.PrintMsgInConsole("Disk Angle:" + diskAngle);
            double lengthRadius = 80.0;
            double y = 80.0, z = 160.0;
            bool isLeft = false;
            if (diskAngle > 270)
            {
                y = Math.Cos((diskAngle - 270) * Math.PI / 180) * lengthRadius;
                z = Math.Sin((diskAngle - 270) * Math.PI / 180) * lengthRadius;
                isLeft = true;
            }
            else if (diskAngle > 180) 
            {
                y = Math.Sin((diskAngle - 180) * Math.PI / 180) * lengthRadius;
                z = - (Math.Cos((diskAngle - 180) * Math.PI / 180) * lengthRadius);
                isLeft = true;
            }
            else if (diskAngle > 90)
            {
                y = -(Math.Cos((diskAngle - 90) * Math.PI / 180) * lengthRadius);
                z = -(Math.Sin((diskAngle - 90) * Math.PI / 180) * lengthRadius);
                isLeft = false;
            }
            else 
            {
                y = -(Math.Sin((diskAngle) * Math.PI / 180) * lengthRadius);
                z = Math.Cos((diskAngle) * Math.PI / 180) * lengthRadius;
                isLeft = false;
            }
            y = y + 80;
            z = z + 80;
            arcseg_Disk.Point = new Point(y, z);
            arcseg_Disk.IsLargeArc = isLeft;
            arcseg_DiskBg.Point = new Point(y, z);
            arcseg_DiskBg.IsLargeArc = !isLeft;
        }
    }
}
