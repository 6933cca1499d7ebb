/*
 * Gathers unrelated static Windows desktop helpers: native Bluetooth radio mode calls, off-thread
 * thumbnail decoding, clearing a frame's back stack, turning a FILETIME into a dotted string, file
 * download, recycle bin and cache cleanup, and elevation checks. The members share no state and do
 * not call one another, except CleanDirectory calling itself for subfolders. Native signatures and
 * structures come from the WinAPI class. The cleanup helpers swallow errors, so a locked file or a
 * missing folder does not stop the sweep.
 */
using System;
using System.Net;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace NorleDex.Common
{
    public class CommonHelper
    {
        #region 蓝牙相关

        /// <summary>
        /// 设置蓝牙状态类型
        /// 0：关闭,
        /// 1：开启可连接,
        /// 2：开启可见性并连接
        /// </summary>
        public enum RadioMode
        {
            /// <summary>
            /// 可连接
            /// </summary>
            Connectable = 1,
            /// <summary>
            /// 可发现
            /// </summary>
            Discoverable = 2,
            /// <summary>
            /// 关闭
            /// </summary>
            PowerOff = 0
        }

        /// <summary>
        /// 设置蓝牙开关状态方法
        /// 状态说明：
        /// 关闭,
        /// 开启可连接,
        /// 开启可见性并连接
        /// </summary>
        [DllImport("BthUtil.dll", SetLastError = true)]
        public static extern int BthSetMode(RadioMode dwMode);

        /// <summary>
        /// 获取蓝牙开关状态方法
        /// </summary>
        [DllImport("BthUtil.dll", SetLastError = true)]
        public static extern int BthGetMode(ref RadioMode dwMode);

        #endregion

        #region 图片相关
        /// <summary>
        /// 异步缓存图片解码方法
        /// </summary>
        public static Task<BitmapImage> CreateMemoryBitmapImage(Uri uri)
        {
            // Decoding runs on a thread-pool task. OnLoad reads the whole image during EndInit,
            // and Freeze makes the finished bitmap usable from the UI thread that awaits the task.
            return Task<BitmapImage>.Factory.StartNew(() =>
            {
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                image.UriSource = uri;
                // Decoding at 320x180 keeps memory small. Because both dimensions are set, the
                // image is scaled to exactly these values and its aspect ratio is not kept.
                image.DecodePixelHeight = 180;
                image.DecodePixelWidth = 320;
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.EndInit();
                image.Freeze();
                return image;
            });
        }
        #endregion

        #region 导航相关
        /// <summary>
        ///  清除frame的历史记录
        /// </summary>
        /// <param name="frame"></param>
        public static void ClearFrameBackStack(ref Frame frame)
        {
            // Entries are removed one at a time until CanGoBack is false, which empties the whole
            // back history while the current page stays displayed.
            while (frame.NavigationService.CanGoBack)
            {
                frame.NavigationService.RemoveBackEntry();
            }
        }
        #endregion

        #region 时间处理
        /// <summary>
        /// 将时间戳转换成时间
        /// </summary>
        public static string FILETIMEtoDataTime(object time)
        {
            // time must be a boxed FILETIME. It is copied into unmanaged memory so the native
            // FileTimeToSystemTime can read it, and the resulting structure is copied back out.
            IntPtr pFile = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(System.Runtime.InteropServices.ComTypes.FILETIME)));
            IntPtr pSys = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WinAPI.SYSTEMTIME)));
            Marshal.StructureToPtr(time, pFile, true);
            WinAPI.FileTimeToSystemTime(pFile, pSys);
            WinAPI.SYSTEMTIME sysTime = (WinAPI.SYSTEMTIME)Marshal.PtrToStructure(pSys, typeof(WinAPI.SYSTEMTIME));
            // Fields are joined with dots in year, month, day, hour, minute, second order with no
            // zero padding, so single-digit parts stay one character wide.
            return sysTime.wYear + "." + sysTime.wMonth + "." + sysTime.wDay + "." + sysTime.wHour + "." + sysTime.wMinute + "." + sysTime.wSecond;
        }
        #endregion

        #region 文件处理
        /// <summary>
        /// 下载文件方法
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static string downloadMediaFile(string url, string savePath, string name)
        {
            // The target is savePath, a backslash and name, and the call blocks until the download
            // completes. The return value is only the name passed in, not the full path.
            WebClient client = new WebClient();
            string filePath = savePath + "\\" + name;
            client.DownloadFile(new Uri(url), filePath);
            return name;
        }

        /// <summary>
        /// 清空回收站
        /// </summary>
        /// <returns></returns>
        public static bool EmptyRecycleBin()
        {
            // The flags suppress the confirmation, progress UI and sound. A null root targets the
            // recycle bins of all drives, and a zero return is treated as success.
            uint result = WinAPI.SHEmptyRecycleBin(IntPtr.Zero, null, (WinAPI.RecycleFlags.SHERB_NOCONFIRMATION | WinAPI.RecycleFlags.SHERB_NOPROGRESSUI | WinAPI.RecycleFlags.SHERB_NOSOUND));
            return result == 0;
        }

        /// <summary>
        /// IE浏览器临时文件清理
        /// </summary>
        public static void IETempFilesClear()
        {
            try
            {
                // Subdirectories of the ie cache folder are deleted recursively first. Any failure
                // here jumps to the outer catch and skips all remaining steps.
                string[] ieDirs = Directory.GetDirectories(Environment.GetFolderPath(Environment.SpecialFolder.InternetCache) + @"\ie");
                foreach (string dir in ieDirs)
                {
                    DirectoryInfo info = new DirectoryInfo(dir);
                    info.Delete(true);
                }
                // Loose files each get their own catch, so a single locked file does not abandon
                // the rest.
                string[] ieFiles = Directory.GetFiles(Environment.GetFolderPath(Environment.SpecialFolder.InternetCache) + @"\ie");
                foreach (string file in ieFiles)
                {
                    try
                    {
                        FileInfo info = new FileInfo(file);
                        info.Delete();
                    }
                    catch
                    {
                    }
                }
                //处理Low 文件夹
                string[] lowDirs = Directory.GetDirectories(Environment.GetFolderPath(Environment.SpecialFolder.InternetCache) + @"\Low");
                // Only the subdirectories of Low are removed; loose files directly inside it are
                // left.
                foreach (string dir in lowDirs)
                {
                    DirectoryInfo info = new DirectoryInfo(dir);
                    info.Delete(true);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 文件夹下的文件清除
        /// </summary>
        public static async Task<long> CleanDirectory(string path)
        {
            // Returns the bytes freed. Each file's length is read before deletion and added only
            // if Delete succeeds. Directories themselves are kept and only emptied.
            long size = 0;
            try
            {
                foreach (string fileName in Directory.GetFiles(path))
                {
                    try
                    {
                        FileInfo info = new FileInfo(fileName);
                        long length = info.Length;
                        info.Delete();
                        size += length;
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }
            // Recursion sits in a separate try, so a failure while listing files still lets
            // subfolders be cleaned. For example, two 100-byte files here plus 50 bytes freed in a
            // subfolder return 250.
            try
            {
                string[] dirs = Directory.GetDirectories(path);
                foreach (string dir in dirs)
                {
                    size += await CleanDirectory(dir);
                }
            }
            catch
            {
            }
            return size;
        }
        #endregion

        #region 系统相关
        /// <summary>
        /// 打开电源设置
        /// </summary>
        public static void OpenPowerConfig()
        {
            // Opens the Power Options control panel through rundll32. The hide flag applies to the
            // rundll32 process itself.
            WinAPI.ShellExecute(IntPtr.Zero, "open", "rundll32.exe", " shell32.dll,Control_RunDLL powercfg.cpl", "", WinAPI.ShowCommands.SW_HIDE);
        }

        /// <summary>
        /// 判断是否以管理员身份运行
        /// </summary>
        public static bool IsAdministrator()
        {
            // Tests whether the current token is in the Administrators role. Under UAC without
            // elevation this reports false.
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            WindowsPrincipal principal = new WindowsPrincipal(identity);
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }

        /// <summary>
        /// 以管理员重新运行
        /// </summary>
        public static void RunAsAdministrator()
        {
            // Starts a new copy of this executable with the runas verb to request elevation. This
            // method does not end the current process.
            var info = new System.Diagnostics.ProcessStartInfo
            {
                FileName = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName.ToString(),
                Verb = "runas"
            };
            System.Diagnostics.Process.Start(info);
        }

        #endregion

    }
}
