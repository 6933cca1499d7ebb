/*
 * Lets the user write a recommendation article for the app in PublicStatic.NowSelectedShareApp,
 * with a title box, a content box (each showing hint text while empty) and up to six pictures.
 * Pictures are held in ImageList, and their file paths are held in the static
 * PublicStatic.FullNameList. Submit and both delete handlers use one index into both lists, so the
 * lists must stay the same length and order. Submitting writes the shared
 * NowRecommendAppEntity.NowTextParams dictionary and posts it together with the pictures through
 * HttpHelp.PostFile. On success it clears those params and goes back in
 * AppRecommendMainPage.RecommendPageFrame.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using NorleDex.Common;
using NorleDex.Common.Expand;
using NorleDex.Common.Models;
using NorleDex.Models;
using NorleDex.Common.Expand;
using NorleDex.Expand;

namespace NorleDex.WindowViews
{
    /// <summary>
    /// AppRecommendAppPageForWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AppRecommendAppPageForWindow : BasePage
    {
        #region 参数
        /// <summary>
        /// Bound picture collection. Replacing it through the setter raises OnNotifyPropertyChanged
        /// so bindings pick up the new instance, while Add and RemoveAt notify through the
        /// ObservableCollection itself.
        /// </summary>
        private ObservableCollection<BitmapImage> _imageList = new ObservableCollection<BitmapImage>();
        public ObservableCollection<BitmapImage> ImageList
        {
            set
            {
                _imageList = value;
                OnNotifyPropertyChanged(nameof(ImageList));
            }
            get { return _imageList; }
        }
        private bool isDelete;
        private int imageCount =0;
        /// <summary>
        /// True while a post is running, so repeated submit clicks return early. It is reset on
        /// both the normal and the exception path.
        /// </summary>
        private bool isSubmit;

        #endregion
        public AppRecommendAppPageForWindow()
        {
            InitializeComponent();
            // The logo and name are filled on Loaded, which reads NowSelectedShareApp, so that
            // must be set before this page loads.
            this.Loaded += RecommendAppPageForWindow_Loaded;
            //新的点评从空的图片列表开始
            PublicStatic.FullNameList.Clear();
        }

        private void RecommendAppPageForWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The logo string becomes a Uri and then a BitmapImage through the Expand helpers.
            AppLogoImage.Source = ExpandForImageUri.ToBitmapImage(ExpandForConvert.ToUri(PublicStatic.NowSelectedShareApp.logo));
            AppName.Text = PublicStatic.NowSelectedShareApp.title;
        }

        /// <summary>
        /// 输入框获取焦点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_OnGotFocus(object sender, RoutedEventArgs e)
        {
            // The hint is cleared only when the box still shows it exactly, so any other text is
            // kept. TxtApp_OnLostFocus puts the hint back when the box is left empty.
            var box = sender as TextBox;
            if (box != null)
            {
                var txtName = box.Name;
                switch (txtName)
                {
                    case "TxtAppTitle":
                        if (TxtAppTitle.Text == "一句话介绍这个软件是做什么的")
                        {
                            TxtAppTitle.Text = "";
                        }
                        break;
                    case "TxtAppContent":
                        if (TxtAppContent.Text == "50字以上测评才能被更多人看到")
                        {
                            TxtAppContent.Text = "";
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// 输入框失去焦点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TxtApp_OnLostFocus(object sender, RoutedEventArgs e)
        {
            var box = sender as TextBox;
            if (box != null)
            {
                var txtName = box.Name;
                switch (txtName)
                {
                    case "TxtAppTitle":
                        // The hint returns only for an exactly empty box, so a box holding only
                        // spaces keeps them.
                        if (TxtAppTitle.Text == "")
                        {
                            TxtAppTitle.Text = "一句话介绍这个软件是做什么的";
                        }
                        break;
                    case "TxtAppContent":
                        if (TxtAppContent.Text == "")
                        {
                            TxtAppContent.Text = "50字以上测评才能被更多人看到";
                        }
                        break;
                }
            }
        }

        
        #region 添加图片

        /// <summary>
        /// 选择图片
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void BtnForAddImage_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // A null result is treated as no pick, and the empty catch swallows any exception,
                // so a failed pick leaves the page unchanged.
                var imageFile = await ExpandForPostImage.ChooseImage();
                if (imageFile != null)
                {
                    SetImage(imageFile);
                    // Hiding the button at six or more caps the picker at six pictures. Both
                    // delete handlers show it again once the count falls to five or fewer.
                    if (ImageList.Count >= 6)
                    {
                        BtnForAddImage.Visibility = Visibility.Collapsed;
                    }
                }
            }
            catch
            {
            }
        }


        /// <summary>
        /// 添加图片
        /// </summary>
        /// <param name="imageFile"></param>
        private async void SetImage(BitmapImage imageFile)
        {
            try
            { 
                // Only ImageList is changed here. Submit and delete read PublicStatic.FullNameList
                // at this same index, so that list needs a matching entry.
                ImageList.Add(imageFile);
                // The image was just added, so the index is found and the list is shown.
                var index = ImageList.IndexOf(imageFile);
                if (index >= 0)
                {
                    ListViewForImage.Visibility = Visibility.Visible;
                }
            }
            catch
            {
            }
        }

        #endregion

        /// <summary>
        /// 提交
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void BtnSubmit_OnClick(object sender, RoutedEventArgs e)
        {
            // Validation runs before the isSubmit guard and outside the try, treating the hint
            // text the same as an empty box.
            if (string.IsNullOrEmpty(TxtAppTitle.Text) || TxtAppTitle.Text == "一句话介绍这个软件是做什么的")
            {
                ToastHelp.ShowDesktopToast("请输入文章标题");
                return;
            }
            if (string.IsNullOrEmpty(TxtAppContent.Text) || TxtAppContent.Text == "50字以上测评才能被更多人看到")
            {
                ToastHelp.ShowDesktopToast("请输入文章内容");
                return;
            }
            try
            {
                if (isSubmit)
                {
                    return;
                }
                isSubmit = true;
                BusyForPost.Visibility = Visibility.Visible;
                // Each key is overwritten if present and added if not, because NowTextParams is
                // static and keeps values from an earlier attempt until a successful post clears
                // it.
                if (PublicStatic.NowRecommendAppEntity.NowTextParams.ContainsKey("app_id"))
                {
                    PublicStatic.NowRecommendAppEntity.NowTextParams["app_id"] = PublicStatic.NowSelectedShareApp.id;
                }
                else
                {
                    PublicStatic.NowRecommendAppEntity.NowTextParams.Add("app_id", PublicStatic.NowSelectedShareApp.id);
                }
                if (PublicStatic.NowRecommendAppEntity.NowTextParams.ContainsKey("note"))
                {
                    PublicStatic.NowRecommendAppEntity.NowTextParams["note"] = TxtAppTitle.Text;
                }
                else
                {
                    PublicStatic.NowRecommendAppEntity.NowTextParams.Add("note", TxtAppTitle.Text);
                }
                if (PublicStatic.NowRecommendAppEntity.NowTextParams.ContainsKey("content"))
                {
                    PublicStatic.NowRecommendAppEntity.NowTextParams["content"] = TxtAppContent.Text;
                }
                else
                {
                    PublicStatic.NowRecommendAppEntity.NowTextParams.Add("content", TxtAppContent.Text);
                }
                // Files are keyed by position in ImageList: three pictures give pic0, pic1 and
                // pic2, and pic2 reads FullNameList[2]. FileName receives only the extension of
                // that path, for example ".png". If FullNameList is shorter than ImageList, the
                // lookup throws into the catch below.
                var postImages = new System.Collections.Generic.Dictionary<string, PostFile>();
                for (var index = 0; index < ImageList.Count; index++)
                {
                    var imageFile = ImageList[index];
                    postImages.Add("pic" + index, new PostFile
                    {
                        FileBytes = await imageFile.ToByte(index),
                        ContentType = "image/jpeg",
                        FileName = Path.GetExtension(PublicStatic.FullNameList[index])
                    });
                }
                var result = await
                                  HttpHelp.PostFile(
                                                    "http://winapi.example/article/add",
                                                    postImages,
                                                    PublicStatic.NowRecommendAppEntity.NowTextParams);
                // A null or empty response is reported as slow transfer. Otherwise the text is
                // read as HttpResult, and code "1" counts as success.
                if (ExpandForCheck.IsNotNullOrEmpty(result))
                {
                    var resultInfo = ExpandForConvert.Deserialize<HttpResult>(result);
                    if (resultInfo.code == "1")
                    {
                        // The shared params are cleared only on success, so a failed post leaves
                        // the entered values in place for another try.
                        PublicStatic.NowRecommendAppEntity.NowTextParams.Clear();
                        ToastHelp.ShowPadToast("文章提交成功，管理员审核通过后其他用户将能浏览到！");
                        // Goes back only when the frame exists and has a journal entry to return
                        // to.
                        if (AppRecommendMainPage.RecommendPageFrame != null && AppRecommendMainPage.RecommendPageFrame.NavigationService.CanGoBack)
                        {
                            AppRecommendMainPage.RecommendPageFrame.NavigationService.GoBack();
                        }
                    }
                    else
                    {
                        // On failure the server's msg is shown and the page stays open with its
                        // inputs.
                        ToastHelp.ShowPadToast(resultInfo.msg);
                    }
                }
                else
                {
                    ToastHelp.ShowPadToast("网络传输速度过慢，请稍候重试");
                }

                // These resets run after every path that does not throw, and the catch repeats
                // them so the flag and busy overlay are cleared on errors too.
                isSubmit = false;
                BusyForPost.Visibility = Visibility.Collapsed;
            }
            catch
            {
                isSubmit = false;
                BusyForPost.Visibility = Visibility.Collapsed;
                ToastHelp.ShowPadToast("网络异常，请稍候重试");
            }
        }

        #region 删除图片
        /// <summary>
        /// 删除图片
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListViewForImage_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selecting a picture deletes it. The index is removed from FullNameList first and
            // then from ImageList, both read before the bound collection changes.
            if (ListViewForImage.SelectedItem is BitmapImage)
            {
                PublicStatic.FullNameList.RemoveAt(ListViewForImage.SelectedIndex);
                ImageList.RemoveAt(ListViewForImage.SelectedIndex);
                if (ImageList.Count <= 0)
                {
                    ListViewForImage.Visibility = Visibility.Collapsed;
                }
                // The add button reappears at five or fewer, which undoes the hide at six in the
                // add handler.
                if (ImageList.Count <= 5)
                {
                    BtnForAddImage.Visibility = Visibility.Visible;
                }
            }
            // Clearing the selection lets the same slot be clicked again. The SelectionChanged
            // this raises finds no BitmapImage selected and only resets the index.
            ListViewForImage.SelectedIndex = -1;
        }
        #endregion

        #region 返回
        /// <summary>
        /// 返回上一界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void img_BackButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Goes back only when the journal has an entry, otherwise the page stays open.
            if (AppRecommendMainPage.RecommendPageFrame.NavigationService.CanGoBack)
            {
                AppRecommendMainPage.RecommendPageFrame.NavigationService.GoBack();
            }
        }
        #endregion

        /// <summary>
        /// Removes the currently selected picture from both parallel lists and applies the same
        /// visibility rules as the selection handler; nothing is left to remove once that handler
        /// has cleared the selection.
        /// </summary>
        private void AddImageControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var nowSelectIndex = ListViewForImage.SelectedIndex;
            //选择处理已删除该图片并清空选择
            if (nowSelectIndex < 0)
            {
                return;
            }
            // Removes at one index in the same order as the selection handler: FullNameList first,
            // then ImageList.
            PublicStatic.FullNameList.RemoveAt(nowSelectIndex);
            ImageList.RemoveAt(nowSelectIndex);
            if (ImageList.Count <= 0)
            {
                ListViewForImage.Visibility = Visibility.Collapsed;
            }
            // The visibility thresholds match the selection handler: the list is hidden at zero
            // pictures, and the add button is shown at five or fewer.
            if (ImageList.Count <= 5)
            {
                BtnForAddImage.Visibility = Visibility.Visible;
            }
        }
    }
}
