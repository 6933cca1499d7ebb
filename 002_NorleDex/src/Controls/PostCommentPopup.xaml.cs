/*
 * Runs a window for writing a new post. The user picks a category, types text and inserts emoticon
 * and picture tags, and Post_Click uploads the text and pictures as a multipart request. Text
 * fields go into the shared NowRecommendAppEntity.NowTextParams dictionary, which is cleared only
 * after the server reports success. Picture bytes live in ImageList, and the text refers to them
 * by index through tags such as [img002].
 */
namespace NorleDex.Controls
{
    using Common;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using NorleDex.Common.Expand;
    using NorleDex.Common.Models;
    using NorleDex.Expand;
    using NorleDex.Models;

    public partial class PostCommentPopup : Window
    {
        /// <summary>
        /// Id of the selected category; the combo box handler keeps it current, and it is sent as
        /// the cid field.
        /// </summary>
        private string cid { get; set; }

        private List<Category> list = new List<Category>();

        /// <summary>
        /// Every picture chosen in this window, in order; a picture's index is the number in its
        /// text tag.
        /// </summary>
        private List<byte[]> ImageList;

        /// <summary>
        /// Pictures whose tags the latest checkPicInText scan found in the text.
        /// </summary>
        private List<byte[]> listpictemp;

        public PostCommentPopup()
        {
            this.InitializeComponent();
            base.Owner = PublicStatic.MainWindow;
            base.ShowInTaskbar = false;
            // The window takes the main window's size and position. The inner grid takes 4/7 of
            // its height and 3/5 of its width, so a 700 by 1000 window gives a 400 by 600 grid.
            base.Height = PublicStatic.MainWindow.Height;
            base.Width = PublicStatic.MainWindow.Width;
            this.Left = PublicStatic.MainWindow.Left;
            this.Top = PublicStatic.MainWindow.Top;
            this.GridInner.Height = (base.Height / 7.0) * 4.0;
            this.GridInner.Width = (base.Width / 5.0) * 3.0;
            // Starts at index 1, so the first shared category is never offered; entries named 公告区
            // are skipped as well.
            for (int i = 1; i < PublicStatic.PostCategory.Count; i++)
            {
                if (PublicStatic.PostCategory[i].name != "公告区")
                {
                    this.list.Add(new Category
                    {
                        id = PublicStatic.PostCategory[i].id,
                        name = PublicStatic.PostCategory[i].name
                    });
                }
            }
            this.CatgoryCombox.ItemsSource = this.list;
            // Selecting the first entry fires CatgoryCombox_SelectionChanged, which sets cid
            // before any post can be sent.
            this.CatgoryCombox.SelectedIndex = 0;
            this.listpictemp = new List<byte[]>();
            this.ImageList = new List<byte[]>();
        }

        private void CatgoryCombox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.cid = (this.CatgoryCombox.SelectedItem as Category).id;
        }

        private async void Post_Click(object sender, RoutedEventArgs e)
        {
            if (PublicStatic.CurrentAppMode == AppMode.Pad)
            {
                InputPanelHelper.HideInputPanel();
            }

            // Each field is inserted or overwritten, so values an earlier attempt left in the
            // shared dictionary are replaced.
            if (PublicStatic.NowRecommendAppEntity.NowTextParams.Keys.Contains<string>("parent_id"))
            {
                PublicStatic.NowRecommendAppEntity.NowTextParams["parent_id"] = "0";
            }
            else
            {
                PublicStatic.NowRecommendAppEntity.NowTextParams.Add("parent_id", "0");
            }
            if (PublicStatic.NowRecommendAppEntity.NowTextParams.Keys.Contains<string>("question"))
            {
                PublicStatic.NowRecommendAppEntity.NowTextParams["question"] = this.ReplyBox.Text;
            }
            else
            {
                PublicStatic.NowRecommendAppEntity.NowTextParams.Add("question", this.ReplyBox.Text);
            }
            if (PublicStatic.NowRecommendAppEntity.NowTextParams.Keys.Contains<string>("cid"))
            {
                PublicStatic.NowRecommendAppEntity.NowTextParams["cid"] = this.cid;
            }
            else
            {
                PublicStatic.NowRecommendAppEntity.NowTextParams.Add("cid", this.cid);
            }
            Dictionary<string, PostFile> fileBytes = new Dictionary<string, PostFile>();
            // Every chosen picture is sent as JPEG under the names pic0, pic1 and so on, whether
            // or not its tag is still in the text.
            for (int i = 0; i < this.ImageList.Count; i++)
            {
                byte[] buffer = this.ImageList[i];
                fileBytes.Add("pic" + i, new PostFile
                {
                    ContentType = "image/jpeg",
                    FileBytes = buffer,
                    FileName = ".jpg"
                });
            }
            string json = await HttpHelp.PostFile("http://winapi.example/V2discuss/add", fileBytes, PublicStatic.NowRecommendAppEntity.NowTextParams);
            // An empty response is treated as a network failure; otherwise the server's code
            // decides, with 1 meaning success.
            if (ExpandForCheck.IsNotNullOrEmpty(json))
            {
                BaseModelForJson data = json.Deserialize<BaseModelForJson>();
                if (data.code == 1)
                {
                    // Clearing the shared parameters on success keeps these post fields out of the
                    // next request built from that dictionary.
                    PublicStatic.NowRecommendAppEntity.NowTextParams.Clear();
                    ToastHelp.ShowPadToast("发帖成功！", 2);
                    base.Close();
                }
                else
                {
                    ToastHelp.ShowPadToast(data.msg, 2);
                }
            }
            else
            {
                ToastHelp.ShowPadToast("网络传输速度过慢，请稍候重试", 2);
            }
        }

