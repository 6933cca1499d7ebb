/*
 * Lets any string be shown as a pad toast, with the time defaulting to 2.
 */
using NorleDex.Common;

namespace NorleDex.Expand
{
    /// <summary>
    /// 提示扩展
    /// </summary>
    public static class ExpandForToast
    {
        public static void ShowPadToast(this string msg, int time = 2)
        {
            ToastHelp.ShowPadToast(msg, time);
        }
    }
}
