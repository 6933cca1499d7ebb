/*
 * A button drawn from three images: ImgPath normally, MouseOverImgPath under the pointer and
 * PressedImgPath while pressed. Its template is the style keyed by its own type in Generic.xaml.
 */
namespace NorleDex.Controls
{
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// The image paths are plain CLR properties that raise PropertyChanged rather than dependency
    /// properties, so bindings can read them from the button, but they cannot be the target of a
    /// binding or a style setter.
    /// </summary>
    public class ImageButton : Button, INotifyPropertyChanged
    {
        private string _imgPath;
        private string _mouseOverImgPath;
        private string _pressedImgPath;

        static ImageButton()
        {
            // Without this override the button would keep Button's default style key, and the
            // image style keyed by this type would not apply.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ImageButton), new FrameworkPropertyMetadata(typeof(ImageButton)));
        }

        public string ImgPath
        {
            get { return this._imgPath; }
            set { this._imgPath = value; this.OnPropertyChanged("ImgPath"); }
        }

        public string MouseOverImgPath
        {
            get { return this._mouseOverImgPath; }
            set { this._mouseOverImgPath = value; this.OnPropertyChanged("MouseOverImgPath"); }
        }

        public string PressedImgPath
        {
            get { return this._pressedImgPath; }
            set { this._pressedImgPath = value; this.OnPropertyChanged("PressedImgPath"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called by each setter after it stores the value; the empty-string default tells
        /// listeners that all properties may have changed.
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
