/*
 * Collects a username, two password entries and an email, checks them locally, then posts them to
 * the registration endpoint. On a success code the window logs in with the same credentials. A
 * successful login marks the app as logged in, stores the result and the credentials, raises
 * LoginClick and closes the window. The terms checkbox enables and disables the submit button, and
 * Enter routes through the same submit path. Every failure is reported as text in RegisterTip
 * rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using NorleDex.Common;
using NorleDex.Common.Expand;
using NorleDex.Common.Models;
using NorleDex.Controls;
using static NorleDex.Controls.LoginControlForPage;
using NorleDex.Models;

namespace NorleDex.WindowViews.UserCenter
{
    /// <summary>
    /// UserRegisterWindow.xaml 的交互逻辑
    /// </summary>
    public partial class UserRegisterWindow : Window
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public UserRegisterWindow()
        {
            InitializeComponent();
            // Owned by the main window and kept off the taskbar, so it stays above the main window
            // and minimizes and closes with it.
            Owner = PublicStatic.MainWindow;
            ShowInTaskbar = false;
        }

        /// <summary>
        /// Raised only by the automatic login after a successful registration, with the login click
        /// type and true.
        /// </summary>
        public event EventHandler<LoginControlEventArgs> LoginClick;
        /// <summary>
        /// 关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UIElement_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// 注册
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void BtnForRegister_OnClick(object sender, RoutedEventArgs e)
        {
            // The placeholder text and whitespace-only input both count as empty. Checks run in
            // field order and stop at the first failure, so only one message shows at a time.
            if (RegisterUserName.Text == "请输入用户名" || (!RegisterUserName.Text.Trim().IsNotNullOrEmpty()))
            {   
                RegisterTip.Text = "用户名不能为空";
                return;
            }
            if (!TxtPassWord1.Password.Trim().IsNotNullOrEmpty() || TxtPassWord1.Password == "请输入密码")
            {              
                RegisterTip.Text = "密码不能为空";
                return;
            }
            if (!TxtPassWord2.Password.Trim().IsNotNullOrEmpty() || TxtPassWord2.Password == "请输入密码")
            {
                RegisterTip.Text = "密码不能为空";
                return;
            }
            if (TxtEmail.Text == "请输入邮箱" || (!TxtEmail.Text.Trim().IsNotNullOrEmpty()))
            {
                RegisterTip.Text = "邮箱不能为空";
                return;
            }
            // Checked only after both fields pass the emptiness checks, and compared untrimmed, so
            // passwords that differ only in surrounding spaces count as a mismatch.
            if (TxtPassWord1.Password != TxtPassWord2.Password)
            {
                RegisterTip.Text = "两次输入的密码不一致";
                return;
            }

            // Disabled to block a second submit while the request runs. Every failure path below
            // turns it back on while the terms are still agreed; on success the window closes instead.
            BtnForRegister.IsEnabled = false;
            try
            {                              
                // Username and email are sent as typed, without trimming.
                Dictionary<string, string> param = new Dictionary<string, string>
                {
                    {"username", RegisterUserName.Text},
                    {"pwd", TxtPassWord1.Password},
                    {"email", TxtEmail.Text}
                };
                string response = await HttpHelp.PostParams("https://user.portal.example/userwin/reg_user", param);
                if (response.IsNotNullOrEmpty())
                {
                    HttpResult registerResult = response.Deserialize<HttpResult>();
                    if (registerResult != null)
                    {
                        // Code "1" means the account was created.
                        if (registerResult.code == "1")
                        {
                            #region 注册成功自动登录获取信息
                            // UserLogin catches its own errors and reports them through
                            // RegisterTip, so the toast and Close below run whether or not the
                            // login succeeded.
                            await UserLogin(RegisterUserName.Text, TxtPassWord1.Password);
                            #endregion
                            ToastHelp.ShowPadToast(registerResult.msg, 2);
                            Close();
                        }
                        else
                        {
                            BtnForRegister.IsEnabled = CheckBoxForRegister.IsChecked == true;
                            // Shows the server's message joined to its error detail, for example
                            // "msg, error_msg".
                            RegisterTip.Text = registerResult.msg + ", " + registerResult.error_msg;
                        }
                    }
                    else
                    {
                        BtnForRegister.IsEnabled = CheckBoxForRegister.IsChecked == true;
                        RegisterTip.Text = "注册失败，请稍候再试";
                    }
                }
                else
                {
                    BtnForRegister.IsEnabled = CheckBoxForRegister.IsChecked == true;
                    RegisterTip.Text = "注册失败，请稍候再试";
                }
            }
            catch (Exception)
            {
                BtnForRegister.IsEnabled = CheckBoxForRegister.IsChecked == true;
                RegisterTip.Text = "注册失败，请稍候再试";
            }
        }


        /// <summary>
        /// 注册成功自动登录
        /// </summary>
        private async Task UserLogin(string username,string password)
        {
            try
            {
                // The login endpoint takes different field names from registration: user_name and
                // user_password.
                Dictionary<string, string> param = new Dictionary<string, string> { { "user_name", username }, { "user_password", password } };
                string response = await HttpHelp.PostParams("https://winapi.portal.example/user/login", param);
                // If deserialization yields null, reading code throws and the catch shows the
                // network message.
                HttpResult loginResult = response.Deserialize<HttpResult>();
                // Only code "99" counts as logged in; any other code shows the server's message
                // and leaves the login state unchanged.
                if (loginResult.code == "99")
                {
                    PublicStatic.NowCommonInfo.IsLogined = true;
                    PublicStatic.NowUserInfo = new HttpResult();
                    PublicStatic.NowUserInfo = loginResult;
                    // The credential cache is written in a separate task that is awaited, so
                    // LoginClick fires only after the user has been stored.
                    await Task.Factory.StartNew(() =>
                    {           
                        UserDataCacheHelper.SetClientUsers(new UserData(username, password, "login"));
                    });                                   
                    // Skipped when nothing has subscribed.
                    if (LoginClick != null)
                    {
                        this.LoginClick(this, new LoginControlEventArgs(ClickType.login, true));
                    }
                    Close();
                }
                else
                {
                    RegisterTip.Text = loginResult.msg;
                }
            }
            catch
            {
                RegisterTip.Text = "网络或数据异常，请稍后重试";
            }
        }

        /// <summary>
        /// CheckBox选中状态改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBoxForRegister_OnChecked(object sender, RoutedEventArgs e)
        {
            // Guarded because the handler can run while InitializeComponent is still loading the
            // XAML, before the button field is assigned.
            if (BtnForRegister != null)
            {
                BtnForRegister.IsEnabled = true;
            }
        }

        /// <summary>
        /// CheckBox选中状态改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckBoxForRegister_OnUnchecked(object sender, RoutedEventArgs e)
        {
            if (BtnForRegister != null)
            {
                // This also disables the button while a registration is running; the failure paths
                // then read the checkbox again and leave it disabled.
                BtnForRegister.IsEnabled = false;
            }
        }

        /// <summary>
        /// 阅读条款
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Hyperlink_OnClick(object sender, RoutedEventArgs e)
        {
            // UseShellExecute makes the URL open in the default browser instead of being started
            // as an executable.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("http://www.portal.example/html/user_notice.html") { UseShellExecute = true });
        }

        /// <summary>
        /// 按键事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter runs the same validation and submit path as the button, and only while the
            // button is enabled: the terms are agreed and no registration is running. The handler
            // never reads sender or e, so passing null is harmless.
            if (e.Key == Key.Enter && BtnForRegister.IsEnabled)
            {
                this.BtnForRegister_OnClick(null, null);
            }
        }
    }
}
