/*
 * Switches the application between Pad and Desktop mode when the left mouse button goes down on
 * the control.
 */
using NorleDex.Models;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NorleDex.Controls {
    public partial class BtnForChangePcOrPad : UserControl {

        public BtnForChangePcOrPad() {
            this.InitializeComponent();
        }

        private void ChangeStyle_OnTouchDown(object sender, TouchEventArgs e) {
        }

        private void ChangeStyle_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            if (PublicStatic.CurrentAppMode == AppMode.Pad) {
                PublicStatic.MainWindow.ChangeAppMode(AppMode.Desktop);
                return;
            }

            // Any mode other than Pad, not just Desktop, leads here and switches to Pad.
            PublicStatic.MainWindow.ChangeAppMode(AppMode.Pad);
        }
    }
}
