/*
 * Implements a settings side panel docked to the right edge of the primary screen. It opens the
 * update, feedback and about windows as maximized modal dialogs, and closes itself once it loses
 * activation.
 */
using System.Windows;
using System.Windows.Input;

namespace NorleDex.Controls
{
    /// <summary>
    /// SettingPanel.xaml 的交互逻辑
    /// </summary>
    public partial class SettingPanel : Window
    {
        public SettingPanel()
        {
            InitializeComponent();
            // The panel starts 350 units in from the right edge and spans the full screen height;
            // on a screen 1920 wide, Left becomes 1570.
            Left = SystemParameters.PrimaryScreenWidth - 350;
            Height = SystemParameters.PrimaryScreenHeight;
        }

        private void TxtForUpDate_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var check = new CheckUpdateForWindow(false, null);
            check.WindowState = WindowState.Maximized;
            check.ShowDialog();
        }

        private void TxtForFeedback_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var feadback = new FeedbackForWindow();
            feadback.WindowState = WindowState.Maximized;
            feadback.ShowDialog();
        }

        private void TxtForAbout_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var about = new AboutUsWindow();
            about.WindowState = WindowState.Maximized;
            about.ShowDialog();
        }

        /// <summary>
        /// Exceptions from Close are swallowed, so a failed close leaves the panel open without any
        /// error.
        /// </summary>
        private void Window_Deactivated(object sender, System.EventArgs e)
        {
            try
            {
                Close();
            }
            catch
            {
            }
        }
    }
}
