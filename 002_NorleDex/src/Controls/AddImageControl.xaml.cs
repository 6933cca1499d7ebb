/*
 * Shows one image tile that either displays a picture with a delete action or, in add mode, an add
 * button, and reports both through a single ImageClick event. An image reaches the inner
 * ImageForImage element through the ImageFile dependency property callback or the CLR setter, and
 * each non-null image is also stored in the shared static field. Setting IsAdd to "true" hides the
 * image button and shows the add button. Each button click builds an AddImageControlEventArgs
 * holding a ClickType and, for delete only, the displayed image.
 */
using NorleDex.Common.Expand;
using System;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace NorleDex.Controls {
    public partial class AddImageControl : UserControl {
        /// <summary>
        /// Static, so every AddImageControl instance shares one value: the last image set on any
        /// tile. A delete click reports the tile's own image instead.
        /// </summary>
        public static BitmapImage file;

        /// <summary>
        /// Values set through bindings or SetValue are handled by OnImageChanged; the default is
        /// null, so a tile starts with no image.
        /// </summary>
        public static readonly DependencyProperty ImageFileProperty = DependencyProperty.Register("ImageFile", typeof(BitmapImage), typeof(AddImageControl), new PropertyMetadata(null, new PropertyChangedCallback(OnImageChanged)));

        public static readonly DependencyProperty IsAddProperty = DependencyProperty.Register("IsAdd", typeof(string), typeof(AddImageControl), new PropertyMetadata(null, new PropertyChangedCallback(OnIsAddChanged)));

        public BitmapImage ImageFile {
            get {
                return null;
            }
            // This setter writes straight to the inner image without going through SetValue, and
            // it ignores null, so the image already shown stays in place.
            set {
                BitmapImage value2 = value;
                if (value2 != null) {
                    AddImageControl.file = value2;
                    SetImageFeedResult(value2);
                }
            }
        }

        /// <summary>
        /// A null or non-BitmapImage value clears the shown image but leaves the static field as it
        /// was, for example set A then null gives an empty tile while file still holds A.
        /// </summary>
        private static async void OnImageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            if (d != null && d is AddImageControl) {
                BitmapImage bitmapImage = null;
                BitmapImage bitmapImage2 = e.NewValue as BitmapImage;
                if (bitmapImage2 != null) {
                    AddImageControl.file = bitmapImage2;
                    bitmapImage = bitmapImage2;
                }
                (d as AddImageControl).ImageForImage.Source = bitmapImage;
            }
        }

        public string IsAdd {
            get {
                return null;
            }
            set {
                string text = value;
                if (text != null && text == "true") {
                    this.BtnForImage.Visibility = Visibility.Collapsed;
                    this.BtnForAddImage.Visibility = Visibility.Visible;
                }
            }
        }

        private static async void OnIsAddChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            if (d != null && d is AddImageControl) {
                string text = e.NewValue as string;
                // The match is case-sensitive, so "True" changes nothing, and no value switches
                // the buttons back once add mode is on.
                if (text != null && text == "true") {
                    (d as AddImageControl).BtnForImage.Visibility = Visibility.Collapsed;
                    (d as AddImageControl).BtnForAddImage.Visibility = Visibility.Visible;
                }
            }
        }

        public AddImageControl() {
            this.InitializeComponent();
        }

        private async void SetImageFeedResult(BitmapImage imageFile) {
            this.ImageForImage.Source = imageFile;
        }

        public event EventHandler<AddImageControl.AddImageControlEventArgs> ImageClick;

        /// <summary>
        /// The delete event carries the image this tile shows.
        /// </summary>
        private void BtnForImageDelete_OnMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            // With no subscriber the click does nothing.
            if (this.ImageClick != null) {
                // The Source is cast with as, so any other ImageSource type is reported as a null
                // ImageFile.
                this.ImageClick(this, new AddImageControl.AddImageControlEventArgs(AddImageControl.ClickType.delete, this.ImageForImage.Source as BitmapImage));
            }
        }

        private void BtnForAddImage_OnMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            if (this.ImageClick != null) {
                // Add clicks never carry an image.
                this.ImageClick(this, new AddImageControl.AddImageControlEventArgs(AddImageControl.ClickType.add, null));
            }
        }

        public class AddImageControlEventArgs : EventArgs {
            public AddImageControl.ClickType ClickType {
                get;
                set;
            }

            public BitmapImage ImageFile {
                get;
                set;
            }

            public AddImageControlEventArgs(AddImageControl.ClickType type, BitmapImage imageFile) {
                this.ClickType = type;
                this.ImageFile = imageFile;
            }
        }

        public enum ClickType {
            delete,
            add
        }
    }
}
