/*
 * Reuses the desktop toast window unchanged and passes the message and display time to its
 * constructor.
 */
namespace NorleDex.Controls
{
    /// <summary>
    /// 平板模式的提示窗：与桌面提示窗相同，由 ToastHelp.ShowPadToast 非模态打开，到时自动关闭
    /// </summary>
    public class ToastWindow : ToastWindowForDesktop
    {
        public ToastWindow(string msg, int time) : base(msg, time)
        {
        }
    }
}
