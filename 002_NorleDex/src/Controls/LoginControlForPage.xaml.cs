/*
 * Login panel that validates the user name and password, calls the shared UserLoginWindow.Login
 * and reports outcomes through a single LoginClick event. The event arguments say which button
 * acted and whether it succeeded. Registration goes to a modal UserRegisterWindow whose own
 * LoginClick result is forwarded as a register click, and cancel raises the event with no success.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using NorleDex.WindowViews.UserCenter;

namespace NorleDex.Controls
{
    /// <summary>
    /// 平板模式登录面板：登录与 UserLoginWindow 相同，注册打开 UserRegisterWindow
    /// </summary>
    public partial class LoginControlForPage : UserControl
    {
        public enum ClickType
        {
            login,
            register,
            cancel
        }

        /// <summary>
        /// IsSuccess is false for every cancel. A login raises the event only on success, because
        /// failures stay inside the panel as tip text.
        /// </summary>
        public class LoginControlEventArgs : EventArgs
        {
            public LoginControlEventArgs(ClickType clickType, bool isSuccess)
            {
                ClickType = clickType;
                IsSuccess = isSuccess;
            }

            public ClickType ClickType { get; private set; }

            public bool IsSuccess { get; private set; }
        }

        public event EventHandler<LoginControlEventArgs> LoginClick;

        public LoginControlForPage()
        {
            InitializeComponent();
        }

        private async void BtnForLogin_Click(object sender, RoutedEventArgs e)
        {
            // The second comparison rejects the prompt text itself, so an untouched box that holds
            // its hint counts as empty.
            if (TxtUserName.Text == "" || TxtUserName.Text == "请输入用户名")
            {
                LoginTip.Text = "用户名不能为空";
                return;
            }
            if (TxtPassword.Password == "")
            {
                LoginTip.Text = "密码不能为空";
                return;
            }
            // Disabled while the request runs, so a second click cannot start another login.
            BtnForLogin.IsEnabled = false;
            try
            {
                var loginResult = await UserLoginWindow.Login(TxtUserName.Text, TxtPassword.Password);
                // Success is the string code "99"; any other code shows msg and error_msg joined
                // by a space.
                if (loginResult.code == "99")
                {
                    if (LoginClick != null)
                    {
                        LoginClick(this, new LoginControlEventArgs(ClickType.login, true));
                    }
                }
                else
                {
                    LoginTip.Text = loginResult.msg + " " + loginResult.error_msg;
                }
            }
            catch
            {
                LoginTip.Text = "网络连接出错，请稍后重试";
            }
            // Reached after success, failure and caught exceptions alike.
            BtnForLogin.IsEnabled = true;
        }

        private void BtnForRegister_Click(object sender, RoutedEventArgs e)
        {
            var win = new UserRegisterWindow();
            win.LoginClick += (s, args) =>
            {
                if (LoginClick != null)
                {
                    LoginClick(this, new LoginControlEventArgs(ClickType.register, args.IsSuccess));
                }
            };
            win.ShowDialog();
        }

        private void BtnForCancel_Click(object sender, RoutedEventArgs e)
        {
            if (LoginClick != null)
            {
                LoginClick(this, new LoginControlEventArgs(ClickType.cancel, false));
            }
        }
    }
}
