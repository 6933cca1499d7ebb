/*
 * Shows a feedback dialog over the main window and posts the entered text to a feedback endpoint.
 * A fixed placeholder string is cleared on focus and rejected on submit. A server code of "1"
 * shows a toast and closes the dialog, and any other code puts the server message in the tip. The
 * publish button stays disabled only while the request is in flight.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using NorleDex.Common;
using NorleDex.Common.Expand;
using NorleDex.Common.Models;
using NorleDex.Models;

namespace NorleDex.Controls
{
    /// <summary>
    /// FeedbackForWindow.xaml 的交互逻辑
    /// </summary>
    public partial class FeedbackForWindow : Window
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        public FeedbackForWindow()
        {
            // Placement copies the main window's bounds once, so PublicStatic.MainWindow must be
            // set before this dialog is created.
            InitializeComponent();    
                  
            //主窗体为自身的父窗体
            this.Owner = PublicStatic.MainWindow;
            //不在任务栏显示
            this.ShowInTaskbar = false;
            //位置为主窗体
            this.Left = PublicStatic.MainWindow.Left;
            this.Top = PublicStatic.MainWindow.Top;
            this.Width = PublicStatic.MainWindow.Width;
            this.Height = PublicStatic.MainWindow.Height;
        }

        /// <summary>
        /// 取消按钮单击事件
        /// </summary>
        private void BtnForCanel_OnClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// 评论按钮单击事件
        /// </summary>
        private async void BtnForPublish_OnClick(object sender, RoutedEventArgs e)
        {
            //检查非空条件是否填写
            if (string.IsNullOrEmpty(this.CommentContent.Text.Trim()) || this.CommentContent.Text== "请输入您的意见")
            {
                this.TxtTip.Text = "请输入内容";
                return;
            }
            //修改发布按钮为不可用状态
            this.BtnForPublish.IsEnabled = false;
            //清除提示信息
            this.TxtTip.Text = "";
            try
            {
                // The body has a single content field holding the untrimmed text; Trim is used
                // only for the emptiness check.
                Dictionary<string, string> pair = new Dictionary<string, string>();
                pair.Add("content", this.CommentContent.Text);
                string url = "http://winapi.example/feedback/add";
                var result = await HttpHelp.PostParams(url, pair);
                if (result.IsNotNullOrEmpty())
                {
                    //反序列化
                    string strJson = result;
                    if (strJson != null)
                    {
                        // An empty response or a null HttpResult falls through with no message,
                        // leaving the tip blank.
                        HttpResult hr = strJson.Deserialize<HttpResult>();
                        if (hr != null)
                        {
                            //返回码为成功状态
                            if (hr.code == "1")
                            {
                                //弹出提示并关闭窗体
                                ToastHelp.ShowPadToast(hr.msg, 2);
                                this.Close();
                            }
                            else
                            {
                                //返回失败原因
                                this.TxtTip.Text = hr.msg;
                            }
                        }
                    }
                }
            }
            catch 
            {
                // Request and parsing errors become a toast. Execution then continues to re-enable
                // the button below so the user can retry.
                ToastHelp.ShowPadToast("网络异常", 2);
            }    
            //未关闭时恢复发布按钮，以便重试
            this.BtnForPublish.IsEnabled = true;
        }

        /// <summary>
        /// 评论文本框获取焦点事件
        /// </summary>
        private void CommentContent_OnGotFocus(object sender, RoutedEventArgs e)
        {
            //清除提示文本
            if (CommentContent.Text == "请输入您的意见")
            {
                // Only the exact placeholder is cleared, so text the user typed survives
                // refocusing.
                CommentContent.Text = "";
            }
        }

        /// <summary>
        /// 关闭按钮单击事件
        /// </summary>
        private void UIElement_OnMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.Close();
        }
    }
}
