/*
 * Reads hardware and system details through WMI and turns them into display text, totals, or raw
 * objects. Each async method runs its WMI query on a thread-pool task and resumes on the caller's
 * context, so a WPF caller can await it from the UI thread and use the result there. Every method
 * opens its own ManagementClass or searcher, and no state is shared between calls, so the methods
 * can be called in any order. GetDiskSerialNumber is the only synchronous method and blocks its
 * caller while it walks the disk, partition and logical disk associations.
 */
using System;
using System.Management;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace NorleDex.Common
{
    public class DeviceInfoHelper
    {
        /// <summary>
        /// Pattern for every WMI date shown here: a four-digit year, month, day and a 24-hour time,
        /// with the Chinese labels kept in the literal.
        /// </summary>
        const string DateFormatString = @"yyyy年MM月dd HH:mm:ss";
        public static async Task<string> GetBaseInfo()
        {
            // StartNew moves the blocking WMI enumeration off the calling thread, and
            // ConfigureAwait(true) brings the result back to the caller's synchronization context.
            string str = await Task.Factory.StartNew<string>(() =>
            {
                StringBuilder sb = new StringBuilder();
                ManagementClass mc = new ManagementClass(@"Win32_OperatingSystem");
                foreach (ManagementObject mo in mc.GetInstances())
                {
                    // A null property makes .Value.ToString() throw, so the rest of that
                    // instance's lines are skipped while the lines already appended stay in the
                    // output.
                    try
                    {
                        // 生产厂商
                        sb.Append(@"生产厂商: " + mo.Properties["Manufacturer"].Value.ToString() + "\n");
                        // 操作系统
                        sb.Append(@"系统名称: " + mo.Properties["Caption"].Value.ToString() + " ");
                        // Architecture follows the caption on the same line, separated by the
                        // space appended above.
                        sb.Append(mo.Properties["OSArchitecture"].Value.ToString() + "\n");
                        // 版本
                        sb.Append(@"系统版本: " + mo.Properties["Version"].Value.ToString() + "\n");
                        // 设备名称
                        sb.Append(@"设备名称: " + mo.Properties["CSName"].Value.ToString() + "\n");
                        // 注册用户
                        sb.Append(@"注册用户: " + mo.Properties["RegisteredUser"].Value.ToString() + "\n");
                    }
                    catch { }
                }
                return sb.ToString();
            }).ConfigureAwait(true);
            return str;
        }

        public static async Task<string> GetDeviceInfo()
        {
            string str = await Task.Factory.StartNew<string>(() =>
            {
                StringBuilder sb = new StringBuilder();
                ManagementClass mc = new ManagementClass(@"Win32_OperatingSystem");
                foreach (ManagementObject mo in mc.GetInstances())
                {
                    try
                    {
                        // 设施安装时间
                        sb.Append(@"安装时间:" + "\t" + ManagementDateTimeConverter.ToDateTime(mo.Properties["InstallDate"].Value.ToString()).ToString(DateFormatString) + "\n");
                        // 上次启动时间
                        sb.Append(@"上次启动时间:" + "\t" + ManagementDateTimeConverter.ToDateTime(mo.Properties["LastBootUpTime"].Value.ToString()).ToString(DateFormatString) + "\n");
                        // 本地时间
                        sb.Append(@"本地时间:" + "\t" + ManagementDateTimeConverter.ToDateTime(mo.Properties["LocalDateTime"].Value.ToString()).ToString(DateFormatString) + "\n");

                        // 序列号
                        sb.Append(@"产品ID:" + "\t\t" + mo.Properties["SerialNumber"].Value.ToString() + "\n");
                    }
                    catch { }
                }
                return sb.ToString();
            }).ConfigureAwait(true);
            return str;
        }

        public static async Task<string> GetCPUInfo()
        {
            string str = await Task.Factory.StartNew<string>(() =>
            {
                StringBuilder sb = new StringBuilder();
                ManagementClass mc = new ManagementClass("Win32_Processor");
                foreach (ManagementObject mo in mc.GetInstances())
                {
                    try
                    {
                        // CPU信息
                        sb.Append("处理器:" + "\t\t" + mo.Properties["Name"].Value.ToString() + "\n");
                        //处理器主频
                        sb.Append(@"速度:" + "\t\t" + string.Format("{0:N2} GHz", (Convert.ToUInt32(mo.Properties["MaxClockSpeed"].Value) / 1000.0)) + "\n");
                        // 核心数，逻辑处理器数，自己组装一下
                        sb.Append(@"处理器数量:" + "\t核心数:" + mo.Properties["NumberOfCores"].Value.ToString());
                        // Continues the core-count line, so cores and threads share one output
                        // line.
                        sb.Append(@"/ 线程数:" + mo.Properties["ThreadCount"].Value.ToString() + "\n");

                        //主板插座
                        sb.Append(@"插槽/插座:" + "\t" + mo.Properties["SocketDesignation"].Value.ToString() + "\n");
                        //二级缓存容量
                        sb.Append(@"二级缓容量:" + "\t" + mo.Properties["L2CacheSize"].Value.ToString() + "\n");
                        //三级缓存容量
                        sb.Append(@"三级缓容量:" + "\t" + mo.Properties["L3CacheSize"].Value.ToString() + "\n");
                        //数据宽度
                        sb.Append(@"数据宽带:" + "\t" + mo.Properties["DataWidth"].Value.ToString() + "\n");
                    }
                    catch { }
                }
                return sb.ToString();
            }).ConfigureAwait(true);
            return str;
        }

        public static async Task<string> GetVideoInfo()
        {
            string str = await Task.Factory.StartNew<string>(() =>
            {
                StringBuilder sb = new StringBuilder();
                ManagementClass mc = new ManagementClass("Win32_VideoController");
                foreach (ManagementObject mo in mc.GetInstances())
                {
                    try
                    {
                        // 主显卡名称
                        sb.Append(@"主显卡:" + "\t\t" + mo.Properties["Name"].Value.ToString() + "\n");


                        // 显存
                        sb.Append(@"显存:" + "\t\t" + string.Format("{0:N0} GB", (Convert.ToUInt32(mo.Properties["AdapterRAM"].Value) / 1024.0 / 1024 / 1024)) + "\n");
                        // 驱动程序版本
                        sb.Append(@"驱动版本:" + "\t" + mo.Properties["DriverVersion"].Value.ToString() + "\n");
                        // 驱动程序日期
                        sb.Append(@"驱动日期:" + "\t" + ManagementDateTimeConverter.ToDateTime(mo.Properties["DriverDate"].Value.ToString()).ToString(DateFormatString) + "\n");
                        // 分辨率
                        sb.Append(@"分辨率:" + "\t\t" + mo.Properties["CurrentHorizontalResolution"].Value.ToString() + " x " + mo.Properties["CurrentVerticalResolution"].Value.ToString());
                        // Colour depth is the base-2 log of the colour count; 16777216 colours
                        // gives 24 and 4294967296 gives 32.
                        sb.Append(" " + (Math.Log(Convert.ToUInt64(mo.Properties["CurrentNumberOfColors"].Value), 2)) + "位真彩色");
                    }
                    catch { }
                }

                return sb.ToString();
            }).ConfigureAwait(true);
            return str;

        }

        public static async Task<Dictionary<string, ulong>> GetDiskInfo()
        {
            // Returns a dictionary with exactly two keys, "Size" and "FreeSpace", each a byte
            // total over all logical disks.
            Dictionary<string, ulong> res = await Task.Factory.StartNew<Dictionary<string, ulong>>(() =>
            {
                ManagementClass mc = new ManagementClass(@"Win32_LogicalDisk");
                ManagementObjectCollection moc = mc.GetInstances();
                List<ulong> freeSpaceList = new List<ulong>();
                List<ulong> sizeList = new List<ulong>();

                foreach (ManagementObject mo in moc)
                {
                    try
                    {
                        // Convert.ToUInt64 turns a null value into 0, so a drive without media
                        // adds nothing to either total.
                        ulong freeSpace = Convert.ToUInt64(mo.Properties["FreeSpace"].Value);
                        ulong size = Convert.ToUInt64(mo.Properties["Size"].Value);
                        // Both values are read before either is added, so an exception on Size
                        // leaves both lists unchanged and they stay the same length.
                        freeSpaceList.Add(freeSpace);
                        sizeList.Add(size);
                    }
                    catch { }

                }
                ulong totalSize = 0;
                ulong totalFreeSpace = 0;
                // Example: C: with 500 GB size and 200 GB free plus D: with 1000 GB size and 800
                // GB free gives Size 1500 GB and FreeSpace 1000 GB, in bytes.
                foreach (ulong fs in freeSpaceList)
                {
                    totalFreeSpace += fs;
                }
                foreach (ulong s in sizeList)
                {
                    totalSize += s;
                }

                return new Dictionary<string, ulong>()
                {
                    { @"Size", totalSize },
                    { @"FreeSpace", totalFreeSpace }
                };
            }).ConfigureAwait(true);
            return res;
        }

        /// <summary>
        /// Defaults to IDE disks; "USB" switches the filter, and any other value queries every
        /// Win32_DiskDrive.
        /// </summary>
        public static String GetDiskSerialNumber(string type = @"IDE")
        {
            string serialNumber = @"";
            String queryStr = @"select * from Win32_DiskDrive";
            if (type == @"USB")
            {
                queryStr += @" Where InterfaceType = 'USB'";
            }
            else if (type == @"IDE")
            {
                queryStr += @" Where InterfaceType = 'IDE'";
            }
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(new SelectQuery(queryStr));

            foreach (ManagementObject disk in searcher.Get())
            {
                // Each disk is followed through its partitions to its logical disks, so a disk
                // with no partition holding a logical disk never sets a serial.
                String diskDeviceID = disk[@"DeviceID"].ToString();
                ManagementObjectSearcher partitionSearcher = new ManagementObjectSearcher(string.Format(@"ASSOCIATORS OF {{Win32_DiskDrive.DeviceID='{0}'}} WHERE AssocClass = Win32_DiskDriveToDiskPartition", diskDeviceID));
                foreach (ManagementObject partition in partitionSearcher.Get())
                {
                    ManagementObjectSearcher logicalSearcher = new ManagementObjectSearcher(string.Format(@"ASSOCIATORS OF {{Win32_DiskPartition.DeviceID='{0}'}} WHERE AssocClass = Win32_LogicalDiskToPartition", partition[@"DeviceID"]));
                    foreach (ManagementObject logical in logicalSearcher.Get())
                    {
                        string logicalDeviceID = logical["DeviceID"].ToString().Trim();
                        // The serial is read again for every logical disk found, and an empty or
                        // null SerialNumber falls back to parsing PNPDeviceID.
                        serialNumber = disk[@"SerialNumber"] == null ? @"" : disk[@"SerialNumber"].ToString().Trim();
                        if (string.IsNullOrEmpty(serialNumber))
                        {
                            string pnpdeviceid = disk[@"PNPDeviceID"] == null ? @"" : disk[@"PNPDeviceID"].ToString().Trim();
                            if (!string.IsNullOrEmpty(pnpdeviceid))
                            {
                                serialNumber = parseSerialFromDeviceID(pnpdeviceid);
                            }
                        }
                        if (!string.IsNullOrEmpty(serialNumber))
                        {
                            // The two breaks leave only the logical disk and partition loops, so
                            // the outer loop goes on to later disks, and a later disk that has a
                            // logical disk replaces the value found here.
                            break;
                        }
                    }
                    if (!string.IsNullOrEmpty(serialNumber))
                    {
                        break;
                    }
                }
            }
            // This is an empty string when no matching disk has a logical disk or when no serial
            // could be found.
            return serialNumber;
        }


        private static string parseSerialFromDeviceID(string deviceId)
        {
            // Takes the last backslash-separated segment and keeps the text before its first '&'.
            // For example, "USBSTOR\DISK&VEN_X\ABC123&0" gives "ABC123". Split always returns at
            // least one element, so count - 1 is never negative.
            string[] id = deviceId.Split('\\');
            int count = id.Length;
            string id2 = id[count - 1];
            string[] id3 = id2.Split('&');

            return id3[0];
        }



        /// <summary>
        /// Dumps every property of every instance of the named WMI class as "Name:Value" lines,
        /// with null values written as empty text and a blank line after each instance.
        /// </summary>
        public static async Task<string> GetManagmentByWin32(string managementType)
        {
            string str = await Task.Factory.StartNew<string>(() =>
             {
                 StringBuilder sb = new StringBuilder();
                 // No try block here, so a WMI error such as an unknown class name surfaces as an
                 // exception at the caller's await.
                 ManagementClass mc = new ManagementClass(managementType);
                 foreach (ManagementObject mo in mc.GetInstances())
                 {
                     foreach (PropertyData pd in mo.Properties)
                     {
                         sb.Append(pd.Name);
                         sb.Append(":");
                         sb.Append(pd.Value == null ? @"" : pd.Value.ToString());
                         sb.Append("\n");
                     }
                     sb.Append("\n");
                 }
                 // The same text is passed to DebugHelper.PrintMsgInConsole before it is returned.
                 DebugHelper.PrintMsgInConsole(sb.ToString());
                 return sb.ToString();
             }).ConfigureAwait(true);
            return str;
        }


        /// <summary>
        /// Returns only the first instance of the named class, or null when the class has no
        /// instances.
        /// </summary>
        public static async Task<ManagementObject> GetManagmentObject(string managementType)
        {
            ManagementObject mo1 = await Task.Factory.StartNew<ManagementObject>(() =>
            {
                ManagementClass mc = new ManagementClass(managementType);
                foreach (ManagementObject mo in mc.GetInstances())
                {
                    return mo;
                }
                return null;
            }).ConfigureAwait(true);
            return mo1;
        }
    }
}
