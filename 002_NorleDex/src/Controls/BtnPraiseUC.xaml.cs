/*
 * Handles a like button and a share button for the article held in PublicStatic.NowArticleDetails.
 * A like click picks one of two endpoints by PublicStatic.ZanTypeForPad and sends the article id.
 * It then parses the reply into HttpResult, fires the matching callback and adjusts the count
 * shown in BtnForDingCount. The isLoadForDing flag is set before the await and cleared after it,
 * so clicks made while a request is pending return at once. The share click goes to
 * RecommendTypePage only for a logged-in user.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using NorleDex.Common.Expand;
using NorleDex.Common.Models;
using NorleDex.Common;
using NorleDex.Models;
using NorleDex.PageViews;

namespace NorleDex.Controls
{
    /// <summary>
    /// BtnPraiseUC.xaml 的交互逻辑
    /// </summary>
    public partial class BtnPraiseUC
    {
        /// <summary>
        /// Runs after a reply with code "1" in either mode, before the shown count is raised.
        /// </summary>
        public Action PraiseSuccessAction;

        /// <summary>
        /// Runs only in mode 0, after a reply with code "2", before the shown count is lowered.
        /// </summary>
        public Action PraiseRemoveSuccessAction;

        /// <summary>
        /// Each new instance overwrites this, so it refers to the most recently constructed button.
        /// </summary>
        public static BtnPraiseUC _BtnPraiseUC;

        private bool isLoadForDing = false;

        public BtnPraiseUC()
        {
            InitializeComponent();
            _BtnPraiseUC = this;
        }

        //赞的点击
        private async void btn_Ding_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // When ZanTypeForPad is 0 the article heat endpoint is used; any other value calls
                // the discussion praise endpoint, passing the same id as discuss_id.
                if (PublicStatic.ZanTypeForPad == 0)
                {
                    if (isLoadForDing)
                        return;
                    isLoadForDing = true;

                    var d1 =
                        await
                            HttpHelp.GetString("http://winapi.example/articleheat/addheat?id=" +
                                               PublicStatic.NowArticleDetails.id);

                    if (d1.IsNotNullOrEmpty())
                    {
                        var httpResult = d1.Deserialize<HttpResult>();
                        if (httpResult != null)
                        {
                            // Code "1" adds one to the count and "2" subtracts one; other codes
                            // change nothing. For example, "5" becomes "6" or "4", but "0" with
                            // code "2" gives -1, which is skipped, so "0" stays.
                            if (httpResult.code == "1")
                            {
                                if (PraiseSuccessAction != null)
                                    PraiseSuccessAction();

                                // If the text is not an integer, int.Parse throws and the catch
                                // below clears the flag and shows the network toast.
                                BtnForDingCount.Text = (int.Parse(BtnForDingCount.Text) + 1).ToString();
                            }
                            else if (httpResult.code == "2")
                            {
                                if (PraiseRemoveSuccessAction != null)
                                    PraiseRemoveSuccessAction();

                                var d = int.Parse(BtnForDingCount.Text) - 1;
                                if (d >= 0)
                                    BtnForDingCount.Text = d.ToString();
                            }
                        }
                    }
                    // An exception above is caught below, which clears the flag as well.
                    isLoadForDing = false;
                }
                else
                {
                    if (isLoadForDing)
                        return;
                    isLoadForDing = true;

                    var d1 =
                        await
                            HttpHelp.GetString("http://winapi.example/V2discuss/addPraise?discuss_id=" +
                                               PublicStatic.NowArticleDetails.id);

                    if (d1.IsNotNullOrEmpty())
                    {
                        var httpResult = d1.Deserialize<HttpResult>();
                        if (httpResult != null)
                        {
                            // In this mode every parsed reply shows the server's msg as a toast,
                            // but only code "1" changes the count and fires the callback.
                            if (httpResult.code == "1")
                            {
                                if (PraiseSuccessAction != null)
                                    PraiseSuccessAction();

                                BtnForDingCount.Text = (int.Parse(BtnForDingCount.Text) + 1).ToString();

                                ToastHelp.ShowPadToast(httpResult.msg, 2);
                            }
                            else if (httpResult.code == "96")
                            {
                                ToastHelp.ShowPadToast(httpResult.msg, 2);
                            }
                            else
                            {
                                ToastHelp.ShowPadToast(httpResult.msg, 2);
                            }
                        }
                    }
                    // An empty reply or a null parse result skips the branches and only clears the
                    // flag, with no toast.
                    isLoadForDing = false;
                }
            }
            catch
            {
                //请求失败或回复无法解析时恢复按钮并提示
                isLoadForDing = false;
                ToastHelp.ShowPadToast("网络异常", 2);
            }
        }

        //分享的点击
        private void btn_Share1_Click(object sender, RoutedEventArgs e)
        {
            // Both values of ZanTypeForPad run the same steps: a logged-in user is sent to a new
            // RecommendTypePage in the pad main frame, and anyone else gets a login toast.
            if (PublicStatic.ZanTypeForPad == 0)
            {
                if (PublicStatic.NowCommonInfo.IsLogined)
                {
                    var result = new RecommendTypePage();
                    PublicStatic.PadModeMainPage.FrameForPage.NavigationService.Navigate(result);
                }
                else
                {
                    ToastHelp.ShowPadToast("请先登录", 2);
                }
            }
            else
            {
                if (PublicStatic.NowCommonInfo.IsLogined)
                {
                    var result = new RecommendTypePage();
                    PublicStatic.PadModeMainPage.FrameForPage.NavigationService.Navigate(result);
                }
                else
                {
                    ToastHelp.ShowPadToast("请先登录", 2);
                }
            }
        }
    }
}
