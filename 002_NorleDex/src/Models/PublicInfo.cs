/*
 * Reads the app's assembly version and single hardware values through WMI queries.
 */
using System.Management;
using System.Reflection;

namespace NorleDex.Models
{
    /// <summary>
    /// 应用与硬件信息
    /// </summary>
    public static class PublicInfo
    {
        /// <summary>
        /// 获取应用版本号
        /// </summary>
        public static string GetVersion()
        {
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        /// <summary>
        /// 通过 WMI 读取硬件信息，读取失败返回空字符串
        /// </summary>
        public static string GetHardwareInfo(string wmiClass, string property)
        {
            try
            {
                // The WMI query text is built by joining the property and class names into a
                // SELECT ... FROM statement.
                using (var searcher = new ManagementObjectSearcher("SELECT " + property + " FROM " + wmiClass))
                {
                    foreach (ManagementObject item in searcher.Get())
                    {
                        // Only the first returned object is read. A null value there gives "", as
                        // do a query with no results and any exception.
                        if (item[property] != null)
                        {
                            return item[property].ToString();
                        }
                        return "";
                    }
                }
            }
            catch
            {
            }
            return "";
        }
    }
}
