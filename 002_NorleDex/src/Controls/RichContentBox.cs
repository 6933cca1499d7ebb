/*
 * Displays a list of discussion content items as a wrapping run of emoticon images and text
 * blocks. Assigning a new list to the RichContent dependency property and the Loaded handler both
 * call SetRichContent. That method discards every existing child before adding new ones, so the
 * panel shows only the latest list.
 */
using NorleDex.Common.Models.ArticleDetail;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System;
using System.Windows.Media.Imaging;

namespace NorleDex.Controls
{
    public class RichContentBox : WrapPanel
    {
        public static readonly DependencyProperty RichContentProperty =
            DependencyProperty.Register(nameof(RichContent),
                typeof(List<DiscussItemDetail>), typeof(RichContentBox),
                new PropertyMetadata(null, OnRichContentChanged));

        /// <summary>
        /// WPF calls this only when the stored value changes, so assigning the same list instance
        /// again, or adding items to it in place, does not rebuild the children; a null new value
        /// just clears them.
        /// </summary>
        private static void OnRichContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d != null && d is RichContentBox)
                (d as RichContentBox).SetRichContent((List<DiscussItemDetail>)e.NewValue);
        }

        public List<DiscussItemDetail> RichContent
        {
            get => (List<DiscussItemDetail>)GetValue(RichContentProperty);
            set => SetValue(RichContentProperty, value);
        }

        public RichContentBox()
        {
        }

        /// <summary>
        /// Rebuilds from whatever list the property currently holds, through the same path as a
        /// property change.
        /// </summary>
        private void RichContentBox_Loaded(object sender, RoutedEventArgs e)
        {
            SetRichContent(RichContent);
        }

        /// <summary>
        /// Replaces the children with one child per recognised item. An exception outside the
        /// emoticon block stops the rest of the list, and children already added stay.
        /// </summary>
        private void SetRichContent(List<DiscussItemDetail> list)
        {
            try
            {
                Children.Clear();
                if (list == null) return;
                for (int i = 0; i < list.Count; i++)
                {
                    DiscussItemDetail content = list[i];
                    // A null item or a null type throws here, and the outer catch then ends the
                    // loop with earlier children left in place; types other than "em" and "string"
                    // add nothing.
                    if (content.type.Equals("em"))
                    {
                        try
                        {
                            var img = new Image();
                            // The emoticon name is read from img, so an img of "x" loads
                            // "/Assets/Em/x.png"; the fixed 23 by 23 size gives every emoticon the
                            // same footprint whatever the image's own size.
                            img.Source = new BitmapImage(new Uri($"/Assets/Em/{content.img}.png", UriKind.Relative));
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
                            LineHeight = 25,
                            TextWrapping = TextWrapping.Wrap,
                            FontFamily = new FontFamily("微软雅黑")
                        };
                        Children.Add(txt);
                    }
                }
            }
            catch
            {
            }
        }
    }
}
