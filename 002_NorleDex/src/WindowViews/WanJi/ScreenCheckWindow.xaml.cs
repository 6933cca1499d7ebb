/*
 * Runs a screen colour check: each left click on LayoutGrid moves to the next background (black,
 * red, green, blue) with white tip text, and the click after blue closes the window. Escape closes
 * it at any step.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using NorleDex.Common;
using NorleDex.Models;

namespace NorleDex.WindowViews.WanJi
{
    /// <summary>
    /// ScreenCheckWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ScreenCheckWindow : Window
    {
        /// <summary>
        /// Step counter: 0 to 3 choose the next colour and advance, and 4 closes the window. Any
        /// value above 4 makes a click do nothing.
        /// </summary>
        public int currIndex = 0;
        public ScreenCheckWindow()
        {
            InitializeComponent();
            // Owning the window to the main window keeps it above that window, and it is left off
            // the taskbar.
            this.Owner = PublicStatic.MainWindow;
            this.ShowInTaskbar = false;
        }

        /// <summary>
        /// Example: the first click, at 0, sets black and moves to 1. The fifth click, at 4, closes
        /// the window.
        /// </summary>
        private void LayoutGrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            switch (currIndex)
            {
                case 0:
                    tb_CheckTip.Foreground = new SolidColorBrush(Colors.White);
                    LayoutGrid.Background = new SolidColorBrush(Colors.Black);
                    currIndex++;
                    break;
                case 1:
                    tb_CheckTip.Foreground = new SolidColorBrush(Colors.White);
                    LayoutGrid.Background = new SolidColorBrush(Colors.Red);
                    currIndex++;
                    break;
                case 2:
                    tb_CheckTip.Foreground = new SolidColorBrush(Colors.White);
                    LayoutGrid.Background = new SolidColorBrush(Colors.Green);
                    currIndex++;
                    break;
                case 3:
                    tb_CheckTip.Foreground = new SolidColorBrush(Colors.White);
                    LayoutGrid.Background = new SolidColorBrush(Colors.Blue);
                    currIndex++;
                    break;
                case 4:
                    this.Close();
                    break;
            }
        }

        /// <summary>
        /// Escape closes the window whatever step currIndex has reached.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }
    }
}
