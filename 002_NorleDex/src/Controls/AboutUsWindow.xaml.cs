/*
 * Shows an about box laid exactly over the main window, owned by it and kept out of the taskbar.
 * It fills in the application version once loaded. It closes on a left mouse-up or a button click,
 * and it hands hyperlinks to the shell to open.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Navigation;
using NorleDex.Models;
using System.Diagnostics;

namespace NorleDex.Controls
{
    /// <summary>
    /// AboutUsWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AboutUsWindow
    {
        public AboutUsWindow()
        {
            InitializeComponent();
            // PublicStatic.MainWindow must already be set before this window is constructed, since
            // it is read here and for the bounds below.
            Owner = PublicStatic.MainWindow;
            ShowInTaskbar = false;
            // Copying the main window's position and size makes this window cover it exactly.
            Left = PublicStatic.MainWindow.Left;
            Top = PublicStatic.MainWindow.Top;
            Height = PublicStatic.MainWindow.Height;
            Width = PublicStatic.MainWindow.Width;
            Loaded += AboutUsWindow_Loaded;
        }

        private void AboutUsWindow_Loaded(object sender, RoutedEventArgs e)
        {
            run_AppVersion.Text = PublicInfo.GetVersion();
        }

        private void UIElement_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Close();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // UseShellExecute set to true lets the operating system open the URL with its default
            // handler instead of trying to run it as a program.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
            // Marking the event handled stops the hyperlink from also trying to navigate by
            // itself.
            e.Handled = true;
        }
    }
}
