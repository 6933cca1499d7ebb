/*
 * Declares Win32 functions, structures and constants so that user32, wininet, shell32, kernel32
 * and a PicDLL.dll export can be called from managed code. The URL cache functions work together:
 * FindFirstUrlCacheEntry returns a handle and fills a caller buffer laid out as
 * INTERNET_CACHE_ENTRY_INFO, FindNextUrlCacheEntry is called with that handle until it fails with
 * ERROR_NO_MORE_ITEMS, and FindCloseUrlCache then releases the handle. FILETIME values from those
 * entries can be turned into a SYSTEMTIME with FileTimeToSystemTime. Each DLL is loaded only when
 * one of its functions is first called.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace NorleDex.Common
{
    /// <summary>
    /// Has no instance state; every member is a static extern, a constant or a nested type.
    /// </summary>
    public class WinAPI
    {
        #region 关于缓存的API常量
        /// <summary>
        /// Compare Marshal.GetLastWin32Error with this after FindNextUrlCacheEntry returns false: a
        /// match means the enumeration is finished, and any other code is a real failure. This
        /// works because that import sets SetLastError = true.
        /// </summary>
        public const int ERROR_NO_MORE_ITEMS = 259;

        /// <summary>
        /// Field order and sizes must match the native structure, because Marshal.PtrToStructure
        /// copies it straight out of the buffer the cache functions fill. Call the API once with a
        /// zero size to learn the needed byte count, allocate that many bytes, call again, then
        /// read this struct from the start of the buffer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct INTERNET_CACHE_ENTRY_INFO
        {
            /// <summary>
            /// Reported by the API in each returned entry; the strings the pointer fields reference
            /// follow in the same caller buffer, which is why the required size exceeds
            /// Marshal.SizeOf of this struct.
            /// </summary>
            public int dwStructSize;
            /// <summary>
            /// Points into the same buffer, so read it with Marshal.PtrToStringAuto before the
            /// buffer is freed; CharSet.Auto makes that Unicode on current Windows.
            /// </summary>
            public IntPtr lpszSourceUrlName;
            /// <summary>
            /// Path of the cached copy on disk, read the same way as the source name.
            /// </summary>
            public IntPtr lpszLocalFileName;
            /// <summary>
            /// Bit flags combined by the API; test them with a bitwise AND rather than equality.
            /// </summary>
            public int CacheEntryType;
            public int dwUseCount;
            public int dwHitRate;
            /// <summary>
            /// Low 32 bits of the file size; cast to uint before combining, since values from 2^31
            /// up arrive negative in this int.
            /// </summary>
            public int dwSizeLow;
            /// <summary>
            /// High 32 bits: size = ((long)(uint)dwSizeHigh &lt;&lt; 32) | (uint)dwSizeLow, so high
            /// 1 with low 0 is 4294967296 bytes.
            /// </summary>
            public int dwSizeHigh;
            /// <summary>
            /// FILETIME counts 100-nanosecond intervals, split into low and high 32-bit halves;
            /// FileTimeToSystemTime or DateTime.FromFileTimeUtc turn it into a calendar time.
            /// </summary>
            public FILETIME LastModifiedTime;
            public FILETIME ExpireTime;
            public FILETIME LastAccessTime;
            public FILETIME LastSyncTime;
            /// <summary>
            /// Pointer to the cached response headers, whose length in bytes is dwHeaderInfoSize.
            /// </summary>
            public IntPtr lpHeaderInfo;
            public int dwHeaderInfoSize;
            /// <summary>
            /// Also points into the entry buffer and is read like the two name pointers.
            /// </summary>
            public IntPtr lpszFileExtension;
            public int dwExemptDelta;
        }
        #endregion


        #region 关于ShellExecute函数参数

        /// <summary>
        /// 窗口显示方式
        /// </summary>
        public enum ShowCommands : int
        {
            /// <summary>
            /// 隐藏窗口
            /// </summary>
            SW_HIDE = 0,
            /// <summary>
            /// 正常窗口
            /// </summary>
            SW_SHOWNORMAL = 1,
            /// <summary>
            /// 正常窗口
            /// </summary>
            SW_NORMAL = 1,
            /// <summary>
            /// 最小化窗口
            /// </summary>
            SW_SHOWMINIMIZED = 2,
            /// <summary>
            /// 最大化窗口
            /// </summary>
            SW_SHOWMAXIMIZED = 3,
            /// <summary>
            /// 最大化窗口
            /// </summary>
            SW_MAXIMIZE = 3,
            /// <summary>
            /// 没有激活窗口
            /// </summary>
            SW_SHOWNOACTIVATE = 4,
            /// <summary>
            /// 显示窗口
            /// </summary>
            SW_SHOW = 5,
            /// <summary>
            /// 最小化窗口
            /// </summary>
            SW_MINIMIZE = 6,
            /// <summary>
            /// 显示没有激活窗口
            /// </summary>
            SW_SHOWMINNOACTIVE = 7,
            /// <summary>
            /// 没有激活窗口
            /// </summary>
            SW_SHOWNA = 8,
            /// <summary>
            /// 激活窗口
            /// </summary>
            SW_RESTORE = 9,
            /// <summary>
            /// 显示默认窗口
            /// </summary>
            SW_SHOWDEFAULT = 10,
            /// <summary>
            /// 强制最小化窗口
            /// </summary>
            SW_FORCEMINIMIZE = 11,
            /// <summary>
            /// 最大取值
            /// </summary>
            SW_MAX = 11
        }

        #endregion

        #region API函数

        /// <summary>
        /// [API函数]设置桌面壁纸
        /// </summary>
        /// <param name="uAction">待设置的系统参数，这个函数不仅能设置壁纸，还能设置很多参数，这个参数就是用来指定要设置的系统参数</param>
        /// <param name="uParam">与具体的要设置的系统参数有关，不用的参数将会有不同的含义和作用常用设置壁纸的uParam=1</param>
        /// <param name="lpvParam">与具体的要设置的系统参数有关，不用的参数将会有不同的含义和作用</param>
        /// <param name="fuWinIni">用于指定在更新系统参数的时候，是否要通知所有的顶级窗口该系统参数更改了更改壁纸fuWinIni=3</param>
        /// <returns>成功返回非零值, 失败返回0</returns>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern int SystemParametersInfo(
            int uAction, //设定系统参数或设定在设定或获取系统参数变化时是否写入系统参数信息
            int uParam, //不同系统参数定义不同,设定时为0,设定时一般为特定的参数值。 
            string lpvParam, //指定系统参数的值传递值,设置桌面壁纸为指定文件路径,To turn off the wallpaper, use a null pointer or an empty string, "".
            int fuWinIni//设置选项SPIF_UPDATEINIFILE-写入系统参数信息    SPIF_SENDCHANGE-发送系统参数信息变化广播 
        );

        /// <summary>
        /// Returns the metric chosen by smIndex; 0 comes back both for a metric whose value is zero
        /// and for an index the system does not know.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int GetSystemMetrics(SystemMetric smIndex);
        /// <summary>
        /// FindFirstUrlCacheEntry 函数开始枚举缓存条目，如果调用成功，则检索有关第一个高速缓存条目的信息。当 dwFirstCacheEntryInfoBufferSize 缓冲区大小不足以检索有关下一个条目的信息时，出现例外情况。
        /// </summary>
        /// <param name="lpszUrlSearchPattern">一个指向零表示的字符串的指针，该字符串包含要在缓存条目源名称字段中检查的模式。如果位置信息中存在模式，则认为相关缓存条目匹配。如果找到相关条目，在其返回的 INTERNET_CACHE_ENTRY_INFO 结构的 lpszLocalFileName 成员中可以找到该文件在文件系统上的路径和文件名。另外，FindFirstUrlCacheEntry 函数还支持用以下通配符进行模式匹配：“*”代表任意数量的字符，“?”代表一个字符。例如，“text*”同时匹配“text”和“textbook”。当此参数为 NULL 时，在缓存条目 URL 属性中的源名称被认为匹配。须知：当 lpszUrlSearchPattern 参数为 NULL 值时，FindFirstUrlCacheEntry 函数将被生成在枚举中发现的第一个缓存条目。</param>
        /// <param name="lpFirstCacheEntryInfo">指向缓冲区的指针，该缓冲区接收第一个高速缓存条目的相关信息。如果成功，此信息将包括一个新的枚举句柄。</param>
        /// <param name="lpdwFirstCacheEntryInfoBufferSize">输入时，它包含 lpFirstCacheEntryInfo 参数指向的缓冲区的大小，以字节为单位。当函数调用成功时，它包含由 lpFirstCacheEntryInfo 参数指定的缓冲区中返回的数据大小，以字节为单位。当函数返回失败时，它包含检索有关下一个缓存条目的信息所需的缓冲区大小。其 lpdwFirstCacheEntryInfoBufferSize 将包含 INTERNET_CACHE_ENTRY_INFO 的完整结构和任何其他可能的字符串大小。</param>
        /// <returns>返回一个 HANDLE 的值供以后调用 FindNextUrlCacheEntry 和 FindCloseUrlCache 方法时使用，如果为0则发生错误</returns>
        [DllImport(@"wininet", SetLastError = true, CharSet = CharSet.Auto, EntryPoint = "FindFirstUrlCacheEntry")]
        public static extern IntPtr FindFirstUrlCacheEntry(
            [MarshalAs(UnmanagedType.LPTStr)] string lpszUrlSearchPattern,
            IntPtr lpFirstCacheEntryInfo,
            ref int lpdwFirstCacheEntryInfoBufferSize);


        /// <summary>
        /// FindNextUrlCacheEntry 函数检索下一个缓存条目。当 dwFirstCacheEntryInfoBufferSize 参数指定的缓冲区不是足够大（不足以接受下一个条目）则会产生异常，在这种情况下，ERROR_INSUFFICIENT_BUFFER 将被设置，所需缓冲区的大小将被返回到 lpdwNextCacheEntryInfoBufferSize。
        /// </summary>
        /// <param name="hEnumHandle">有枚举应用程序返回的句柄FindFirstUrlCacheEntry函数。</param>
        /// <param name="lpNextCacheEntryInfo">指向一个缓冲区的指针，指向第一个缓存条目的信息。</param>
        /// <param name="lpdwNextCacheEntryInfoBufferSize">指向缓冲区大小的指针 (以字节为单位)</param>
        /// <returns>如果函数成功，则返回值为 true；如果函数失败，则返回值为 false。若要获得相关的错误信息，请调用 GetLastError 函数。如果没有其他条目返回由设置的最后一个错误字符串： ERROR_NO_MORE_ITEMS</returns>
        [DllImport(@"wininet", SetLastError = true, CharSet = CharSet.Auto, EntryPoint = "FindNextUrlCacheEntry")]
        public static extern bool FindNextUrlCacheEntry(
         IntPtr hEnumHandle,
         IntPtr lpNextCacheEntryInfo,
         ref int lpdwNextCacheEntryInfoBufferSize);


        /// <summary>
        /// FindCloseUrlCache 函数 清理创建的所有 FindFirstUrlCacheEntry 和 FindFirstUrlCacheGroup 期间创建的枚举句柄和缓冲区而不是使用它们。企业级应用程序 lpdwFirstCacheEntryInfoBufferSize 是 dw 成员结构 INTERNET_CACHE_ENTRY_INFO 期间的大缓冲区到 FindCloseUrlCache 之前调用 FindFirstUrlCacheGroup 或 FindFirstUrlCacheEntry 的大小。如果不完成链接的对象列表进行处理，FindCloseUrlCache 将允许其他进程访问共享资源。
        /// </summary>
        /// <param name="hEnumHandle">有枚举应用程序返回的句柄FindFirstUrlCacheEntry函数。</param>
        /// <returns>如果功能成功，返回值为 ture；如果函数失败，则返回值为 false。</returns>
        [DllImport(@"wininet", EntryPoint = "FindCloseUrlCache")]
        public static extern bool FindCloseUrlCache(IntPtr hEnumHandle);

        /// <summary>
        /// ShellExecute 函数对于指定的文件执行操作。这些操作包括打开、打印等（使用记事本打开txt文件等）。 如果无法通过 ShellExecute 调用应用程序（如果没有可以指定的应用程序或者该应用程序无法找到），ShellExecute 会在值范围外返回相应的错误代码。建议企业级应用程序中判断该函数是否调用成功的方法使用 FindExecutable(lpFile, NULL, sz)函数即可。
        /// </summary>
        /// <param name="hwnd">父窗体的句柄，如有错误提示的时候，错误将以此为父窗口弹出。</param>
        /// <param name="lpOperation">字符串，指定要进行的操作，有open，print等方式</param>
        /// <param name="lpFile">指定要打开的文件名、要跳转的URL等。</param>
        /// <param name="lpParameters">传入可执行文件的参数，如果lpFile是一个可执行文件的话。参数间使用空格隔开，参数中有空格使，参数之间用双引号</param>
        /// <param name="lpDirectory">指定默认工作目录。在系统登记数据库中可能会指定特殊文件的默认工作目录。</param>
        /// <param name="nShowCmd">如果打开文件是可执行文件，那么这个参数代表应用程序窗口打开的方式。SW_SHOWNORMAL, SW_SHOWMAXIMIZED, SW_SHOWMINIMIZED</param>
        /// <returns>成功返回大于 32 的值，否则返回错误代码</returns>
        [DllImport("shell32.dll")]
        public static extern IntPtr ShellExecute(
            IntPtr hwnd,
            string lpOperation,
            string lpFile,
            string lpParameters,
            string lpDirectory,
            ShowCommands nShowCmd
        );


        /// <summary>
        /// The FileTimeToSystemTime function converts a file time to system time format. System time is based on Coordinated Universal Time (UTC).
        /// </summary>
        /// <param name="lpFileTime">表示 FILETIME 结构。系统时间被转换。</param>
        /// <param name="lpSystemTime">表示 SYSTEMTIME 结构。该函数填充此结构的文件时间转换而来。</param>
        /// <returns> 如果函数成功，返回值为非零。如果函数失败，返回值为零。要获得扩展的错误信息，请调用函数GetLastError。</returns>
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        public static extern int FileTimeToSystemTime(IntPtr lpFileTime, IntPtr lpSystemTime);


        /// <summary>
        /// <para>
        /// Deletes the contents of the Recycle Bin for the specified root, and optionally displays a progress dialog box and plays a sound.
        /// </para>
        /// </summary>
        /// <param name="hwnd">
        /// [in, optional]
        /// the window handle to the parent window used for displaying a message box.
        /// It can be null if the dwFlags parameter contains the SHERB_NOPROGRESSUI value.
        /// </param>
        /// <param name="pszRootPath">
        /// [in, optional]
        /// <para>
        /// A pointer to a null-terminated string containing the path to the file object on which to empty the Recycle Bin.
        /// </para>
        /// <para>
        /// This parameter can be null. If it is null, the function empties the Recycle Bin on all drives.
        /// </para>
        /// </param>
        /// <param name="dwFlags">
        /// [in]
        /// <para>
        /// A set of flags that specify the deletion of the Recycle Bin.
        /// </para>
        /// <para>
        /// This parameter can be a combination of the following values.
        /// </para>
        /// </param>
        /// <returns>
        /// <para>
        /// This function returns S_OK if successful, or an error code otherwise.
        /// </para>
        /// </returns>
        [DllImport("Shell32.dll", CharSet = CharSet.Unicode, SetLastError = false)]
        public static extern uint SHEmptyRecycleBin(
            IntPtr hwnd,
             string pszRootPath,
             [In] RecycleFlags dwFlags);

        /// <summary>
        /// <para>
        /// The SHERB constants.
        /// </para>
        /// </summary>
        public enum RecycleFlags : uint
        {
            /// <summary>
            /// <para>
            /// Indicates that no confirmation dialog box should be shown before the recycle bin
            /// </para>
            /// <para>
            /// is emptied.
            /// </para>
            /// </summary>
            SHERB_NOCONFIRMATION = 0x00000001,

            /// <summary>
            /// <para>
            /// Indicates that no progress dialog box should be shown while the recycle bin is being
            /// </para>
            /// <para>
            /// emptied.
            /// </para>
            /// </summary>
            SHERB_NOPROGRESSUI = 0x00000002,

            /// <summary>
            /// <para>
            /// Indicates that no sound should be played when the recycle bin is emptied.
            /// </para>
            /// </summary>
            SHERB_NOSOUND = 0x00000004
        }

        /// <summary>
        /// Eight 16-bit fields, 16 bytes in all, in the native order; wDayOfWeek sits between
        /// wMonth and wDay. FileTimeToSystemTime takes raw pointers, so both structures must be
        /// placed in unmanaged memory, for example with Marshal.AllocHGlobal and StructureToPtr.
        /// Read the result back with Marshal.PtrToStructure and free the memory afterwards.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct SYSTEMTIME
        {
            /// <summary>
            /// Full year number, not an offset from any base year.
            /// </summary>
            public short wYear;
            /// <summary>
            /// Months count from 1, so January is 1.
            /// </summary>
            public short wMonth;
            /// <summary>
            /// Days of the week count from 0 for Sunday; FileTimeToSystemTime fills it in from the
            /// date.
            /// </summary>
            public short wDayOfWeek;
            public short wDay;
            /// <summary>
            /// Hours run 0 to 23.
            /// </summary>
            public short wHour;
            public short wMinute;
            public short wSecond;
            /// <summary>
            /// Milliseconds run 0 to 999, and every field's range fits a short without going
            /// negative.
            /// </summary>
            public short wMilliseconds;
        }

        /// <summary>
        /// Imported from PicDLL.dll with the Cdecl convention, which must match the export or the
        /// stack is left unbalanced; it takes no arguments and returns a 32-bit unsigned value. A
        /// missing DLL surfaces as DllNotFoundException on the first call, not at startup.
        /// </summary>
        [DllImport("PicDLL.dll", CharSet = CharSet.Auto, CallingConvention = CallingConvention.Cdecl)]
        public static extern UInt32 LoadPic();


        #endregion

    }
}
