/*
 * Sends user feedback and then leaves the page. Submitting posts the text box content as a single
 * "content" form field, then parses the reply into an HttpResult. A code of "1" shows a toast and
 * leaves the page; any other code re-enables the button and shows the server's message. Leaving
 * uses the shared frame on PublicStatic.PadModeMainPage: it goes back when history exists and
 * otherwise navigates to AppMainPage.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using NorleDex.Common;
using NorleDex.Common.Expand;
using NorleDex.Common.Models;
using NorleDex.Models;

namespace NorleDex.PageViews
{
    public partial class FeedbackPage : BasePage
    {
        public FeedbackPage()
        {
            InitializeComponent();
        }

        #region Click

        /// <summary>
        /// Cancel only navigates when there is back history; otherwise the click does nothing.
        /// </summary>
        private void BtnForCanel_OnClick(object sender, RoutedEventArgs e)
        {
            if (Models.PublicStatic.PadModeMainPage.FrameForPage.NavigationService.CanGoBack)
                Models.PublicStatic.PadModeMainPage.FrameForPage.NavigationService.GoBack();
        }

        private async void BtnForPublish_OnClick(object sender, RoutedEventArgs e)
        {
            // Rejects whitespace-only input and the untouched placeholder text, which the focus
            // handler clears on first focus.
            if (string.IsNullOrEmpty(CommentContent.Text.Trim()) || CommentContent.Text == "请输入您的意见")
            {
                TxtTip.Text = "请输入内容";
                return;
            }
            try
            {
                // Disabled before the await so another click cannot post again while the request
                // is in flight.
                BtnForPublish.IsEnabled = false;
                TxtTip.Text = "";
                Dictionary<string, string> dic = new Dictionary<string, string>
                {
                    {"content",CommentContent.Text}
                };
                string msg = await HttpHelp.PostParams("http://api.example/feedback/add", dic);
                if (msg.IsNotNullOrEmpty())
                {
                    HttpResult res = msg.Deserialize<HttpResult>();
                    if (res != null)
                    {
                        // "1" is the success code; the server's msg is shown either way.
                        if (res.code == "1")
                        {
                            ToastHelp.ShowPadToast(res.msg, 2);
                            if (Models.PublicStatic.PadModeMainPage.FrameForPage.NavigationService.CanGoBack)
                                Models.PublicStatic.PadModeMainPage.FrameForPage.NavigationService.GoBack();
                            else
                                Models.PublicStatic.PadModeMainPage.FrameForPage.NavigationService.Navigate(new AppMainPage());
                        }
                        else
                        {
                            BtnForPublish.IsEnabled = true;
                            TxtTip.Text = res.msg;
                        }
                    }
                }
            }
            catch
            {
                // Any exception from the post or the parse ends here, and the page is left instead
                // of offering a retry.
                ToastHelp.ShowPadToast("网络异常", 2);
                if (Models.PublicStatic.PadModeMainPage.FrameForPage.NavigationService.CanGoBack)
                    Models.PublicStatic.PadModeMainPage.FrameForPage.NavigationService.GoBack();
                else
                    Models.PublicStatic.PadModeMainPage.FrameForPage.NavigationService.Navigate(new AppMainPage());
            }
        }

        #endregion

        private void CommentContent_OnGotFocus(object sender, RoutedEventArgs e)
        {
            // Clears only an exact match of the placeholder, so text the user has typed is kept on
            // later focus.
            if (CommentContent.Text == "请输入您的意见")
                CommentContent.Text = "";
        }
    }
}
