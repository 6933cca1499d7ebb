/*
 * Hashes a string with MD5 and returns it as lowercase hex. The input is encoded with the system
 * default code page, so non-ASCII text can hash differently under different locales. The 16 hash
 * bytes always give 32 characters.
 */
using System.Text;
using System.Security.Cryptography;

namespace NorleDex.Common
{
    public class Utils
    {
        #region MD5加密
        /// <summary>
        /// MD5加密
        /// </summary>
        /// <param name="strText"></param>
        /// <returns></returns>
        public static string MD5Encrypt(string strText)
        {
            MD5CryptoServiceProvider client = new MD5CryptoServiceProvider();
            byte[] s = client.ComputeHash(Encoding.Default.GetBytes(strText));
            //每个字节写成两位小写十六进制
            StringBuilder hex = new StringBuilder();
            foreach (byte b in s)
            {
                hex.Append(b.ToString("x2"));
            }
            return hex.ToString();
        }
        #endregion
    }
}
