/*
 * Time helpers: seconds since the Unix epoch as an int, and a cache-busting query parameter.
 */
using System;

namespace NorleDex.Expand
{
    /// <summary>
    /// 时间相关扩展
    /// </summary>
    public static class ExpendForTime
    {
        /// <summary>
        /// 当前 Unix 时间戳（秒）
        /// </summary>
        public static int GetTimeStampInt()
        {
            return (int)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
        }

        /// <summary>
        /// 地址后加时间参数，避免缓存
        /// </summary>
        public static string ToTimeAddress(this string url)
        {
            // Example: "a?x=1" becomes "a?x=1&t=" followed by the current local tick count, and
            // "a" becomes "a?t=" followed by the ticks.
            return url + (url.Contains("?") ? "&" : "?") + "t=" + DateTime.Now.Ticks;
        }
    }
}
