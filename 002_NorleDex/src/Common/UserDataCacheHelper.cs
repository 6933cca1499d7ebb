/*
 * Stores one signed-in user's name, password and login type in a file under the roaming
 * application data folder, and reads or clears it again. The static constructor makes sure the
 * folder and an empty file exist. GetClientUsers treats an empty file as no user. SetClientUsers
 * writes the three values as one comma-joined string through CryptoHelp, and ClearClientUsers
 * empties the file by recreating it.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace NorleDex.Common
{
    public class UserDataCacheHelper
    {
        public static string LocalFolder;
        public static string LocalUserInfoFile;

        static UserDataCacheHelper()
        {
            LocalFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Ixrelor2In1";
            LocalUserInfoFile = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Ixrelor2In1\\UserData.dat";

            if (!Directory.Exists(LocalFolder))
            {
                Directory.CreateDirectory(LocalFolder);
            }

            if (!File.Exists(LocalUserInfoFile))
            {
                // Dispose closes the handle File.Create opens, so later reads and deletes are not
                // blocked by it.
                File.Create(LocalUserInfoFile).Dispose();
            }
        }


        /// <summary>
        /// 从本地获取用户资料信息
        /// </summary>
        public static UserData GetClientUsers()
        {
            try
            {
                string content = string.Empty;
                if (File.Exists(LocalUserInfoFile))
                {
                    content = File.ReadAllText(LocalUserInfoFile).Trim();
                }

                // An empty or whitespace-only file means nothing is saved, so null is returned
                // without calling DecryptFile.
                if (content.Length > 0)
                {
                    content = CryptoHelp.DecryptFile(LocalUserInfoFile);

                    string[] data = content.Split(',');

                    // Only the first three comma-separated parts are used; fewer than three
                    // throws, and the catch turns that into null.
                    return new UserData(data[0], data[1], data[2]);
                }
            }
            catch
            {
                return null;
            }
            return null;
        }

        /// <summary>
        /// 写入用户数据到文件中
        /// </summary>
        /// <param name="data">用户数据</param>
        /// <returns></returns>
        public static bool SetClientUsers(UserData data)
        {
            try
            {

                StringBuilder sb = new StringBuilder();
                // A null data argument throws here, and the method returns false.
                sb.Append(data.UserName + "," + data.Password + "," + data.LoginType);
                CryptoHelp.EncryptFile(sb.ToString(), LocalUserInfoFile);

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 清除缓存的数据
        /// </summary>
        public static bool ClearClientUsers()
        {
            try
            {
                if (File.Exists(LocalUserInfoFile))
                {
                    File.Delete(LocalUserInfoFile);
                    // Recreating an empty file keeps the state the constructor sets up, so
                    // GetClientUsers later returns null; if the file is already gone, nothing is
                    // created and true is returned.
                    File.Create(LocalUserInfoFile).Dispose();
                }
            }
            catch
            {
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Plain holder for the three strings, in the order the cache file stores them.
    /// </summary>
    public class UserData
    {
        string _userName;
        string _password;
        string _loginType;

        public UserData(string username, string password, string logintype)
        {
            this._userName = username;
            this._password = password;
            this._loginType = logintype;
        }

        public string UserName
        {
            get { return _userName; }
            set { _userName = value; }
        }

        public string Password
        {
            get { return _password; }
            set { _password = value; }
        }

        public string LoginType
        {
            get { return _loginType; }
            set { _loginType = value; }
        }
    }
}
