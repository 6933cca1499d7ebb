/*
 * Asks the user to confirm a message; ShowDialog returns true only after the confirm button is
 * pressed, and closing the window any other way returns false.
 */
using System.Windows;
using NorleDex.Models;

namespace NorleDex.Controls
{
    /// <summary>
    /// 确认对话框：选“确定”时 ShowDialog 返回 true
    /// </summary>
    public partial class DialogWithResultWindow : Window
    {
        public DialogWithResultWindow(string title, string message)
        {
            InitializeComponent();
            Owner = PublicStatic.MainWindow;
            ShowInTaskbar = false;
            Title = title;
            TxtMessage.Text = message;
        }

        private void BtnForYes_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
