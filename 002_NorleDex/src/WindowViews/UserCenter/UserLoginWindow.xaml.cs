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
                var jsonData = new Dictionary<string, string>() { { "user_name", TxtUserName.Text }, { "user_password", TxtPassword.Password } };
                var result =await HttpHelp.PostParams("http://winapi.example/user/login", jsonData);
                var loginResult = result.Deserialize<HttpResult>();
                if (loginResult.code == "99")
                {
                    Models.PublicStatic.NowCommonInfo.IsLogined = true;
                    Models.PublicStatic.NowUserInfo = new HttpResult();
                    Models.PublicStatic.NowUserInfo = loginResult;
                    UserData nowUserData = new UserData(TxtUserName.Text, TxtPassword.Password, "login");
                    await  Task.Factory.StartNew(() => { UserDataCacheHelper.SetClientUsers(nowUserData); });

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
                BtnForLogin.IsEnabled = true;
            }
          
        }

        public event EventHandler<Controls.LoginControlForPage.LoginControlEventArgs> LoginClick;
        private void UIElement_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        private void TextBlock_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {

            this.TxtUserName.Text = "demo_user321";
            this.TxtPassword.Password = "YOUR_PASSWORD";
            BtnForLogin_OnClick(null, null);

        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key==Key.Return)
            {
                BtnForLogin_OnClick(null, null);
            }
        }
    }
}
