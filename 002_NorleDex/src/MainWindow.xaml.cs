/*
 * Runs the main window of a single-instance desktop app. A second launch sends "cmd|open" over
 * loopback TCP port 3080 to the running instance and then exits. The first instance listens on
 * that port and hands each connection to TcpService. After loading, it tries a cached auto-login,
 * picks a tablet or desktop page from the convertible slate metric, hooks WM_COPYDATA to feed the
 * SPeedUpShowData callback, and checks for updates. A tray icon and hide-on-minimize keep the
 * window reachable, and later slate-mode changes swap the page through ChangeAppMode.
 */
using System;
    using System.Collections.Generic;
    using System.Net.Sockets;
    using System.Text;
    using System.Net;
    using System.Threading;
using Windows.UI.Popups;
using System.Threading.Tasks;
using NorleDex.Common.Models;
using UserDataCacheHelper = NorleDex.Common.UserDataCacheHelper;
    using UserData = NorleDex.Common.UserData;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
    using System.Timers;
using NorleDex.SinaOAuth2;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using NorleDex.Common;
using NorleDex.Models;
using NorleDex.WindowViews;
using NorleDex.Pad_Pages;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Diagnostics;
using System.Linq;

namespace NorleDex
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Listening socket bound by TcpThread in the first instance; it accepts connections from
        /// later launches.
        /// </summary>
        public Socket tcpSock;
        /// <summary>
        /// Client socket used only by TcpSend, when this process is a duplicate launch.
        /// </summary>
        public Socket tcpSocketClient;
        private Thread thTcp;

        /// <summary>
        /// Checked by the accept loop between connections and set by the finalizer.
        /// </summary>
        public bool bExit = false;

        /// <summary>
        /// Holds the handler thread for the most recently accepted connection; each accept replaces
        /// the reference.
        /// </summary>
        private Thread tcpTh;

        /// <summary>
        /// Receives the string carried by each WM_COPYDATA message that WndProc handles; while it
        /// is null those messages are consumed without being forwarded.
        /// </summary>
        public static Action<string> SPeedUpShowData;


        /// <summary>
        /// Tray icon with a one-item exit menu, built by CreateIcon and hidden again by
        /// ShutdownTheApp.
        /// </summary>
        NotifyIcon notifyIcon;
        System.Windows.Forms.ContextMenuStrip contextMenu1;
        System.Windows.Forms.ToolStripMenuItem menuItem1;



        public MainWindow()
        {
            //已有实例运行时，通知其显示窗口后退出
            if (Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName).Length > 1)
            {
                // TcpSend swallows connection failures, so this duplicate exits whether or not a
                // listener answers, and no UI or listener is created for it.
                TcpSend("open");
                Environment.Exit(0);
            }

            InitializeComponent();

            //创建Tcp监听线程
            thTcp = new Thread(TcpThread);
            // Runs in the background so the blocking Accept call does not keep the process alive
            // after the UI shuts down.
            thTcp.IsBackground = true;
            thTcp.Start();

            // Published before Loaded, so the pages created later can reach this window through
            // PublicStatic.
            PublicStatic.MainWindow = this;

            CreateIcon();

            Loaded += MainWindow_Loaded;
        }
        

        /// <summary>
        /// The finalizer only raises the exit flag; the listener loop checks it between accepted
        /// connections.
        /// </summary>
        ~MainWindow()
        {
            bExit = true;
        }

        //外部请求信息接受线程
        private void TcpThread()
        {
            byte[] bytesFrom = new byte[1024];

            // The endpoint is loopback-only, so only processes on the same machine can connect;
            // TcpSend in a second launch targets the same port.
            IPEndPoint ipLocal = new IPEndPoint(IPAddress.Loopback, 3080);

            tcpSock = new Socket(AddressFamily.InterNetwork,
                                    SocketType.Stream, ProtocolType.Tcp);

            // If another program already holds port 3080, Bind throws and this instance runs
            // without the listener, so duplicate launches cannot bring it forward.
            try
            {
                tcpSock.Bind(ipLocal);
            }
            catch (SocketException)
            {
                //端口已被其他程序占用时不监听
                return;
            }
            tcpSock.Listen(20);
            // Each accepted connection gets its own background thread running
            // TcpService.SocketThread, so one client does not hold up further accepts.
            while (!bExit)
            {
                TcpService server = new TcpService(tcpSock.Accept(), this);
                tcpTh = new Thread(new ThreadStart(server.SocketThread));
                tcpTh.IsBackground = true;
                tcpTh.Start();
                Thread.Sleep(1);
            }
        }



        //App启动外发信息
        void TcpSend(string cmd)
        {
            // Connects to the listener that the first instance opened in TcpThread.
            IPEndPoint ipe = new IPEndPoint(IPAddress.Parse("127.0.0.1"), 3080);

            tcpSocketClient = new Socket(AddressFamily.InterNetwork,
                                    SocketType.Stream, ProtocolType.Tcp);

            try
            {
                tcpSocketClient.Connect(ipe);

                Byte[] bytesFrom = new Byte[1024];
                // The message format is "cmd|<command>" in UTF-16, which matches how TcpService
                // decodes the text and splits it on '|'; for "open" the reply is "OK".
                string sendStr = "cmd|" + cmd;
                var queryF = Encoding.Unicode.GetBytes(sendStr);
                tcpSocketClient.Send(queryF);

                Byte[] bytesFrom2 = new Byte[1024];
                // Blocks until the running instance replies, and that reply comes after its window
                // has been shown, so the caller's Environment.Exit runs afterwards.
                int i2 = tcpSocketClient.Receive(bytesFrom2);

                var str1 = Encoding.Unicode.GetString(bytesFrom2, 0, i2);

            }
            catch
            {
            }
        }

        private async void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Failures from LoadPic, including native access violations and COM errors, are
            // swallowed so that startup continues.
            try
            {
                Common.WinAPI.LoadPic();
            }
            catch (AccessViolationException ex)
            {

            }
            catch (COMException ex)
            {

            }
            catch (Exception ex)
            {

            }
            // Subscribing here lets later tablet/desktop switches come from
            // SystemEvents_UserPreferenceChanging.
            SystemEvents.UserPreferenceChanging += SystemEvents_UserPreferenceChanging;
            WallPaperHelper.StartAutoWallPaperChanging();

            DebugHelper.PrintMsgInConsole(Common.WinAPI.GetSystemMetrics(Common.SystemMetric.SM_SYSTEMDOCKED).ToString());
            DebugHelper.PrintMsgInConsole(Common.WinAPI.GetSystemMetrics(Common.SystemMetric.SM_CONVERTABLESLATEMODE).ToString());

            // Login finishes before the page is chosen, so the pages built below can read the
            // login state in PublicStatic.
            await AutoLoginIn();

            // A metric of 0 selects the tablet page in a maximized window, and any other value
            // selects the desktop page in a normal window; SystemEvents_UserPreferenceChanging
            // applies the same rule later.
            if (Common.WinAPI.GetSystemMetrics(Common.SystemMetric.SM_CONVERTABLESLATEMODE) == 0)
            {
                PublicStatic.CurrentAppMode = AppMode.Pad;
                PublicStatic.MainWindow.WindowState = WindowState.Maximized;
                this.Content = new PadModeMainPage();
            }
            else
            {
                PublicStatic.CurrentAppMode = AppMode.Desktop;
                PublicStatic.MainWindow.WindowState = WindowState.Normal;
                this.Content = new DesktopModeMainPage();
            }
            (PresentationSource.FromVisual(this) as HwndSource).AddHook(WndProc);

            // Runs last, so any modal update dialog appears over the page already chosen.
            await GetUpdateInfo();
        }
        #region 自动登录

        private async Task AutoLoginIn()
        {
            // Nothing happens when no cached user exists.
            UserData curUser = UserDataCacheHelper.GetClientUsers();
            if (curUser != null)
            {
                try
                {
                    // Credentials are posted as the form parameters user_name and user_password.
                    Dictionary<string, string> MIdict = new Dictionary<string, string>() { { "user_name", curUser.UserName }, { "user_password", curUser.Password } };

                    var httpText = await HttpHelp.PostParams("http://winapi.tabletassistant.example/user/login", MIdict);

                    var resultObj = Common.Expand.ExpandForConvert.Deserialize<HttpResult>(httpText);
                    // Only code "99" marks the session as logged in and stores the whole response;
                    // any other code or any exception leaves the login state unchanged.
                    if (resultObj.code == "99")
                    {
                        PublicStatic.NowCommonInfo.IsLogined = true;
                        PublicStatic.NowUserInfo = new HttpResult();
                        PublicStatic.NowUserInfo = resultObj;
                    }
                    else { }
                }
                catch { }
            }
        }

        private async Task GetUpdateInfo()
        {
            try
            {
                var je = await HttpHelp.GetString("http://winapi.tabletassistant.example/version/getversion");
                // Empty responses are skipped. A code of 96 opens the update dialog modally, which
                // holds this method until the dialog closes, and all errors are ignored.
                if (Common.Expand.ExpandForCheck.IsNotNullOrEmpty(je))
                {
                    var obj = NorleDex.Common.Expand.ExpandForConvert.Deserialize<Common.Models.JsonForUpdateInfo>(je);
                    if (obj.code == 96)
                    {
                        var checkup = new Controls.CheckUpdateForWindow(true, obj);
                        checkup.ShowDialog();
                    }
                }
            }
            catch
            {

            }
        }
        #endregion
        #region 系统消息监听
        const int WM_COPYDATA = 0x004A;


        /// <summary>
        /// Registered through HwndSource.AddHook, so it sees every message for this window but acts
        /// only on WM_COPYDATA.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_COPYDATA) //判断系统消息类型，是否是自己需要处理的消息 
            {
                CopyDataStruct data = (CopyDataStruct)Marshal.PtrToStructure(lParam, typeof(CopyDataStruct)); //获取消息类型，将lParam转换回结构类型 
                if (SPeedUpShowData != null)
                {
                    // Per the LPStr attribute on CopyDataStruct, lpData is read as a
                    // null-terminated ANSI string.
                    SPeedUpShowData(data.lpData);
                }


                // Setting handled stops WPF from passing this message on to later hooks and
                // default processing.
                handled = true;
            }
            return hwnd;
        }
        #endregion

        #region 系统状态改变事件
        private void SystemEvents_UserPreferenceChanging(object sender, UserPreferenceChangingEventArgs e)
        {
            // Only General-category changes reread the slate metric. ChangeAppMode ignores a
            // request for the mode already active, so repeated notifications do not rebuild the
            // page.
            if (e.Category == UserPreferenceCategory.General)
            {
                DebugHelper.PrintMsgInConsole(Common.WinAPI.GetSystemMetrics(Common.SystemMetric.SM_SYSTEMDOCKED).ToString());
                DebugHelper.PrintMsgInConsole(Common.WinAPI.GetSystemMetrics(Common.SystemMetric.SM_CONVERTABLESLATEMODE).ToString());

                if (Common.WinAPI.GetSystemMetrics(Common.SystemMetric.SM_CONVERTABLESLATEMODE) == 0)
                {
                    DebugHelper.PrintMsgInConsole("自动切换到平板");
                    ChangeAppMode(AppMode.Pad);
                }
                else
                {
                    DebugHelper.PrintMsgInConsole("自动切换到桌面");
                    ChangeAppMode(AppMode.Desktop);
                }
            }
        }

        /// <summary>
        /// Switches only when the requested mode differs from PublicStatic.CurrentAppMode. Tablet
        /// mode applies at once, while desktop mode first waits 2000 ms and updates CurrentAppMode
        /// only after that delay.
        /// </summary>
        public async void ChangeAppMode(AppMode appMode)
        {
            if (appMode == AppMode.Pad && appMode != PublicStatic.CurrentAppMode)
            {
                PublicStatic.CurrentAppMode = AppMode.Pad;
                PublicStatic.MainWindow.WindowState = WindowState.Maximized;
                PublicStatic.MainWindow.Content = new PadModeMainPage();
            }
            else if (appMode == AppMode.Desktop && appMode != PublicStatic.CurrentAppMode)
            {
                await Task.Delay(2000);
                PublicStatic.CurrentAppMode = AppMode.Desktop;
                PublicStatic.MainWindow.WindowState = WindowState.Normal;
                PublicStatic.MainWindow.Content = new DesktopModeMainPage();
            }
        }
        #endregion
        #region 窗体事件
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Ends the first running process with this fixed name when the window closes;
            // ShutdownTheApp repeats the same step.
            var processes = Process.GetProcessesByName("SpeedUpPowerServiceForm");
            if (processes.FirstOrDefault() != null)
            {
                processes[0].Kill();
            }
        }

        #endregion

        #region 辅助
        /// <summary>
        /// 复制结构
        /// </summary>
        public struct CopyDataStruct
        {
            /// <summary>
            /// Field order and types follow the Win32 COPYDATASTRUCT layout, so
            /// Marshal.PtrToStructure can read the lParam of WM_COPYDATA; WndProc reads only
            /// lpData.
            /// </summary>
            public IntPtr dwData;
            public int cbData;
            [MarshalAs(UnmanagedType.LPStr)]
            public string lpData;
        }


        #region 托盘相关



        /// <summary>
        /// Builds the tray icon and its single exit item. The icon file is opened by a relative
        /// path, so it resolves against the process's current directory.
        /// </summary>
        private void CreateIcon()
        {
            //托盘菜单功能
            contextMenu1 = new System.Windows.Forms.ContextMenuStrip();
            menuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            contextMenu1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.menuItem1 });
            menuItem1.Text = "退出应用"; ;
            menuItem1.Click += new System.EventHandler(this.menuItem1_Click);

            //托盘图标
            notifyIcon = new NotifyIcon();
            notifyIcon.BalloonTipText = "微疯客平板助手";
            notifyIcon.Text = "微疯客平板助手";
            notifyIcon.Icon = new System.Drawing.Icon("logo.ico");
            //关联托盘控件
            notifyIcon.ContextMenuStrip = this.contextMenu1;
            notifyIcon.Visible = true;


            notifyIcon.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(notifyIcon_MouseDoubleClick);

        }



        //双击托盘图标事件
        private void notifyIcon_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Restores the hidden window in the state that matches the current mode, normal for
            // desktop and maximized otherwise; TcpService applies the same rule for "open".
            this.Show();
            if (PublicStatic.CurrentAppMode == AppMode.Desktop)
            {
                WindowState = WindowState.Normal;
            }
            else
            {
                WindowState = WindowState.Maximized;
            }
        }
        //托盘菜单退出项点击事件
        private void menuItem1_Click(object Sender, EventArgs e)
        {
            ShutdownTheApp();
        }
        //退出程序要执行的方法
        public void ShutdownTheApp()
        {
            // Hiding the icon first removes it from the notification area before the shutdown.
            notifyIcon.Visible = false;
            var processes = Process.GetProcessesByName("SpeedUpPowerServiceForm");
            if (processes.FirstOrDefault() != null)
            {
                processes[0].Kill();
            }
            System.Windows.Application.Current.Shutdown();
        }
        private void Window_StateChanged(object sender, EventArgs e)
        {
            // Minimizing hides the window entirely, so it comes back only through a tray
            // double-click or an "open" command from another launch.
            if (WindowState == WindowState.Minimized)
            {
                this.Hide();
            }
        }
        #endregion
        #endregion
    }

}
