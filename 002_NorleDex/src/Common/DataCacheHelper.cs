/*
 * Persists and reloads whole strings as files under a fixed application-data subfolder. Both
 * writing and reading use the system default code page, so text round-trips on the same machine.
 * Both methods hide errors: saving returns false and reading returns an empty string, so an empty
 * result cannot be told apart from a missing or unreadable file.
 */
using System;
using System.IO;
using NorleDex.Common.Expand;
using System.Text;

namespace NorleDex.Common
{
    public class DataCacheHelper
    {
        #region 数据存取方法
        /// <summary>
        /// 本地存储路径
        /// </summary>
        public static string LocalFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Ixrelor2In1\\";

        /// <summary>
        /// 保存字符串到本地方法
        /// </summary>
        /// <param name="fileName">文件名</param>
        /// <param name="dataString">数据</param>
        /// <returns></returns>
        public static bool SaveDataStringToLocal(string fileName, string dataString)
        {
            try
            {
                // FileMode.Create overwrites any existing file. The folder must already exist;
                // otherwise the save fails and returns false.
                using (FileStream fs = new FileStream(LocalFolder + fileName, FileMode.Create))
                {
                    using (StreamWriter sw = new StreamWriter(fs, Encoding.Default))
                    {
                        //开始写入
                        sw.Write(dataString);
                    }
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 读取本地字符串方法
        /// </summary>
        /// <param name="fileName">文件名</param>
        /// <returns>结果值</returns>
        public static string ReadDataStringFromLocal(string fileName)
        {
            try
            {
                using (StreamReader sr = new StreamReader(LocalFolder + fileName, Encoding.Default))
                {
                    return sr.ReadToEnd();
                }
            }
            catch
            {
                return string.Empty;
            }
        }

        #endregion
    }
}
