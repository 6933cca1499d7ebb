/*
 * Fills the device-information page on load with disk and memory pie charts and four text panels
 * of details from DeviceInfoHelper. Both charts draw the used share as an arc on a circle of
 * radius 100 centred at (100, 100). The arc starts at the bottom point (100, 200) and moves
 * through left, top and right as the share grows. A background arc with the opposite large-arc
 * flag covers the rest. Memory figures come from Win32_OperatingSystem in kilobytes; disk figures
 * come from the helper and are divided down as bytes.
 */
using System;
using System.Management;
using System.Windows;
using System.Windows.Controls;

using NorleDex.Models;
using NorleDex.Common;
using NorleDex.Expand;

namespace NorleDex.PageViews.WanJi
{
    /// <summary>
    /// DeviceInfoPage.xaml 的交互逻辑
    /// </summary>
    public partial class DeviceInfoPage : Page
    {
        public DeviceInfoPage()
        {
            InitializeComponent();

            //初始化UI
            PublicStatic.PadModeMainPage.SetNavControlMenuType(Controls.NavControlForPage.MenuType.BtnForWanji);
            PublicStatic.CurrentPageKey = "WanJiDeviceInfo";

            this.Loaded += DeviceInfoPage_Loaded;
        }

        /// <summary>
        /// DisplayDiskInfo is async void and not awaited, so the disk chart fills in whenever its
        /// query finishes while the rest goes on. The four panels load one after another, and the
        /// result of the final battery query is not used here.
        /// </summary>
        private async void DeviceInfoPage_Loaded(object sender, RoutedEventArgs e)
        {
            //加载界面饼图
            DisplayDiskInfo();
            DisplayMemoryInfo();

            tb_BaseInfo.Text = await DeviceInfoHelper.GetBaseInfo();
            tb_DeviceInfo.Text = await DeviceInfoHelper.GetDeviceInfo();
            tb_CPUInfo.Text = await DeviceInfoHelper.GetCPUInfo();
            tb_VideoInfo.Text = await DeviceInfoHelper.GetVideoInfo();

            await DeviceInfoHelper.GetManagmentByWin32("Win32_Battery");
        }

        #region 磁盘、内存饼图

        /// <summary>
        /// 内存
        /// </summary>
        private void DisplayMemoryInfo()
        {
            string totalMemory = PublicInfo.GetHardwareInfo("Win32_OperatingSystem", "TotalVisibleMemorySize");//单位K
            string freeMemory = PublicInfo.GetHardwareInfo("Win32_OperatingSystem", "FreePhysicalMemory");//单位K

            //磁盘总计区块：显示总磁盘/内存
            if (!string.IsNullOrEmpty(totalMemory) && !string.IsNullOrEmpty(freeMemory))
            {
                // Kilobytes to MB and GB. Example: 16,658,000 KB is about 16,268 MB or 15.9 GB,
                // which shows as 16G; below 1 GB the MB figure is shown instead.
                double totalM = Convert.ToInt64(totalMemory) / 1024.0;//M
                double totalG = totalM / 1024.0;

                if (totalG >= 1)
                {
                    tb_TotalMemory.Text = string.Format("{0:N0}G", totalG);
                }
                else
                {
                    tb_TotalMemory.Text = string.Format("{0:N0}M", totalM);
                }

                double freeM = Convert.ToInt64(freeMemory) / 1024.0;
                run_FreeMemory.Text = string.Format("{0:N0} M", freeM);

                double usedM = totalM - freeM;
                run_UsedMemory.Text = string.Format("{0:N0} M", usedM);

                // Used share in whole degrees, truncated: 40 % used gives 144.
                int angle_memory = (int)(usedM / totalM * 360.0);
                DebugHelper.PrintMsgInConsole("Memory Angle:" + angle_memory);

                double r_memory = 100.0;
                double x_memory = 100.0;
                double y_memory = 200.0;
                bool isLargeAngle_memory = false;
                // Each branch turns the angle within its quarter into an offset from the centre,
                // starting at the bottom. Example: 144° takes the >90 branch, giving x = −cos
                // 54°·100 ≈ −58.8 and y = −sin 54°·100 ≈ −80.9, so the arc ends near (41.2, 19.1)
                // at the upper left.
                if (angle_memory > 270)
                {
                    x_memory = Math.Cos(((angle_memory - 270) * Math.PI) / 180.0) * r_memory;
                    y_memory = Math.Sin(((angle_memory - 270) * Math.PI) / 180.0) * r_memory;
                    // Past 180° the used arc goes the long way round, so IsLargeArc is set and the
                    // background arc gets the opposite flag.
                    isLargeAngle_memory = true;
                }
                else if (angle_memory > 180)
                {
                    x_memory = Math.Sin(((angle_memory - 180) * Math.PI) / 180.0) * r_memory;
                    y_memory = -Math.Cos(((angle_memory - 180) * Math.PI) / 180.0) * r_memory;
                    isLargeAngle_memory = true;
                }
                else if (angle_memory > 90)
                {
                    x_memory = -Math.Cos(((angle_memory - 90) * Math.PI) / 180.0) * r_memory;
                    y_memory = -Math.Sin(((angle_memory - 90) * Math.PI) / 180.0) * r_memory;
                    isLargeAngle_memory = false;
                }
                else
                {
                    x_memory = -Math.Sin((angle_memory * Math.PI) / 180.0) * r_memory;
                    y_memory = Math.Cos((angle_memory * Math.PI) / 180.0) * r_memory;
                    isLargeAngle_memory = false;
                }
                // Moves the offset from the centre into the 200-unit drawing box.
                x_memory += 100.0;
                y_memory += 100.0;

                arcseg_Memory.Point = new Point(x_memory, y_memory);
                arcseg_Memory.IsLargeArc = isLargeAngle_memory;
                arcseg_MemoryBg.Point = new Point(x_memory, y_memory);
                arcseg_MemoryBg.IsLargeArc = !isLargeAngle_memory;
            }
        }

