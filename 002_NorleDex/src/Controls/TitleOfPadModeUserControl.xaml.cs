/*
 * Code-behind for the pad-mode title bar; its constructor only loads the XAML, which holds an
 * empty Grid.
 */
using System.Windows.Controls;
using NorleDex.Common;

namespace NorleDex.Controls
{
    /// <summary>
    /// TitleOfPadModeUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class TitleOfPadModeUserControl : UserControl
    {
        public TitleOfPadModeUserControl()
        {
            InitializeComponent();
        }
    }
}
