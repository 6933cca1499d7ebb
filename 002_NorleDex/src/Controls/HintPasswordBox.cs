using System.Windows.Controls;

namespace NorleDex.Controls
{
    /// <summary>
    /// 密码框（PasswordBox 不可继承，故包一层）
    /// </summary>
    public class HintPasswordBox : ContentControl
    {
        private readonly PasswordBox passwordBox = new PasswordBox();

        public HintPasswordBox()
        {
            Content = passwordBox;
        }

        public string Password
        {
            get { return passwordBox.Password; }
            set { passwordBox.Password = value; }
        }
    }
}
