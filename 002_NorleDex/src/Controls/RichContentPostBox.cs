/*
 * Renders a list of post content items as a wrapping sequence of emoticons, text and large
 * pictures, in list order. A new RichContent list or the Loaded handler calls SetRichContent,
 * which clears the panel and rebuilds it from scratch. Picture items become bitmaps through
 * ExpandForConvert.ToUri and ExpandForImageUri.ToBitmapImage.
 */
using NorleDex.Common.Models.Bbs;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using NorleDex.Expand;
using NorleDex.Common.Expand;
using System.Windows.Media.Imaging;
using System;

namespace NorleDex.Controls
{
    public class RichContentPostBox : WrapPanel
    {
        public static readonly DependencyProperty RichContentProperty =
            DependencyProperty.Register(nameof(RichContent),
                typeof(List<DtaComtContent>), typeof(RichContentPostBox),
                new PropertyMetadata(null, OnRichContentChanged));

        /// <summary>
        /// Runs only when the property value changes, so editing the existing list in place leaves
        /// the displayed children stale until a different list is assigned.
        /// </summary>
        private static void OnRichContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d != null && d is RichContentPostBox)
                (d as RichContentPostBox).SetRichContent((List<DtaComtContent>)e.NewValue);
        }

        public List<DtaComtContent> RichContent
        {
            get => (List<DtaComtContent>)GetValue(RichContentProperty);
            set => SetValue(RichContentProperty, value);
        }

        public RichContentPostBox()
        {
        }

        private void RichContentPostBox_Loaded(object sender, RoutedEventArgs e)
        {
            SetRichContent(RichContent);
        }

        /// <summary>
        /// Replaces the children with one child per recognised item and ignores unknown types. Only emoticon failures
        /// are skipped one at a time. Any other exception ends the rest of the list, and children
        /// already added stay.
        /// </summary>
        private void SetRichContent(List<DtaComtContent> list)
        {
            try
            {
                Children.Clear();
                if (list == null) return;
                for (int i = 0; i < list.Count; i++)
                {
                    DtaComtContent content = list[i];
                    // A null item or a null type throws and is caught by the outer catch, which
                    // ends the loop early.
                    if (content.type.Equals("em"))
                    {
                        try
                        {
                            var img = new Image();
                            // Unlike RichContentBox, the emoticon name is read from str, not img;
                            // a str of "x" resolves to "/Assets/Em/x.png".
                            img.Source = new BitmapImage(new Uri($"/Assets/Em/{content.str}.png", UriKind.Relative));
                            img.Width = 23;
                            img.Height = 23;
                            img.Margin = new Thickness(2, 0, 2, 2);
                            Children.Add(img);
                        }
                        catch (Exception)
                        {
                            continue;
                        }
                    }
                    else if (content.type.Equals("string"))
                    {
                        var txt = new TextBlock()
                        {
                            Text = content.str,
                            FontSize = 16,
                            Foreground = new SolidColorBrush(Color.FromArgb(255, 93, 93, 93)),
                            LineHeight = 27,
                            TextWrapping = TextWrapping.Wrap,
                            FontFamily = new FontFamily("微软雅黑")
                        };
                        Children.Add(txt);
                    }
                    else if (content.type.Equals("image"))
                    {
                        var img = new Image()
                        {
                            Margin = new Thickness(5),
                        };
                        // The element is fixed at 500 by 375, and Uniform scales the picture to
                        // fit inside while keeping its aspect ratio: a 1000 by 500 source is drawn
                        // at 500 by 250.
                        img.Height = 375;
                        img.Width = 500;
                        img.Stretch = Stretch.Uniform;
                        // Any exception from the URI conversion or the bitmap creation is not
                        // caught locally, so it stops processing of every remaining item.
                        img.Source = ExpandForImageUri.ToBitmapImage(ExpandForConvert.ToUri(content.img));

                        Children.Add(img);
                    }
                }
            }
            catch
            {
            }
        }
    }
}
