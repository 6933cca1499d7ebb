/*
 * Displays an image from one of two string paths, preferring OriginSource over ThumSource whenever
 * it is non-empty. Both dependency properties share one change callback, so setting ThumSource
 * first shows it, later setting OriginSource replaces it, and clearing OriginSource falls back to
 * ThumSource.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace NorleDex.Common.ImageHelper
{
    /// <summary>
    /// 先显示缩略图、再显示原图的图片控件
    /// </summary>
    public class ImageHold : Image
    {
        public static readonly DependencyProperty OriginSourceProperty = DependencyProperty.Register(
            "OriginSource", typeof(string), typeof(ImageHold), new PropertyMetadata(null, OnSourceChanged));

        public static readonly DependencyProperty ThumSourceProperty = DependencyProperty.Register(
            "ThumSource", typeof(string), typeof(ImageHold), new PropertyMetadata(null, OnSourceChanged));

        public string OriginSource
        {
            get { return (string)GetValue(OriginSourceProperty); }
            set { SetValue(OriginSourceProperty, value); }
        }

        public string ThumSource
        {
            get { return (string)GetValue(ThumSourceProperty); }
            set { SetValue(ThumSourceProperty, value); }
        }

        private static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var image = (ImageHold)d;
            // Recomputed from both properties on every change, so the order in which they are set
            // does not matter.
            string path = string.IsNullOrEmpty(image.OriginSource) ? image.ThumSource : image.OriginSource;
            if (string.IsNullOrEmpty(path))
            {
                image.Source = null;
                return;
            }
            try
            {
                var uri = new Uri(path, UriKind.RelativeOrAbsolute);
                if (!uri.IsAbsoluteUri)
                {
                    uri = new Uri("pack://application:,,,/" + path.TrimStart('/'));
                }
                image.Source = new BitmapImage(uri);
            }
            catch
            {
                // A malformed path or a failed decode leaves the control blank instead of throwing
                // from the property setter.
                image.Source = null;
            }
        }
    }
}
