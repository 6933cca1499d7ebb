/*
 * Shows a user picture, named by a string, as the background brush of the inner ImageForUserImage
 * element. Changes arrive through the dependency property callback or the CLR setter, and both
 * follow the same rule: a non-empty string becomes a brush through ToImageBrush, while null or
 * empty clears the background.
 */
using NorleDex.Common.Expand;
using NorleDex.Expand;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace NorleDex.Controls {
    public partial class CircleImage : UserControl {

        /// <summary>
        /// Registered under the name UserImage, which is the name bindings use. The default is an
        /// empty string, so the callback runs only once a different value is set.
        /// </summary>
        public static readonly DependencyProperty PropertyTypeProperty = DependencyProperty.Register("UserImage", typeof(string), typeof(CircleImage), new PropertyMetadata("", new PropertyChangedCallback(OnUserImageChanged)));

        public string UserImage {
            get {
                return null;
            }
            set {
                System.Windows.Media.ImageBrush background = null;
                string text = value;
                if (ExpandForCheck.IsNotNullOrEmpty(text)) {
                    background = ExpandForImageUri.ToImageBrush(text);
                }
                this.ImageForUserImage.Background = background;
            }
        }

        private static void OnUserImageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            if (d != null && d is CircleImage) {
                System.Windows.Media.ImageBrush background = null;
                // A value that is not a string becomes null through the as cast and so also clears
                // the background.
                string text = e.NewValue as string;
                if (ExpandForCheck.IsNotNullOrEmpty(text)) {
                    background = ExpandForImageUri.ToImageBrush(text);
                }
                (d as CircleImage).ImageForUserImage.Background = background;
            }
        }

        public CircleImage() {
            this.InitializeComponent();
        }
    }
}
