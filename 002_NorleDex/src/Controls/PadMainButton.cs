/*
 * A WPF button that carries image-path and caption strings, raises PropertyChanged only when
 * either actually changes, and takes its template from a style keyed by its own type.
 */
namespace NorleDex.Controls
{
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;

    public class PadMainButton : Button, INotifyPropertyChanged
    {
        private string _imgPath;
        private string _txtContent;

        static PadMainButton()
        {
            // Without this override, the control would keep Button's default style key and render
            // as a plain Button.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PadMainButton), new FrameworkPropertyMetadata(typeof(PadMainButton)));
        }

        public string ImgPath
        {
            get { return this._imgPath; }
            set
            {
                // This is a value comparison of strings, so assigning an equal value (or null over
                // null) raises no event.
                if (this._imgPath != value)
                {
                    this._imgPath = value;
                    this.OnPropertyChanged("ImgPath");
                }
            }
        }

        public string TxtContent
        {
            get { return this._txtContent; }
            set
            {
                if (this._txtContent != value)
                {
                    this._txtContent = value;
                    this.OnPropertyChanged("TxtContent");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The empty default name tells WPF bindings that all properties changed; with no
        /// subscribers, nothing is raised.
        /// </summary>
        public void OnPropertyChanged(string propertyName = "")
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
