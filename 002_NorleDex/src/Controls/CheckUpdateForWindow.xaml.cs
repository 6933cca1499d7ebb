/*
 * Runs the update dialog. It either shows update details passed in by the caller, or fetches
 * version info from a server and then shows update details, an up-to-date notice or the server's
 * message. The primary button's caption drives a two-step flow. The download step streams the
 * installer into an application-data temp folder on a thread-pool thread and dispatches progress
 * to the UI. The progress setter switches the caption to the install step once the bar reaches its
 * maximum. Installing copies and launches an updater, launches the installer, then shuts the app
 * down.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using NorleDex.Common;
using NorleDex.Common.Expand;
using NorleDex.Common.Models;
using NorleDex.Models;

namespace NorleDex.Controls
{
    /// <summary>
    /// CheckUpdateForWindow.xaml 的交互逻辑
    /// </summary>
    public partial class CheckUpdateForWindow : Window
    {
        /// <summary>
        /// 判断是否在有新版本提示模式下
        /// </summary>
        private bool IsShowInfoMode;

        /// <summary>
        /// 存储从参数传来的版本信息
        /// </summary>
        private JsonForUpdateInfo UpdateInfo;

        /// <summary>
        /// 存储最新版本号
        /// </summary>
        private string newStr;

        /// <summary>
        /// 存储下载链接
        /// </summary>
        private string downloadUrl;
        
        /// <summary>
        /// 进度条滚动值设置方法委托
        /// </summary>
        /// <param name="value"></param>
        public delegate void ProgressBarSetter(double value);

        /// <summary>
        /// 构造方法
        /// </summary>
        public CheckUpdateForWindow(bool isShowInfoMode, JsonForUpdateInfo updateInfo = null)
        {
            InitializeComponent();
            // isShowInfoMode takes effect only together with a non-null updateInfo; otherwise the
            // Loaded handler queries the server.
            this.IsShowInfoMode = isShowInfoMode;
            this.UpdateInfo = updateInfo;
            //主窗体为自身的父窗体
            this.Owner = PublicStatic.MainWindow;
            //不在任务栏显示
            this.ShowInTaskbar = false;
            //位置为主窗体
            this.Left = PublicStatic.MainWindow.Left;
            // PublicStatic.MainWindow must already be assigned. Its bounds are copied once, so the
            // dialog covers the main window but does not follow later moves.
            this.Top = PublicStatic.MainWindow.Top;
            this.Width = PublicStatic.MainWindow.Width;
            this.Height = PublicStatic.MainWindow.Height;
            // The mode choice and any network call are deferred to Loaded, so they run once the
            // window is shown.
            this.Loaded += CheckUpdateForWindow_Loaded;
        }

        /// <summary>
        /// 窗体载入后方法
        /// </summary>
        private async void CheckUpdateForWindow_Loaded(object sender, RoutedEventArgs e)
        {
            //判断是否只显示有新版本情况
            if (this.IsShowInfoMode && this.UpdateInfo != null)
            {
                //隐藏背景
                this.BackgroundBorder.Opacity = 0;
                //修改标题
                this.tb_Title.Text = "有可用更新";
                //拼接文本并设置介绍内容
                StringBuilder str = new StringBuilder();
                // Builds the same text layout as GetUpdateInfo: the content, a blank line, then
                // the version and size lines.
                str.Append("更新内容: \n");
                str.Append(this.UpdateInfo.data.content);
                str.Append("\n\n版本: ");
                str.Append(this.UpdateInfo.data.version);
                str.Append("\n大小: ");
                str.Append(this.UpdateInfo.data.soft_size);
                this.TxtUpdateInfo.Text = str.ToString();
                //记录下载链接
                this.downloadUrl = this.UpdateInfo.data.url;
                // downloadUrl feeds the later download click, and newStr is passed to the updater
                // as its second argument.
                this.newStr = this.UpdateInfo.data.version;
                //修改页面显示
                TxtTip.Visibility = Visibility.Hidden;
                // Only the update-info area and its buttons remain visible; the tip text is
                // hidden.
                area_UpToDate.Visibility = Visibility.Hidden;
                area_UpToDateButton.Visibility = Visibility.Hidden;
                area_UpdateInfo.Visibility = Visibility.Visible;
                area_UpdateInfoButton.Visibility = Visibility.Visible;
            }
            //不是有新版本提示模式
            else
            {
                //获取更新信息
                await GetUpdateInfo();
            }
        }

        /// <summary>
        /// 获取更新信息方法
        /// </summary>
        private async Task GetUpdateInfo()
        {
            // Any exception, such as a failed request or unparsable JSON, is swallowed and leaves
            // the window as it was.
            try
            {
                string url = "http://winapi.example/version/getversion";
                var result = await HttpHelp.GetString(url);
                // When this check fails, the else branch shows a retry tip instead of parsing.
                if (result.IsNotNullOrEmpty())
                {
                    string strJson = result;
                    if (strJson != null)
                    {
                        JsonForUpdateInfo info = strJson.Deserialize<JsonForUpdateInfo>();
                        //有新版本情况
                        if (info.code == 96)
                        {
                            //修改标题
                            this.tb_Title.Text = "有可用更新";
                            //拼接文本并设置介绍内容
                            StringBuilder str = new StringBuilder();
                            // Under code 96, the server data fills the same text and fields as the
                            // info mode in the Loaded handler.
                            str.Append("更新内容: \n");
                            str.Append(info.data.content);
                            str.Append("\n\n版本: ");
                            str.Append(info.data.version);
                            str.Append("\n大小: ");
                            str.Append(info.data.soft_size);
                            this.TxtUpdateInfo.Text = str.ToString();
                            //记录下载链接
                            this.downloadUrl = info.data.url;
                            this.newStr = info.data.version;
                            //修改页面显示
                            TxtTip.Visibility = Visibility.Hidden;
                            area_UpToDate.Visibility = Visibility.Hidden;
                            area_UpToDateButton.Visibility = Visibility.Hidden;
                            area_UpdateInfo.Visibility = Visibility.Visible;
                            area_UpdateInfoButton.Visibility = Visibility.Visible;
                        }
                        //已经是新版本
                        else if (info.code == 98)
                        {
                            // Under code 98, the up-to-date area appears with the local version
                            // from PublicInfo.GetVersion.
                            TxtTip.Visibility = Visibility.Hidden;
                            area_UpdateInfo.Visibility = Visibility.Hidden;
                            area_UpdateInfoButton.Visibility = Visibility.Hidden;
                            run_Version.Text = PublicInfo.GetVersion();
                            area_UpToDate.Visibility = Visibility.Visible;
                            area_UpToDateButton.Visibility = Visibility.Visible;
                        }
                        //发生其他情况
                        else
                        {
                            // Any other code leaves the areas unchanged and puts the server's msg
                            // in the tip.
                            this.TxtTip.Text = info.msg;
                        }
                    }
                }
                else
                {
                    TxtTip.Text = "未获取到数据，请检查后重试";
                }
            }
            catch
            {
            }     
        }

        /// <summary>
        /// 取消按钮单击事件
        /// </summary>
        private void BtnForCanel_OnClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// 立即更新按钮单击事件
        /// </summary>
        private async void BtnForPublish_OnClick(object sender, RoutedEventArgs e)
        {
            BtnForPublish.IsEnabled = true;
            //判断按钮文字并执行相应操作
            if (this.BtnForPublish.Content.ToString() == "立即下载")
            {
                // The caption selects the step. It stays on the download caption until
                // SetProgressBar switches it to the install caption.
                try
                {
                    // The temp folder is created on demand. The installer is saved there as
                    // setup.exe, the same path the install branch checks.
                    string savePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Ixrelor2In1\\tempData";
                    if (!Directory.Exists(savePath))
                    {
                        Directory.CreateDirectory(savePath);
                    }
                    this.BtnForPublish.IsEnabled = false;
                    this.area_UpdateInfo.Visibility = Visibility.Hidden;
                    this.pbDown.Visibility = Visibility.Visible;
                    this.TxtTip.Text = "正在下载...";
                    this.TxtTip.Visibility = Visibility.Visible;
                    // DownloadFile returns once the copy loop is queued, so this catch only sees
                    // failures of the initial request. Errors while streaming are handled inside
                    // DownloadFile.
                    this.DownloadFile(this.downloadUrl, savePath, "setup.exe");
                }
                catch(Exception)
                {
                    this.BtnForPublish.IsEnabled = true;
                    this.pbDown.Visibility = Visibility.Hidden;
                    this.TxtTip.Visibility = Visibility.Hidden;
                    this.area_UpdateInfo.Visibility = Visibility.Visible;
                    ToastHelp.ShowPadToast("网络异常",2);
                }              
            }
            else if (this.BtnForPublish.Content.ToString() == "立即安装")
            {
                try
                {
                    //检查文件是否存在
                    if (!File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Ixrelor2In1\\tempData\\setup.exe"))
                    {
                        ToastHelp.ShowPadToast("没有找到安装包", 2);
                        return;
                    }
                    //先将专门用来做安装程序的exe复制到程序的外部
                    string applicationFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Ixrelor2In1";
                    // The application folder is the running executable's path cut at its last
                    // backslash.
                    string path = Process.GetCurrentProcess().MainModule.FileName.ToString();
                    path = path.Substring(0, path.LastIndexOf("\\"));
                    // The updater is copied from the application folder into the app-data folder,
                    // overwriting any earlier copy, and is launched from there.
                    File.Copy(path + "\\SysUpdater.exe", applicationFolder + "\\SysUpdater.exe", true);
                    Process p = new Process();
                    p.StartInfo.FileName = applicationFolder + "\\SysUpdater.exe";
                    // The updater receives the quoted application folder, a space, then newStr.
                    p.StartInfo.Arguments = "\"" + path + "\" " + newStr;
                    p.StartInfo.UseShellExecute = false;
                    p.Start();
                    // The same Process object is reused: after StartInfo changes, a second Start
                    // launches the installer as a separate process.
                    p.StartInfo.FileName = applicationFolder + "\\tempData\\setup.exe";
                    p.StartInfo.Arguments = "";
                    p.Start();
                    //关闭本应用程序
                    PublicStatic.MainWindow.ShutdownTheApp();
                }
                catch(Exception)
                {
                    this.BtnForPublish.IsEnabled = true;
                    this.pbDown.Visibility = Visibility.Hidden;
                    this.TxtTip.Visibility = Visibility.Hidden;
                    this.area_UpdateInfo.Visibility = Visibility.Visible;
                    ToastHelp.ShowPadToast("发生异常", 2);
                }
            }
        }

        /// <summary>
        /// 开始下载文件方法
        /// </summary>
        private void DownloadFile(string url, string savePath, string name)
        {
            // The request and GetResponse run synchronously on the UI thread to learn
            // ContentLength, which becomes the progress bar's maximum. Only the body copy moves to
            // the thread pool.
            var request = System.Net.WebRequest.Create(url);
            var response = request.GetResponse();
            this.pbDown.Maximum = response.ContentLength;
            ThreadPool.QueueUserWorkItem((obj) =>
            {
                try
                {
                    using (var responseStream = response.GetResponseStream())
                    using (var stream = new FileStream(savePath + "\\" + name, FileMode.Create))
                    {
                        // The body is copied in 1024-byte chunks. Each running total is posted
                        // through the dispatcher, because pbDown cannot be touched from this
                        // worker thread.
                        byte[] bArr = new byte[1024];
                        long iTotalSize = 0;
                        int size = responseStream.Read(bArr, 0, bArr.Length);
                        while (size > 0)
                        {
                            stream.Write(bArr, 0, size);
                            iTotalSize += size;
                            // For example, after three full chunks the posted total is 3072.
                            this.pbDown.Dispatcher.BeginInvoke(new ProgressBarSetter(SetProgressBar), iTotalSize);
                            size = responseStream.Read(bArr, 0, bArr.Length);
                        }
                        responseStream.Close();
                        stream.Close();
                    }
                }
                catch (Exception)
                {
                    //下载中断时恢复更新信息并提示网络异常
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // A mid-stream failure is marshalled back to the UI thread to restore the
                        // update-info view and re-enable the button.
                        this.BtnForPublish.IsEnabled = true;
                        this.pbDown.Visibility = Visibility.Hidden;
                        this.TxtTip.Visibility = Visibility.Hidden;
                        this.area_UpdateInfo.Visibility = Visibility.Visible;
                        ToastHelp.ShowPadToast("网络异常", 2);
                    }));
                }
            }, null);
        }

        /// <summary>
        /// 设置进度条滚动值方法
        /// </summary>
        /// <param name="value">值</param>
        public void SetProgressBar(double value)
        {
            // Completion is detected only when the posted value equals Maximum. The caption then
            // changes to the install caption, which the next click on BtnForPublish acts on.
            this.pbDown.Value = value;
            if (pbDown.Value == pbDown.Maximum)
            {
                this.BtnForPublish.Content = "立即安装";
                this.BtnForPublish.IsEnabled = true;
                this.pbDown.Visibility = Visibility.Hidden;
                this.TxtTip.Visibility = Visibility.Hidden;
                this.area_UpdateInfo.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// 关闭按钮单击事件
        /// </summary>
        private void UIElement_OnMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// 忽略本次更新按钮单击事件
        /// </summary>
        private void BtnForRemain_OnClick(object sender, RoutedEventArgs e)
        {
            // Ignoring the update only closes the dialog; this handler stores nothing.
            this.Close();
        }

    }
}
