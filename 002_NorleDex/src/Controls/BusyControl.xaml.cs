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
        public BusyControl()
        {
            InitializeComponent();
            Loaded += BusyControl_Loaded;
        }

        private void BusyControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The storyboard is a resource of this control, so it is looked up by key and started
            // once the control is in the visual tree.
            var a = (Storyboard)Resources["StoryboardLoading"];
            a.Begin();
        }
    }
}
