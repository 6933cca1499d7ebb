/*
 * Despite the close-style name, the click only minimizes the main window and leaves the
 * application running.
 */
using NorleDex.Models;
using System.Windows;
using System.Windows.Controls;

namespace NorleDex.Controls {
    public partial class BtnForClose : UserControl {

        public BtnForClose() {
            this.InitializeComponent();
        }

        private void BtnImageForClose_Click(object sender, RoutedEventArgs e) {
            PublicStatic.MainWindow.WindowState = WindowState.Minimized;
        }
    }
}
