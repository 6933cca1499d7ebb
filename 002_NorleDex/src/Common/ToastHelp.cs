/*
 * Opens the app's notice, comment and login windows with one call each. ShowPadToast returns at
 * once, while every other method shows its window modally and returns only after the user closes
 * it.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Windows;
using NorleDex.Controls;
using NorleDex.Expand;
using NorleDex.Models;

namespace NorleDex.Common
{
    public class ToastHelp
    {
        /// <summary>
        /// 直接平板显示toast
        /// </summary>
        /// <param name="msg">要提示的信息</param>
        /// <param name="time">提示多少秒，默认2s</param>
        public static void ShowPadToast(string msg, int time = 2)
        {
            // The time argument, in seconds, is handed to the window itself; nothing here closes
            // it.
            ToastWindow toast = new ToastWindow(msg, time);
            toast.Show();
        }

        /// <summary>
        /// 直接桌面显示toast
        /// </summary>
        /// <param name="msg">要提示的信息</param>
        /// <param name="time">提示多少秒，默认2s</param>
        public static void ShowDesktopToast(string msg, int time = 2)
        {
            ToastWindowForDesktop toast = new ToastWindowForDesktop(msg, time);
            // ShowDialog blocks the caller until this window closes, unlike ShowPadToast.
            toast.ShowDialog();
        }

        public static void ShowDesktopReplyToast()
        {
            // Each call builds a new window, so nothing is reused between calls.
            CommentPopup commentPopup = new CommentPopup();
            commentPopup.ShowDialog();
        }

        public static void ShowDesktopPostToast()
        {
            PostCommentPopup commentPopup = new PostCommentPopup();
            commentPopup.ShowDialog();
        }

        public static void ShowThirdLogin()
        {
            ThirdLogin thirdLogin = new ThirdLogin();
            thirdLogin.ShowDialog();
        }
        public static void ShowWeiBoLogin()
        {
            WeiBoLoginForm thirdLogin = new WeiBoLoginForm();
            thirdLogin.ShowDialog();
        }
    }
}
