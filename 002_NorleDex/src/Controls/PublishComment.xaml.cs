/*
 * Provides a comment-entry panel that posts the typed text, together with the globally selected
 * article id, to the server and reports success through an event. A placeholder string serves as
 * the empty state: focus and emoji insertion clear it, while cancel and a successful publish
 * restore it, and publishing rejects it. In Pad mode the on-screen keyboard is shown on focus or
 * touch and hidden on cancel, on publish and on focus loss. Clicking an emoji image appends a code
 * built from that image's Tag to the text.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NorleDex.Common;
using NorleDex.Common.Expand;
using NorleDex.Common.Models;
using NorleDex.Models;
using InputPanelHelper = NorleDex.Common.InputPanelHelper;

namespace NorleDex.Controls
{
    /// <summary>
    /// Interaction logic for PublishComment.xaml
    /// </summary>
    public partial class PublishComment : UserControl
    {
        public PublishComment()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Cancelling restores the placeholder, clears the tip and collapses the emoji grid, so the
        /// next opening starts from a clean state.
        /// </summary>
        private void BtnForCanel_OnClick(object sender, RoutedEventArgs e)
        {
            if (PublicStatic.CurrentAppMode == AppMode.Pad)
            {
                InputPanelHelper.HideInputPanel();
            }
            TxtTip.Text = "";
            CommentContent.Text = "请输入评论";
            FaceGrid.Visibility = Visibility.Collapsed;
            Visibility = Visibility.Collapsed;
        }

        private void CommentContent_OnGotFocus(object sender, RoutedEventArgs e)
        {
            if (PublicStatic.CurrentAppMode == AppMode.Pad)
            {
                InputPanelHelper.ShowInputPanel();
            }
            // Only the exact placeholder is cleared, so any text the user typed earlier is kept.
            if (CommentContent.Text == "请输入评论")
            {
                CommentContent.Text = "";
            }
        }

        /// <summary>
        /// Raised only when the server answers with code "1"; failures do not notify subscribers.
        /// </summary>
        public event EventHandler<CommentControlEventArgs> BtnForPublishClick;

        public class CommentControlEventArgs : EventArgs
        {
            public bool IsSuccess { get; set; }
            public string Msg { get; set; }

            public CommentControlEventArgs(bool isSuccess, string msg)
            {
                this.IsSuccess = isSuccess;
                this.Msg = msg;
            }
        }

        private async void BtnForPublish_OnClick(object sender, RoutedEventArgs e)
        {
            if (PublicStatic.CurrentAppMode == AppMode.Pad)
            {
                InputPanelHelper.HideInputPanel();
            }
            // Text that is only whitespace, or the unchanged placeholder, counts as empty, so a
            // prompt is shown and no request is sent.
            if (string.IsNullOrEmpty(CommentContent.Text.Trim()) || CommentContent.Text == "请输入评论")
            {
                TxtTip.Text = "请输入内容";
                return;
            }
            BtnForPublish.IsEnabled = false;
            TxtTip.Text = "";
            BusyForGet.Visibility = Visibility.Visible;
            try
            {
                // The article id is read from shared static state, so it must be set before
                // publishing.
                Dictionary<string, string> dic = new Dictionary<string, string>()
                {
                    {"article_id", PublicStatic.NowSelectedArticleId},
                    {"content", CommentContent.Text}
                };
                string result = await HttpHelp.PostParams("http://winapi.example/comment/add_artcile", dic);
                // An empty response, or one that deserializes to null, ends the attempt and leaves
                // the tip unchanged.
                if (result.IsNotNullOrEmpty())
                {
                    var model = result.Deserialize<HttpResult>();
                    if (model != null)
                    {
                        // The form is reset and hidden before the event fires, so handlers see the
                        // control already closed.
                        if (model.code == "1")
                        {
                            TxtTip.Text = "";
                            CommentContent.Text = "请输入评论";
                            BusyForGet.Visibility = Visibility.Collapsed;
                            Visibility = Visibility.Collapsed;
                            if (BtnForPublishClick != null)
                            {
                                BtnForPublishClick.Invoke(this, new CommentControlEventArgs(true, model.msg));
                            }

                        }
                        else
                        {
                            // Any other code shows the server's message and keeps the typed text
                            // for another try.
                            TxtTip.Text = model.msg;
                        }
                    }
                }
                BtnForPublish.IsEnabled = true;
            }
            catch
            {
                // An exception from the request or from parsing ends the attempt without a
                // message.
                BtnForPublish.IsEnabled = true;
            }
            // Runs on every path, so the busy indicator does not stay visible.
            BusyForGet.Visibility = Visibility.Collapsed;
        }

        private void ImageForFace_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (FaceGrid.Visibility == Visibility.Collapsed)
            {
                FaceGrid.Visibility = Visibility.Visible;
            }
            else
            {
                FaceGrid.Visibility = Visibility.Collapsed;
            }
            
        }

        private void Face_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (CommentContent.Text == "请输入评论")
            {
                CommentContent.Text = "";
            }
            // An image with Tag "5" appends "[em:5]". The placeholder is cleared first so that it
            // is not posted along with the emoji code.
            var str = (sender as Image).Tag.ToString();
            CommentContent.Text += "[em:" + str + "]";
            // Moving the caret to the end lets typing continue after the inserted code.
            CommentContent.SelectionStart = CommentContent.Text.Length;
        }

        private void CommentContent_LostFocus(object sender, RoutedEventArgs e)
        {
            if (PublicStatic.CurrentAppMode == AppMode.Pad)
            {
                InputPanelHelper.HideInputPanel();
            }
        }

        private void CommentContent_TouchDown(object sender, TouchEventArgs e)
        {
            if (PublicStatic.CurrentAppMode == AppMode.Pad)
            {
                // In Pad mode, touch also shows the keyboard, in addition to focus.
                InputPanelHelper.ShowInputPanel();
            }
        }
    }
}
