/*
 * Collects a review of the app held in PublicStatic.NowSelectedShareApp and posts it as a
 * multipart request. On load it shows that app's logo and title; the two text boxes show hint text
 * while empty, and the user can attach up to six images. Images live in ImageList, which must stay
 * index-aligned with PublicStatic.FullNameList; the constructor clears that list. On submit, the
 * title, content and app id go into the shared NowRecommendAppEntity.NowTextParams and each image
 * becomes a "picN" file part. When the server returns code "1", the params are cleared and the
 * frame goes to AppMainPage.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using NorleDex.Common;
using NorleDex.Common.Expand;
using NorleDex.Common.Models;
using NorleDex.Expand;
using NorleDex.Models;

namespace NorleDex.PageViews
{
    /// <summary>
    /// RecommendAppPage.xaml 的交互逻辑
    /// </summary>
    public partial class RecommendAppPage : BasePage
    {
        /// <summary>
        /// Bound image list: the setter raises change notification so a replaced collection
        /// rebinds, while adds and removes notify through ObservableCollection itself.
        /// </summary>
        public ObservableCollection<BitmapImage> ImageList
        {
            get { return _imageList; }
            set
            {
                _imageList = value;
                OnNotifyPropertyChanged("ImageList");
            }
        }

        private ObservableCollection<BitmapImage> _imageList = new ObservableCollection<BitmapImage>();

        private bool isDelete = false;
        private int imageCount = 0;
        /// <summary>
        /// Set before the first await in submit, so a second click while the post is pending
        /// returns at once.
        /// </summary>
        private bool isSubmit = false;

        public RecommendAppPage()
        {
            InitializeComponent();
            this.Loaded += RecommendAppPage_Loaded;
            //新的点评从空的图片列表开始
            PublicStatic.FullNameList.Clear();
        }

        private void RecommendAppPage_Loaded(object sender, RoutedEventArgs e)
        {
            // The search page fills NowSelectedShareApp before it navigates here, so logo and
            // title are ready by the time Loaded fires.
            AppLogoImage.Source = PublicStatic.NowSelectedShareApp.logo.ToUri().ToBitmapImage();
            AppName.Text = PublicStatic.NowSelectedShareApp.title;
        }

        /// <summary>
        /// Clears a box only when its text still equals the hint exactly, so anything the user
        /// typed stays put.
        /// </summary>
        private void TextBox_OnGotFocus(object sender, RoutedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (tb == null)
                return;
            switch (tb.Name)
            {
                case "TxtAppTitle":
                    if (TxtAppTitle.Text == "一句话介绍这个软件是做什么的")
                        TxtAppTitle.Text = "";
                    break;
                case "TxtAppContent":
                    if (TxtAppContent.Text == "50字以上测评才能被更多人看到")
                        TxtAppContent.Text = "";
                    break;
            }
        }

        /// <summary>
        /// Puts the hint back into an empty box; the same literals are checked in submit, so the
        /// three places must change together.
        /// </summary>
        private void TxtApp_OnLostFocus(object sender, RoutedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (tb == null)
                return;
            switch (tb.Name)
            {
                case "TxtAppTitle":
                    if (TxtAppTitle.Text == "")
                        TxtAppTitle.Text = "一句话介绍这个软件是做什么的";
                    break;
                case "TxtAppContent":
                    if (TxtAppContent.Text == "")
                        TxtAppContent.Text = "50字以上测评才能被更多人看到";
                    break;
            }
        }

        /// <summary>
        /// A null result from the picker leaves everything unchanged; when the count reaches six
        /// the add button collapses, and removal brings it back. Any exception is swallowed.
        /// </summary>
        private async void BtnForAddImage_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                BitmapImage image = await ExpandForPostImage.ChooseImage();
                if (image != null)
                {
                    SetImage(image);
                    if (ImageList.Count >= 6)
                    {
                        //添加按钮不可见
                        BtnForAddImage.Visibility = Visibility.Collapsed;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Right after Add the index is at least 0, so the image list always becomes visible here.
        /// </summary>
        private async void SetImage(BitmapImage imageFile)
        {
            try
            {
                ImageList.Add(imageFile);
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

        /// <summary>
        /// Empty text or untouched hint text stops submission with a toast before any busy state is
        /// shown.
        /// </summary>
        private async void BtnSubmit_OnClick(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(TxtAppTitle.Text) || TxtAppTitle.Text == "一句话介绍这个软件是做什么的")
            {
                ToastHelp.ShowDesktopToast("请输入文章标题", 2);
                return;
            }
            if (string.IsNullOrEmpty(TxtAppContent.Text) || TxtAppContent.Text == "50字以上测评才能被更多人看到")
            {
                ToastHelp.ShowDesktopToast("请输入文章内容", 2);
                return;
            }
            try
            {
                if (isSubmit)
                    return;
                isSubmit = true;
                BusyForPost.Visibility = Visibility.Visible;
                //加入app_id
                if (PublicStatic.NowRecommendAppEntity.NowTextParams.Keys.Contains("app_id"))
                    PublicStatic.NowRecommendAppEntity.NowTextParams["app_id"] =
                        PublicStatic.NowSelectedShareApp.id;
                else
                    PublicStatic.NowRecommendAppEntity.NowTextParams.Add("app_id",
                        PublicStatic.NowSelectedShareApp.id);
                //加入文章标题
                if (PublicStatic.NowRecommendAppEntity.NowTextParams.Keys.Contains("note"))
                    PublicStatic.NowRecommendAppEntity.NowTextParams["note"] = TxtAppTitle.Text;
                else
                    PublicStatic.NowRecommendAppEntity.NowTextParams.Add("note", TxtAppTitle.Text);
                //加入文章内容
                if (PublicStatic.NowRecommendAppEntity.NowTextParams.Keys.Contains("content"))
                    PublicStatic.NowRecommendAppEntity.NowTextParams["content"] =
                        TxtAppContent.Text;
                else
                    PublicStatic.NowRecommendAppEntity.NowTextParams.Add("content", TxtAppContent.Text);
                // One file part per image, keyed pic0, pic1, and so on; three images give pic0 to
                // pic2. FileName holds only the extension of the matching FullNameList entry, so
                // "photo.png" gives ".png", while ContentType is always image/jpeg.
                Dictionary<string, PostFile> postImages = new Dictionary<string, PostFile>();
                int index = 0;
                while (index < ImageList.Count)
                {
                    var imageFile = ImageList[index];
                    postImages.Add("pic" + index, new PostFile()
                    {
                        ContentType = "image/jpeg",
                        FileBytes = await ExpandForImageSaveOrRead.ToByte(imageFile, index),
                        FileName = Path.GetExtension(PublicStatic.FullNameList[index])
                    });
                    index++;
                }
                // The text params go along as form fields. An empty response is reported as a slow
                // network rather than as an error.
                string str = await HttpHelp.PostFile("http://service.example/article/add", postImages, PublicStatic.NowRecommendAppEntity.NowTextParams);
                if (str.IsNotNullOrEmpty())
                {
                    var recommendResult = str.Deserialize<HttpResult>();
                    // Only code "1" counts as success: params are cleared so the next review
                    // starts empty. Any other code shows the server's msg and keeps the entered
                    // text.
                    if (recommendResult.code == "1")
                    {
                        //清空文章内容
                        PublicStatic.NowRecommendAppEntity.NowTextParams.Clear();
                        ToastHelp.ShowPadToast("文章提交成功，管理员审核通过后其他用户将能浏览到！", 2);
                        //回到主页
                        var mainPage = new AppMainPage();
                        PublicStatic.PadModeMainPage.FrameForPage.NavigationService.Navigate(mainPage);
                    }
                    else
                    {
                        ToastHelp.ShowPadToast(recommendResult.msg,2);
                    }
                }
                else
                {
                    ToastHelp.ShowPadToast("网络传输速度过慢，请稍候重试", 2);
                }
                // Resets the guard and the busy overlay on both non-exception paths; the catch
                // does the same, so the button works again after any outcome.
                isSubmit = false;
                BusyForPost.Visibility = Visibility.Collapsed;
            }
            catch
            {
                isSubmit = false;
                BusyForPost.Visibility = Visibility.Collapsed;
                ToastHelp.ShowPadToast("网络异常，请稍候重试",2);
            }
        }



        private void ListViewForImage_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Removes the selected index from both lists to keep them aligned. The list hides at zero
        /// images, and the add button returns at five or fewer, below the six-image limit.
        /// </summary>
        private void AddImageControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            int index = ListViewForImage.SelectedIndex;
            PublicStatic.FullNameList.RemoveAt(index);
            ImageList.RemoveAt(index);

            if (ImageList.Count <= 0)
            {
                ListViewForImage.Visibility = Visibility.Collapsed;
            }
            if (ImageList.Count <= 5)
            {
                BtnForAddImage.Visibility = Visibility.Visible;
            }
        }



    }
}
