/*
 * Lets the user write a recommendation article for the app in PublicStatic.NowSelectedShareApp,
 * attach images and post it. Images picked through ExpandForPostImage.ChooseImage go into
 * ImageList, which the image list view shows. PublicStatic.FullNameList is kept index-aligned with
 * ImageList: a deletion removes the same index from both, and submit reads FullNameList[i] for the
 * i-th image. Submit checks the two text boxes, writes app_id, note and content into the shared
 * PublicStatic.NowRecommendAppEntity.NowTextParams, uploads the images as pic0, pic1 and so on,
 * and goes back on success.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Windows.Shapes;
using NorleDex.Common;
using NorleDex.Common.Expand;
using NorleDex.Common.Models;
using NorleDex.Controls;
using NorleDex.Expand;
using NorleDex.Models;

namespace NorleDex.WindowViews.UserCenter
{
    /// <summary>
    /// RecommendAppPageForWindow.xaml 的交互逻辑
    /// </summary>
    public partial class RecommendAppPageForWindow : BasePage
    {


        bool isDelete = false;
        int imageCount = 0;
        /// <summary>
        /// Images bound to the list view. Adding and removing items already notify through
        /// ObservableCollection. The setter matters only when the whole collection is replaced, and
        /// it raises ImageList so bindings pick up the new instance.
        /// </summary>
        public ObservableCollection<BitmapImage> ImageList
        {
            get
            {
                return _imageList;

            }
            set
            {
                _imageList = value;
                this.OnNotifyPropertyChanged("ImageList");
            }
        }

        private ObservableCollection<BitmapImage> _imageList = new ObservableCollection<BitmapImage>();
        public RecommendAppPageForWindow()
        {
            this.InitializeComponent();
            this.Loaded += RecommendAppPageForWindow_Loaded;
            //新的点评从空的图片列表开始
            PublicStatic.FullNameList.Clear();
        }

        /// <summary>
        /// Reads NowSelectedShareApp, so that app has to be set before this page loads. The logo
        /// string is turned into a Uri and then a BitmapImage by extension helpers.
        /// </summary>
        private void RecommendAppPageForWindow_Loaded(object sender, RoutedEventArgs e)
        {
            AppLogoImage.Source = PublicStatic.NowSelectedShareApp.logo.ToUri().ToBitmapImage();
            AppName.Text = PublicStatic.NowSelectedShareApp.title;
        }

        /// <summary>
        /// The hint text lives in the box itself. On focus the box is cleared only when it still
        /// holds exactly the hint, so text the user typed is left alone. TxtApp_OnLostFocus puts
        /// the hint back, and BtnSubmit_OnClick treats the hint as empty input.
        /// </summary>
        private void TextBox_OnGotFocus(object sender, RoutedEventArgs e)
        {
            var dd = sender as TextBox;
            if (dd != null)
            {
                switch (dd.Name)
                {
                    case "TxtAppTitle":
                        if(TxtAppTitle.Text== "一句话介绍这个软件是做什么的")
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
        /// Restores the hint only when the box is left completely empty; whitespace counts as
        /// content.
        /// </summary>
        private void TxtApp_OnLostFocus(object sender, RoutedEventArgs e)
        {
            var dd = sender as TextBox;
            if (dd != null)
            {
                switch (dd.Name)
                {
                    case "TxtAppTitle":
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


        /// <summary>
        /// Adds one picked image per click, and a null result from ChooseImage changes nothing.
        /// Once the count reaches six the add button hides; AddImageControl_MouseLeftButtonUp shows
        /// it again at five or fewer. Exceptions from picking or adding are swallowed.
        /// </summary>
        private async void BtnForAddImage_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                BitmapImage m = await ExpandForPostImage.ChooseImage();
                if (m != null)
                {
                    SetImage(m);

                    if (ImageList.Count >= 6)
                    {
                        BtnForAddImage.Visibility = Visibility.Hidden;
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Makes the list view visible after the add, because it is hidden again when the last
        /// image is removed.
        /// </summary>
        private async void SetImage(BitmapImage imageFile)
        {
            try
            {
                ImageList.Add(imageFile);

                var noweIndex = ImageList.IndexOf(imageFile);

                if (ImageList.Count >= 0)
                {
                    ListViewForImage.Visibility = Visibility.Visible;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Set while an upload is running so repeated clicks return early. It is cleared on both
        /// the normal and the catch path.
        /// </summary>
        bool isSubmit = false;
        /// <summary>
        /// Validation runs before the isSubmit guard, so an empty or hint-only title or content
        /// only shows a toast and leaves the shared parameters untouched.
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
                {
                    return;
                }
                isSubmit = true;
                BusyForPost.Visibility = Visibility.Visible;

                // NowTextParams outlives this page and is cleared only after a successful post, so
                // after a failed attempt these keys may already exist. In that case each value is
                // overwritten instead of being added a second time.
                if (PublicStatic.NowRecommendAppEntity.NowTextParams.Keys.Contains("app_id"))
                {
                    PublicStatic.NowRecommendAppEntity.NowTextParams["app_id"] = PublicStatic.NowSelectedShareApp.id;
                }
                else
                {
                    PublicStatic.NowRecommendAppEntity.NowTextParams.Add("app_id", PublicStatic.NowSelectedShareApp.id);
                }
                
                if (PublicStatic.NowRecommendAppEntity.NowTextParams.Keys.Contains("note"))
                {
                    PublicStatic.NowRecommendAppEntity.NowTextParams["note"] = TxtAppTitle.Text;
                }
                else
                {
                    PublicStatic.NowRecommendAppEntity.NowTextParams.Add("note", TxtAppTitle.Text);
                }


                if (PublicStatic.NowRecommendAppEntity.NowTextParams.Keys.Contains("content"))
                {
                    PublicStatic.NowRecommendAppEntity.NowTextParams["content"] = TxtAppContent.Text;
                }
                else
                {
                    PublicStatic.NowRecommendAppEntity.NowTextParams.Add("content", TxtAppContent.Text);
                }

               
                // Builds one file entry per image, keyed by position. With two images, i=0 gives
                // pic0 with FullNameList[0]'s extension as FileName, and i=1 gives pic1.
                // FullNameList needs at least as many entries as ImageList, otherwise indexing
                // throws into the catch.
                Dictionary<string, PostFile> postImages = new Dictionary<string, PostFile>();
              
                for (int i = 0; i < ImageList.Count; i++)
                {
                    var imageEntity = ImageList[i];


                    postImages.Add("pic" + i, new PostFile() { ContentType = "image/jpeg", FileBytes = await imageEntity.ToByte(i), FileName = System.IO.Path.GetExtension(PublicStatic.FullNameList[i]) });
                }

                var result = await HttpHelp.PostFile("http://winapi.example/article/add", postImages, PublicStatic.NowRecommendAppEntity.NowTextParams);
               
                // An empty response is reported as a slow network. Otherwise code "1" means
                // accepted: the shared parameters are cleared for the next article and the
                // user-center frame goes back if it can. Any other code shows the server's msg.
                if (result.IsNotNullOrEmpty())
                {
                    var model = result.Deserialize<HttpResult>();
                    if (model.code == "1")
                    {
                        PublicStatic.NowRecommendAppEntity.NowTextParams.Clear();
                        ToastHelp.ShowPadToast("文章提交成功，管理员审核通过后其他用户将能浏览到！", 2);
                        if (UserCenterPageForWindow.UserCenterFrame != null && UserCenterPageForWindow.UserCenterFrame.NavigationService.CanGoBack)
                        {
                            UserCenterPageForWindow.UserCenterFrame.NavigationService.GoBack();
                        }
                    }
                    else
                    {
                        ToastHelp.ShowPadToast(model.msg, 2);
                    }
                }
                else
                {
                    ToastHelp.ShowPadToast("网络传输速度过慢，请稍候重试", 2);
                }
                isSubmit = false;
                BusyForPost.Visibility = Visibility.Hidden;
            }
            catch
            {
                // Errors from image conversion, upload or deserialization end here; the guard and
                // the busy overlay are reset so the user can retry.
                isSubmit = false;
                BusyForPost.Visibility = Visibility.Hidden;
                ToastHelp.ShowPadToast("网络异常，请稍候重试", 2);
            }
        }

        /// <summary>
        /// Only logs a running count of selection changes, starting at 1.
        /// </summary>
        private void ListViewForImage_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DebugHelper.PrintMsgInConsole("debugcount " + debugcount);
            debugcount++;
        }
        int debugcount = 1;
        private void img_BackButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (UserCenterPageForWindow.UserCenterFrame.NavigationService.CanGoBack)
            {
                UserCenterPageForWindow.UserCenterFrame.NavigationService.GoBack();
            }
        }

        /// <summary>
        /// Deletes the selected image. The same index is removed from FullNameList first so both
        /// lists stay aligned for submit. For example, deleting one of six images leaves five,
        /// which shows the add button again; deleting the last one hides the list.
        /// </summary>
        private void AddImageControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var nowSelectedIndex = ListViewForImage.SelectedIndex;
            PublicStatic.FullNameList.RemoveAt(nowSelectedIndex);
            ImageList.RemoveAt(nowSelectedIndex);
            if (ImageList.Count <= 0)
            {
                ListViewForImage.Visibility = Visibility.Hidden;
            }
            if (ImageList.Count <= 5)
            {
                BtnForAddImage.Visibility = Visibility.Visible;
            }
        }
    }
}
