/*
 * Shows a message over the whole main window with a seconds countdown bound to ToastDisplayTime,
 * the window being its own DataContext. After loading, a one-second DispatcherTimer decrements the
 * count and closes the window on the tick after it reaches zero; a left click on the background
 * image stops the timer and closes the window at once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using NorleDex.Common;
using NorleDex.Models;

namespace NorleDex.Controls
{
    /// <summary>
    /// ToastWindowForDesktop.xaml 的交互逻辑
    /// </summary>
    public partial class ToastWindowForDesktop : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Created only in the Loaded handler, so it is still null if a click arrives first; the
        /// click handler checks for that.
        /// </summary>
        private DispatcherTimer dtimer;

        private int _ToastDisplayTime;

        public int ToastDisplayTime
        {
            get
            {
                return _ToastDisplayTime;
            }
            set
            {
                // Raises PropertyChanged only on a real change, which updates the bound TxtTimer
                // run.
                SetField(ref _ToastDisplayTime, value, "ToastDisplayTime");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            System.ComponentModel.PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Returns false and raises nothing when the new value equals the old one by the type's
        /// default equality.
        /// </summary>
        protected bool SetField<T>(ref T field, T value, string propertyName)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            this.OnPropertyChanged(propertyName);
            return true;
        }

        public ToastWindowForDesktop(string msg, int time)
        {
            InitializeComponent();
            DataContext = this;
            // PublicStatic.MainWindow must already be set; copying its size and position makes the
            // toast cover it exactly.
            Owner = PublicStatic.MainWindow;
            ShowInTaskbar = false;
            Height = PublicStatic.MainWindow.Height;
            Width = PublicStatic.MainWindow.Width;
            Left = PublicStatic.MainWindow.Left;
            Top = PublicStatic.MainWindow.Top;
            ToastContent.Text = msg;
            DebugHelper.PrintMsgInConsole(msg + ":" + msg.Length);
            // A 25-character message gets size 14, a 15-character one gets 20, and one of 10 or
            // fewer keeps the XAML size.
            if (msg.Length > 18)
            {
                ToastContent.FontSize = 14;
            }
            else if(msg.Length > 10)
            {
                ToastContent.FontSize = 20;
            }

            ToastDisplayTime = time;

            this.Loaded += ToastWindowForDesktop_Loaded;
        }

        private void ToastWindowForDesktop_Loaded(object sender, RoutedEventArgs e)
        {
            dtimer = new DispatcherTimer();
            dtimer.Interval = TimeSpan.FromSeconds(1);
            dtimer.Tick += async (s, ee) =>
            {
                // With time 3 the ticks show 2, 1 and 0, and the fourth tick closes, about time +
                // 1 seconds after loading.
                if (ToastDisplayTime == 0)
                {
                    dtimer.Stop();
                    await Dispatcher.BeginInvoke(new Action(delegate ()
                    {
                        try
                        {
                            this.Close();
                        }
                        catch
                        {
                        }
                    }));
                    return;
                }
                else
                {
                    ToastDisplayTime--;
                }

            };
            dtimer.Start();
        }
        
        private void UIElement_OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Stopping the timer keeps a later tick from closing the window again.
                if (dtimer != null && dtimer.IsEnabled)
                {
                    dtimer.IsEnabled = false;
                }
                Close();
            }
            catch
            {
            }
        }
    }
}