        private void Em_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this.Ems.Visibility == Visibility.Collapsed)
            {
                this.Ems.Visibility = Visibility.Visible;
            }
            else
            {
                this.Ems.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Collects the pictures referenced by [img…] tags. The lazy capture takes everything up to
        /// the next ], so [img002] gives 002, which parses as 2, and ImageList[2] is added when at
        /// least three pictures exist. Text that is not a number, or a negative index, throws, and
        /// the exception is swallowed, so such tags are ignored.
        /// </summary>
        private void checkPicInText(string content)
        {
            this.listpictemp.Clear();
            foreach (Match match in new Regex(@"(\[img(?<img>.*?)\])", RegexOptions.IgnoreCase | RegexOptions.Singleline).Matches(content))
            {
                string s = match.Groups["img"].Value;
                try
                {
                    if (int.Parse(s) < this.ImageList.Count)
                    {
                        this.listpictemp.Add(this.ImageList[int.Parse(s)]);
                    }
                }
                catch
                {
                }
            }
        }

        private void Image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Proceeds only while the last scan found at most five pictures; the scan is then
                // rerun on the current text.
                if (this.listpictemp.Count <= 5)
                {
                    this.checkPicInText(this.ReplyBox.Text);
                    byte[] item = ExpandForPostImageByte.ChooseImage();
                    if (item != null)
                    {
                        this.ImageList.Add(item);
                        // The index is padded to three digits, so the fourth picture appends
                        // [img003]; the caret then moves to the end.
                        this.ReplyBox.Text = this.ReplyBox.Text + "[img" + (this.ImageList.Count - 1).ToString("000") + "]";
                        this.ReplyBox.SelectionStart = this.ReplyBox.Text.Length;
                    }
                }
            }
            catch
            {
            }
        }

        private void Face_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The emoticon image's Tag becomes the code inside an [em:…] tag appended to the text.
            string tag = (sender as Image).Tag.ToString();
            this.ReplyBox.Text = this.ReplyBox.Text + "[em:" + tag + "]";
            this.ReplyBox.SelectionStart = this.ReplyBox.Text.Length;
        }

        private void Cancle_Click(object sender, RoutedEventArgs e)
        {
            if (PublicStatic.CurrentAppMode == AppMode.Pad)
            {
                InputPanelHelper.HideInputPanel();
            }
            base.Close();
        }

        private void ReplyBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // In Pad mode the on-screen input panel is shown when the text box gains focus or is
            // touched. It is hidden when focus leaves, on posting and on cancel.
            if (PublicStatic.CurrentAppMode == AppMode.Pad)
            {
                InputPanelHelper.ShowInputPanel();
            }
        }

        private void ReplyBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (PublicStatic.CurrentAppMode == AppMode.Pad)
            {
                InputPanelHelper.HideInputPanel();
            }
        }

        private void ReplyBox_TouchDown(object sender, TouchEventArgs e)
        {
            if (PublicStatic.CurrentAppMode == AppMode.Pad)
            {
                InputPanelHelper.ShowInputPanel();
            }
        }
    }
}
