/*
 * Posts a reply to the article held in PublicStatic.NowArticleDetails and reports input, network
 * and server errors in TxtTip. On success the window closes, shows a toast and then awaits the
 * static GetCommentinfo callback so that a comment list can reload.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using NorleDex.Common;
using NorleDex.Common.Expand;
using NorleDex.Common.Models;
using NorleDex.Models;

namespace NorleDex.Controls
{
    /// <summary>
    /// 回复帖子：回复 PublicStatic.NowArticleDetails.id 所指的帖子，成功后调用 GetCommentinfo 刷新回复
    /// </summary>
    public partial class CommentPopup : Window
    {
        /// <summary>
        /// Static, so it is shared by every instance; if it is left null, a successful reply simply
        /// skips the refresh.
        /// </summary>
        public static Func<Task> GetCommentinfo;

        public CommentPopup()
        {
            InitializeComponent();
            Owner = PublicStatic.MainWindow;
            ShowInTaskbar = false;
        }

        private async void BtnForReply_Click(object sender, RoutedEventArgs e)
        {
            // Whitespace-only input is rejected, yet the question posted below is the untrimmed
            // text.
            if (!ReplyBox.Text.Trim().IsNotNullOrEmpty())
            {
                TxtTip.Text = "请输入内容";
                return;
            }
            BtnForReply.IsEnabled = false;
            var dic = new Dictionary<string, string>
            {
                {"parent_id", PublicStatic.NowArticleDetails.id},
                {"question", ReplyBox.Text}
            };
            string json = await HttpHelp.PostParams("http://winapi.example/V2discuss/add", dic);
            // Re-enabled before parsing, so every outcome, errors included, lets the user try
            // again.
            BtnForReply.IsEnabled = true;
            if (!json.IsNotNullOrEmpty())
            {
                TxtTip.Text = "网络连接出错，请稍后重试";
                return;
            }
            try
            {
                var data = json.Deserialize<BaseModelForJson>();
                // Any code other than 1 shows the server's own message and keeps the window open
                // with the typed text.
                if (data.code != 1)
                {
                    TxtTip.Text = data.msg;
                    return;
                }
            }
            catch
            {
                TxtTip.Text = "网络连接出错，请稍后重试";
                return;
            }
            // The popup closes before the refresh is awaited.
            Close();
            ToastHelp.ShowPadToast("回复成功", 2);
            if (GetCommentinfo != null)
            {
                await GetCommentinfo();
            }
        }
    }
}
