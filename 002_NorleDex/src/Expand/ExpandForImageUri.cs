/*
 * Builds bitmaps and image brushes from URIs, returning a null bitmap instead of throwing for a
 * null URI or one that BitmapImage rejects.
 */
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using NorleDex.Common.Expand;

namespace NorleDex.Expand
{
    /// <summary>
    /// 图片地址扩展
    /// </summary>
    public static class ExpandForImageUri
    {
        public static BitmapImage ToBitmapImage(this Uri uri)
        {
            if (uri == null)
            {
                return null;
            }
            try
            {
                return new BitmapImage(uri);
            }
            catch
            {
                return null;
            }
        }

        public static ImageBrush ToImageBrush(string path)
        {
            // A failed load reaches the brush as a null image source.
            return new ImageBrush(path.ToUri().ToBitmapImage());
        }
    }
}
