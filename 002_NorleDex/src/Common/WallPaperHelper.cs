/*
 * Rotates the desktop wallpaper through the files in PublicStatic.WallPaperPath on a timer.
 * Settings read through ExpandForSetting choose the mode ("1" random, "3" off, anything else
 * sequential) and the interval in minutes. The timer fires once per arming, and each tick that
 * sets a picture re-arms it through RunWallPaperAutoChange, so the chain ends when a tick stops
 * early. IsRunning, the timer, the mode and the index are static state shared by all callers and
 * the timer thread.
 */
using System;
using System.IO;
using NorleDex.Expand;
using NorleDex.Models;

namespace NorleDex.Common
{
    /// <summary>
    /// 桌面壁纸帮助类
    /// </summary>
    public class WallPaperHelper
    {
        static System.Threading.Timer timer;
        public static bool IsRunning = false;
        //启动程序自动更换壁纸
        static int interval;
        static int currWallPaperIndex = 0;
        static string ChangedWallPaperMode = "3";


        public static void StartAutoWallPaperChanging()
        {
            // While running, this only reloads the settings; a new interval applies from the next
            // re-arm, not to the tick already pending.
            if (IsRunning)
            {
                interval = Convert.ToInt32(ExpandForSetting.GetValue("IntervalToChangeWallPaper"));
                ChangedWallPaperMode = ExpandForSetting.GetValue("ChangedWallPaperMode");

                if (ChangedWallPaperMode == "3")
                {
                    StopAutoWallPaperChanging();
                    return;
                }
            }
            else
            {
                CheckWallPaperState();
            }
        }
        /// <summary>
        /// 停止壁纸自动更换
        /// </summary>
        public static void StopAutoWallPaperChanging()
        {
            IsRunning = false;
            timer.Dispose();
            timer = null;
        }

        public static void CheckWallPaperState()
        {
            if (!Directory.Exists(PublicStatic.WallPaperPath))
            {
                Directory.CreateDirectory(PublicStatic.WallPaperPath);
            }

            ChangedWallPaperMode = ExpandForSetting.GetValue("ChangedWallPaperMode");
            if (ChangedWallPaperMode != "3")
            {
                // Convert.ToInt32 gives 0 for null and throws for non-numeric text; only a
                // positive value starts the timer.
                interval = Convert.ToInt32(ExpandForSetting.GetValue("IntervalToChangeWallPaper"));
                if (!string.IsNullOrEmpty(PublicStatic.WallPaperPath) && interval > 0)
                {
                    IsRunning = true;
                    RunWallPaperAutoChange();
                    DebugHelper.PrintMsgInConsole("开始运行壁纸更换");
                }
            }
        }

        private static void RunWallPaperAutoChange()
        {
            if (timer != null)
            {
                // Reuses the existing timer by moving its single due time one interval ahead.
                timer.Change(TimeSpan.FromMinutes(interval), TimeSpan.FromSeconds(0));
                return;
            }

            // The due time is the interval and the period is zero, so the timer fires once;
            // TimerCallback re-arms it after each change.
            timer = new System.Threading.Timer(new System.Threading.TimerCallback(TimerCallback), null,
                TimeSpan.FromMinutes(interval), TimeSpan.FromSeconds(0));
        }

        private static void TimerCallback(object state)
        {
            if (IsRunning && Directory.Exists(PublicStatic.WallPaperPath))
            {
                try
                {
                    // Only .jpg and .png files take part, in any case, so a folder without them
                    // ends the chain like an empty one; .jpeg does not match.
                    string[] ss = Array.FindAll(Directory.GetFiles(PublicStatic.WallPaperPath), f => f.ToUpper().EndsWith(".JPG") || f.ToUpper().EndsWith(".PNG"));

                    if (ss.Length > 0)
                    {
                        if (ChangedWallPaperMode == "1")
                        {
                            // The seed comes from ExpendForTime.GetTimeStampInt.
                            Random rd = new Random(ExpendForTime.GetTimeStampInt());
                            SetWallPaper(ss[rd.Next(ss.Length)]);
                        }
                        else
                        {
                            // The index persists across ticks, and this wraps it after the last
                            // picture, or when pictures were deleted since. Example with a.txt,
                            // b.jpg, c.png: the first tick sets b.jpg, leaving 1; the next sets
                            // c.png, leaving 2; the one after wraps to 0 and sets b.jpg again.
                            if (currWallPaperIndex >= ss.Length)
                            {
                                currWallPaperIndex = 0;
                            }

                            SetWallPaper(ss[currWallPaperIndex]);
                            currWallPaperIndex++;
                        }
                        // Re-arming happens only after a picture was set inside the try; a folder
                        // without pictures, an exception or IsRunning being false ends the chain
                        // and clears IsRunning, so the next start runs CheckWallPaperState again.
                        RunWallPaperAutoChange();
                    }
                    else
                    {
                        IsRunning = false;
                    }
                }
                catch
                {
                    IsRunning = false;
                }
            }
            else
            {
                IsRunning = false;
            }
        }

        /// <summary>
        /// 设置桌面壁纸
        /// </summary>
        /// <param name="imageFilePath">壁纸路径</param>
        /// <returns>成功返回true, 失败返回false</returns>
        public static bool SetWallPaper(string imageFilePath)
        {
            DebugHelper.PrintMsgInConsole("设置壁纸");
            if (File.Exists(imageFilePath))
            {
                // The arguments follow the wallpaper notes on WinAPI.SystemParametersInfo; a zero
                // return means the system rejected the change.
                if (WinAPI.SystemParametersInfo(20, 1, imageFilePath, 3) == 0)
                {
                    DebugHelper.PrintMsgInConsole("没有更新成功!");
                    return false;
                }
                else
                {
                    DebugHelper.PrintMsgInConsole("更新成功");
                    return true;
                }
            }
            else
            {
                DebugHelper.PrintMsgInConsole("文件不存在!");
                return false;
            }
        }
    }
}
