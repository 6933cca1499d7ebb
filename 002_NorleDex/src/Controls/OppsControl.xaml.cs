/*
 * Shows a tip message with a refresh button and passes button clicks on through OppsButtonEvent.
 * Two dependency properties drive it, ButtonVisibility and TxtTip. Their change callbacks copy the
 * new value onto the button's Visibility and the tip text block. Setting DataContext to the
 * control itself lets its XAML bind to those properties.
 */
namespace NorleDex.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    public partial class OppsControl : UserControl
    {
        public event EventHandler OppsButtonEvent;

        /// <summary>
        /// The default is Visible; WPF runs the change callback only when the value actually
        /// changes, so the default never reaches the button through it.
        /// </summary>
        public static readonly DependencyProperty ButtonVisibilityProperty = DependencyProperty.RegisterAttached("ButtonVisibility", typeof(System.Windows.Visibility), typeof(OppsControl), new PropertyMetadata(Visibility.Visible, new PropertyChangedCallback(OppsControl.OnButtonVisibilityPropertyChanged)));

        /// <summary>
        /// The default text is likewise not pushed to TextBlockTip until TxtTip is set to a
        /// different value.
        /// </summary>
        public static readonly DependencyProperty TxtTipProperty = DependencyProperty.RegisterAttached("TxtTip", typeof(string), typeof(OppsControl), new PropertyMetadata("404 Not Found.", new PropertyChangedCallback(OppsControl.OnTxtTipPropertyChanged)));

        public OppsControl()
        {
            this.InitializeComponent();
            this.DataContext = this;
        }

        public OppsControl(string tip)
        {
            this.InitializeComponent();
            this.DataContext = this;
            // Writes the text block directly, so TxtTip still returns its default afterwards;
            // SetTip behaves the same way.
            this.TextBlockTip.Text = tip;
        }

        private void BtnRefresh_Click(object sender, RoutedEventArgs e)
        {
            // Copying the delegate to a local before the null check keeps a handler removed in
            // between from causing a call on null.
            EventHandler oppsButtonEvent = this.OppsButtonEvent;
            if (oppsButtonEvent != null)
            {
                oppsButtonEvent(sender, e);
            }
        }

        private static void OnButtonVisibilityPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            OppsControl control = (OppsControl)obj;
            if (control != null)
            {
                // Writing the new value back to the same property doesn't change it, so the
                // callback is not re-entered; SetCurrentValue keeps a binding on the property.
                control.SetCurrentValue(ButtonVisibilityProperty, (Visibility)e.NewValue);
                // Reads back through the wrapper, so the button gets the value just stored.
                control.BtnRefresh.Visibility = control.ButtonVisibility;
            }
        }

        private static void OnTxtTipPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            OppsControl control = (OppsControl)obj;
            if (control != null)
            {
                control.SetCurrentValue(TxtTipProperty, (string)e.NewValue);
                control.TextBlockTip.Text = control.TxtTip;
            }
        }

        public void SetTip(string tip)
        {
            this.TextBlockTip.Text = tip;
        }

        public Visibility ButtonVisibility
        {
            get
            {
                return (Visibility)base.GetValue(ButtonVisibilityProperty);
            }
            set
            {
                base.SetValue(ButtonVisibilityProperty, value);
            }
        }

        public string TxtTip
        {
            get
            {
                return (string)base.GetValue(TxtTipProperty);
            }
            set
            {
                base.SetValue(TxtTipProperty, value);
            }
        }
    }
}
