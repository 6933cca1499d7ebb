/*
 * A busy overlay. Its message and input blocking map straight onto the TxtMessage text and the
 * control's own hit testing, and its loading storyboard is started from resources when it loads.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace NorleDex.Controls
{
    /// <summary>
    /// BusyControl.xaml 的交互逻辑
    /// </summary>
    public partial class BusyControl
    {
        /// <summary>
        /// 提示文字
        /// </summary>
        public string Message
        {
            get { return TxtMessage.Text; }
            set { TxtMessage.Text = value; }
        }

        /// <summary>
        /// 显示时是否遮挡界面操作
        /// </summary>
        public bool OpenInDispatcherAndBlockUI
        {
            // When this is true the overlay takes hit tests, so clicks over it do not reach the
            // elements beneath. When it is false, clicks pass through to them.
            get { return IsHitTestVisible; }
            set { IsHitTestVisible = value; }
        }

        public BusyControl()
        {
            InitializeComponent();
            Loaded += BusyControl_Loaded;
        }

        private void BusyControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The storyboard starts on every Loaded event, so the animation runs again each time
            // the control enters the visual tree.
            var a = (Storyboard)Resources["StoryboardLoading"];
            a.Begin();
        }
    }
}
