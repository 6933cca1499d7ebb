/*
 * Holds process-wide static state shared between windows and pages: the main window and mode
 * pages, login state with cookies and user agent, the current article, app and wallpaper
 * selections, post categories and the image paths chosen for upload. Fields without an initializer
 * stay null or zero until other code assigns them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net;
using NorleDex.Common.Models;
using NorleDex.Common.Models.ArticleDetail;
using NorleDex.Common.Models.Bbs;
using NorleDex.Common.Models.RecommendApp;
using NorleDex.Pad_Pages;
using NorleDex.WindowViews;

namespace NorleDex.Models
{
    /// <summary>
    /// 全局共享的窗体、页面与会话状态
    /// </summary>
    public static class PublicStatic
    {
        /// <summary>
        /// Used as Owner by dialogs such as CommentPopup and UserMedalWindow.
        /// </summary>
        public static MainWindow MainWindow;
        public static PadModeMainPage PadModeMainPage;
        public static DesktopModeMainPage DesktopModeMainPage;
        public static AppRecommendMainPage MainPageForWindow;

        public static AppMode CurrentAppMode;
        public static string CurrentPageKey = "";

        public static CommonInfo NowCommonInfo = new CommonInfo();
        public static CommonInfo NowAppCommonInfo = new CommonInfo();
        public static HttpResult NowUserInfo = new HttpResult();

        /// <summary>
        /// Created with an empty NowTextParams dictionary, so entries can be added without a null
        /// check.
        /// </summary>
        public static RecommendAppEntity NowRecommendAppEntity = new RecommendAppEntity { NowTextParams = new Dictionary<string, string>() };
        /// <summary>
        /// Its id is the parent_id that CommentPopup replies to.
        /// </summary>
        public static ArticleDetailModel NowArticleDetails = new ArticleDetailModel();
        public static ShareAppModel NowSelectedShareApp = new ShareAppModel();
        public static string NowSelectedArticleId;
        public static string NowSelectedAppTypeId;
        public static string AppID;
        /// <summary>
        /// Lies under the roaming application data folder.
        /// </summary>
        public static string WallPaperPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Ixrelor2In1\\WallPaper";

        /// <summary>
        /// The discussion page replaces this instance when categories load, so code that still
        /// holds the old collection does not see the new categories.
        /// </summary>
        public static ObservableCollection<ItemForBbsType> PostCategory = new ObservableCollection<ItemForBbsType>();
        public static ObservableCollection<Speed> lists = new ObservableCollection<Speed>();
        public static Speed currentSpeed;
        /// <summary>
        /// Filled by ExpandForPostImage.ChooseImage and indexed by ToByte; nothing here clears it.
        /// </summary>
        public static List<string> FullNameList = new List<string>();
        public static int ZanTypeForPad;
    }

    /// <summary>
    /// 当前会话的登录状态、Cookie 与 UserAgent
    /// </summary>
    public class CommonInfo
    {
        public bool IsLogined { get; set; }
        public CookieCollection CookeiCollection { get; set; }
        public string UserAgent { get; set; } = "NorleDex/" + typeof(CommonInfo).Assembly.GetName().Version;
    }
}
