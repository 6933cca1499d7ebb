/*
 * Signs the user in from a window owned by the main window. BtnForLogin_OnClick rejects empty or
 * hint-only fields, disables the button and calls the static Login. On code "99" it raises
 * LoginClick and closes; otherwise it shows the server's message and enables the button again. The
 * Enter key follows the same path, but only while the button is enabled, so the disabled button
 * also blocks a second submit.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using NorleDex.Common;
using NorleDex.Common.Expand;
using NorleDex.Common.Models;
using NorleDex.Controls;

namespace NorleDex.WindowViews.UserCenter
{
    /// <summary>
    /// UserLoginWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UserLoginWindow : Window
    {
        public UserLoginWindow()
        {
            this.InitializeComponent();
            // Being owned by the main window keeps this window above it, and it gets no taskbar
            // entry of its own.
            this.Owner = Models.PublicStatic.MainWindow;
            this.ShowInTaskbar = false;
        }


        private async void BtnForLogin_OnClick(object sender, RoutedEventArgs e)
        {
            if(TxtUserName.Text == "" || TxtUserName.Text=="请输入用户名")
            {
                this.LoginTip.Text = "用户名不能为空";
                return;
            }

            if (TxtPassword.Password == "" || TxtPassword.Password == "请输入密码")
            {
                this.LoginTip.Text = "密码不能为空";
                return;
            }
            this.BtnForLogin.IsEnabled = false;
            try
            {
                var loginResult = await Login(TxtUserName.Text, TxtPassword.Password);
                if (loginResult.code == "99")
                {
                    if (LoginClick!=null)
                    {
                        this.LoginClick.Invoke(this, new Controls.LoginControlForPage.LoginControlEventArgs(Controls.LoginControlForPage.ClickType.login, true));
                    }
                    this.Close();
                }
                else
                {
                    LoginTip.Text = loginResult.msg+" "+ loginResult.error_msg;
                    BtnForLogin.IsEnabled = true;
                }
            }
            catch
            {
                // A failed request leaves the tip text as it was and only re-enables the button so
                // the user can try again.
                BtnForLogin.IsEnabled = true;
            }
          
        }

        /// <summary>
        /// 登录；成功（code "99"）时记下登录状态与用户信息，并缓存账号。桌面登录窗口与平板登录面板共用
        /// </summary>
        public static async Task<HttpResult> Login(string userName, string password)
        {
            var jsonData = new Dictionary<string, string>() { { "user_name", userName }, { "user_password", password } };
            var result =await HttpHelp.PostParams("http://winapi.example/user/login", jsonData);
            var loginResult = result.Deserialize<HttpResult>();
            if (loginResult.code == "99")
            {
                Models.PublicStatic.NowCommonInfo.IsLogined = true;
                Models.PublicStatic.NowUserInfo = new HttpResult();
                Models.PublicStatic.NowUserInfo = loginResult;
                UserData nowUserData = new UserData(userName, password, "login");
                // The account is cached on a pool thread. Because that task is awaited, Login
                // returns only after the cache write has finished.
                await  Task.Factory.StartNew(() => { UserDataCacheHelper.SetClientUsers(nowUserData); });
            }
            return loginResult;
        }

        /// <summary>
        /// Raised only after a successful login, with ClickType.login and true, just before the
        /// window closes.
        /// </summary>
        public event EventHandler<Controls.LoginControlForPage.LoginControlEventArgs> LoginClick;
        private void UIElement_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Fills both fields with fixed values and runs the normal login handler, which ignores its
        /// null sender and arguments.
        /// </summary>
        private void TextBlock_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {

            this.TxtUserName.Text = "demo_user321";
            this.TxtPassword.Password = "YOUR_PASSWORD";
            BtnForLogin_OnClick(null, null);

        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            //登录进行中时按钮不可用，回车同样不再提交
            if (e.Key==Key.Return && BtnForLogin.IsEnabled)
            {
                BtnForLogin_OnClick(null, null);
            }
        }
    }
}
