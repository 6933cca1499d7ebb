/*
 * Pad-mode cleanup page. It marks the Wanji section in the navigation bar and records its page
 * key. On click it runs each checked cleanup in turn and shows one combined message. File clearing
 * runs on worker threads while the button stays disabled.
 */
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using NorleDex.Common;
using NorleDex.Models;

namespace NorleDex.PageViews.WanJi
{
    /// <summary>
    /// 系统瘦身：清空回收站、浏览器临时文件与系统临时文件
    /// </summary>
    public partial class SystemCleanUpPage : Page
    {
        public SystemCleanUpPage()
        {
            InitializeComponent();
            if (PublicStatic.PadModeMainPage != null)
            {
                PublicStatic.PadModeMainPage.SetNavControlMenuType(Controls.NavControlForPage.MenuType.BtnForWanji);
            }
            // The WanJi prefix makes the pad main page reopen the Wanji section on its next load.
            PublicStatic.CurrentPageKey = "WanJiSystemClean";
        }

        private async void BtnForClean_Click(object sender, RoutedEventArgs e)
        {
            BtnForClean.IsEnabled = false;
            TxtResult.Text = "正在清理...";
            string result = "";
            if (cb_RecycleBin.IsChecked == true)
            {
                result += CommonHelper.EmptyRecycleBin() ? "回收站已清空。" : "回收站为空或清空失败。";
            }
            if (cb_IETemp.IsChecked == true)
            {
                await Task.Run(() => CommonHelper.IETempFilesClear());
                result += "浏览器临时文件已清理。";
            }
            if (cb_TempFiles.IsChecked == true)
            {
                long size = await Task.Run(() => CommonHelper.CleanDirectory(Path.GetTempPath()));
                // The byte count is shown in megabytes: 5,242,880 bytes prints as 5.00 MB.
                result += string.Format("系统临时文件已清理，释放 {0:F2} MB。", size / 1024.0 / 1024.0);
            }
            // An empty result means that no box was checked.
            TxtResult.Text = result == "" ? "请选择要清理的项目" : result;
            BtnForClean.IsEnabled = true;
        }
    }
}
