/*
 * Picks image files with an open-file dialog filtered to jpg, jpeg, png, bmp and gif. ChooseImage
 * records each picked path in PublicStatic.FullNameList so that ToByte can later read the file by
 * its position in that list. The byte variant reads the file at once.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using NorleDex.Models;

namespace NorleDex.Expand
{
    /// <summary>
    /// 选择要上传的图片
    /// </summary>
    public static class ExpandForPostImage
    {
        /// <summary>
        /// 选择图片，并把完整路径记入 PublicStatic.FullNameList；取消时返回 null
        /// </summary>
        public static Task<BitmapImage> ChooseImage()
        {
            string fileName = ExpandForPostImageByte.ChooseFile();
            if (fileName == null)
            {
                // Cancelling the dialog yields a completed task with null, and nothing is added to
                // the list.
                return Task.FromResult<BitmapImage>(null);
            }
            var image = new BitmapImage();
            image.BeginInit();
            // OnLoad reads the whole image at EndInit, so the bitmap does not keep reading from
            // the file afterwards.
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.UriSource = new Uri(fileName);
            image.EndInit();
            PublicStatic.FullNameList.Add(fileName);
            return Task.FromResult(image);
        }
    }

    public static class ExpandForPostImageByte
    {
        /// <summary>
        /// 选择图片并读出其字节；取消时返回 null
        /// </summary>
        public static byte[] ChooseImage()
        {
            string fileName = ChooseFile();
            return fileName == null ? null : File.ReadAllBytes(fileName);
        }

        internal static string ChooseFile()
        {
            var dialog = new OpenFileDialog { Filter = "图片|*.jpg;*.jpeg;*.png;*.bmp;*.gif" };
            return dialog.ShowDialog() == true ? dialog.FileName : null;
        }
    }

    public static class ExpandForImageSaveOrRead
    {
        /// <summary>
        /// 读出第 index 张所选图片文件的字节
        /// </summary>
        public static Task<byte[]> ToByte(this BitmapImage image, int index)
        {
            // Reads on the thread pool. index must be a valid position in FullNameList, counted in
            // the order the images were chosen, or the list indexer throws.
            return Task.Run(() => File.ReadAllBytes(PublicStatic.FullNameList[index]));
        }
    }
}