        /// <summary>
        /// Uses the same angle-to-point geometry as DisplayMemoryInfo, fed from the helper's Size
        /// and FreeSpace values.
        /// </summary>
        private async void DisplayDiskInfo()
        {
            var disk = await DeviceInfoHelper.GetDiskInfo();

            double totalMB_disk = disk["Size"] / 1024.0 / 1024.0;
            double totalGB_disk = totalMB_disk / 1024.0;
            // Totals over 1000 GB use font size 48; all others use 72.
            if (totalGB_disk > 1000)
            {
                tb_TotalDisk.FontSize = 48;
            }
            else
            {
                tb_TotalDisk.FontSize = 72;
            }
            // The total is shown with no decimals, free and used space with one.
            tb_TotalDisk.Text = string.Format("{0:N0}G", totalGB_disk);


            double freeMB_disk = disk["FreeSpace"] / 1024.0 / 1024.0;
            double freeGB_disk = freeMB_disk / 1024.0;
            run_FreeDisk.Text = string.Format("{0:N1} G", freeGB_disk);

            double usedGB_disk = totalGB_disk - freeGB_disk;
            run_UsedDisk.Text = string.Format("{0:N1} G", usedGB_disk);

            // The ratio is the same in MB as in GB: 300 GB used of 500 GB gives 216°, which takes
            // the >180 branch as a large arc.
            int angle_disk = (int)(((totalMB_disk - freeMB_disk) / totalMB_disk) * 360.0);
            DebugHelper.PrintMsgInConsole("Disk Angle:" + angle_disk);

            double r_disk = 100.0;
            double x_disk = 100.0;
            double y_disk = 200.0;
            bool isLargeAngle_disk = false;
            if (angle_disk > 270)
            {
                x_disk = Math.Cos(((angle_disk - 270) * Math.PI) / 180.0) * r_disk;
                y_disk = Math.Sin(((angle_disk - 270) * Math.PI) / 180.0) * r_disk;
                isLargeAngle_disk = true;
            }
            else if (angle_disk > 180)
            {
                x_disk = Math.Sin(((angle_disk - 180) * Math.PI) / 180.0) * r_disk;
                y_disk = -Math.Cos(((angle_disk - 180) * Math.PI) / 180.0) * r_disk;
                isLargeAngle_disk = true;
            }
            else if (angle_disk > 90)
            {
                x_disk = -Math.Cos(((angle_disk - 90) * Math.PI) / 180.0) * r_disk;
                y_disk = -Math.Sin(((angle_disk - 90) * Math.PI) / 180.0) * r_disk;
                isLargeAngle_disk = false;
            }
            else
            {
                x_disk = -Math.Sin((angle_disk * Math.PI) / 180.0) * r_disk;
                y_disk = Math.Cos((angle_disk * Math.PI) / 180.0) * r_disk;
                isLargeAngle_disk = false;
            }
            x_disk += 100.0;
            y_disk += 100.0;

            arcseg_Disk.Point = new Point(x_disk, y_disk);
            arcseg_Disk.IsLargeArc = isLargeAngle_disk;
            arcseg_DiskBg.Point = new Point(x_disk, y_disk);
            arcseg_DiskBg.IsLargeArc = !isLargeAngle_disk;
        }
        #endregion
    }
}
