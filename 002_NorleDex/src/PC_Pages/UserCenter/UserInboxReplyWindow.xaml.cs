/*
 * Dialog for writing a reply to an inbox item, placed over the main window at the same size.
 * Publishing checks that the text is neither blank nor still the placeholder, then sends the item
 * id and the escaped text as a GET query and reads the reply as a BaseModelForJson. Code 1 sets
 * DialogResult to true and closes; other codes and errors only show a toast. Cancel and the
 * mouse-up handler close the window without a true result.
 */
using System;
using System.Windows;
using System.Windows.Input;
using NorleDex.Common;
using NorleDex.Common.Expand;
using NorleDex.Common.Models;
using NorleDex.Common.Models.UserCenter;
using NorleDex.Models;
using Newtonsoft.Json;

namespace NorleDex.PC_Pages.UserCenter
{
    /// <summary>
    /// UserInboxReplyWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UserInboxReplyWindow : Window
    {
        /// <summary>
        /// Id of the inbox item being answered; it is set once by the constructor and sent with
        /// each publish.
        /// </summary>
        private int id = 0;
        public UserInboxReplyWindow(int id)
        {
            this.InitializeComponent();
            this.id = id;
            Left = PublicStatic.MainWindow.Left;
            Top = PublicStatic.MainWindow.Top;
            this.Height = PublicStatic.MainWindow.Height;
            this.Width = PublicStatic.MainWindow.Width;
            Owner = PublicStatic.MainWindow;
            ShowInTaskbar = false;
        }

        private void BtnForCanel_OnClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private async void BtnForPublish_OnClick(object sender, RoutedEventArgs e)
        {
            // Whitespace-only text is rejected through Trim, but the placeholder is matched
            // without trimming.
            if (string.IsNullOrEmpty(this.CommentContent.Text.Trim()) || this.CommentContent.Text=="请输入回复内容")
            {
                this.TxtTip.Text = "请输入内容";
                return;
            }
            // The button is disabled while the request is pending, so repeated clicks send nothing
            // more; finally re-enables it on every path.
            this.BtnForPublish.IsEnabled = false;
            this.TxtTip.Text = "";

            try
            {
                // The reply text is escaped for the query string, so &, #, + and % arrive as typed.
                var resultStr = await HttpHelp.GetString(string.Format("http://winapi.example/inbox/saveInbox?id={0}&message_c={1}", id, Uri.EscapeDataString(this.CommentContent.Text)));
                if (resultStr.IsNotNullOrEmpty())
                {
                    BaseModelForJson result = resultStr.Deserialize<BaseModelForJson>();
                    if (result != null)
                    {
                        if (result.code == 1)
                        {
                            ToastHelp.ShowPadToast(result.msg, 2);
                            // In WPF, DialogResult can only be set when the window was opened with
                            // ShowDialog, and the caller reads it to learn that the reply was
                            // saved.
                            DialogResult = true;
                            Close();
                            return;
                        }
                        else
                        {
                            ToastHelp.ShowPadToast(result.msg, 2);
                        }
                    }
                }
            }
            catch
            {
                // Covers both request failures and parse failures with the same retry message.
                ToastHelp.ShowPadToast("发生错误，请重试", 2);
            }
            finally
            {
                this.BtnForPublish.IsEnabled = true;
            }
        }

        /// <summary>
        /// Clears the placeholder the first time the box gets focus; text the user has typed is
        /// kept.
        /// </summary>
        private void CommentContent_OnGotFocus(object sender, RoutedEventArgs e)
        {
            if (this.CommentContent.Text == "请输入回复内容")
            {
                this.CommentContent.Text = "";
            }
        }

        private void UIElement_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            DialogResult = false;
            this.Close();
        }
    }
}
