/*
 * Wraps a PasswordBox in a grid with a gray TextBlock laid over it, so the Hint text shows while
 * the password is empty.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace NorleDex.Controls
{
    /// <summary>
    /// 密码框（PasswordBox 不可继承，故包一层）
    /// </summary>
    public class HintPasswordBox : ContentControl
    {
        private readonly PasswordBox passwordBox = new PasswordBox();
        /// <summary>
        /// Not hit-testable, so clicks on the hint fall through to the password box underneath.
        /// </summary>
        private readonly TextBlock hintBlock = new TextBlock { Foreground = Brushes.Gray, Margin = new Thickness(3, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center, IsHitTestVisible = false };

        public HintPasswordBox()
        {
            //密码为空时显示提示文字
            passwordBox.PasswordChanged += (s, e) => hintBlock.Visibility = passwordBox.Password == "" ? Visibility.Visible : Visibility.Collapsed;
            // Visibility changes only on PasswordChanged, so the hint starts visible, and setting
            // Password through the property also updates it.
            Grid grid = new Grid();
            grid.Children.Add(passwordBox);
            grid.Children.Add(hintBlock);
            Content = grid;
        }

        /// <summary>
        /// 密码为空时显示的提示文字
        /// </summary>
        public string Hint
        {
            get { return hintBlock.Text; }
            set { hintBlock.Text = value; }
        }

        public string Password
        {
            get { return passwordBox.Password; }
            set { passwordBox.Password = value; }
        }
    }
}
