/*
 * Encrypts a string into a file and decrypts it back with Rijndael, using a 256-bit key and a
 * fixed built-in password. EncryptFile writes a 16-byte IV, then a 16-byte salt, then the
 * ciphertext of the UTF-16 text followed by its 32-byte SHA-256 hash. DecryptFile reads the same
 * layout in the same order. The key is rebuilt from the password and the per-file salt, so both
 * sides must go through CreateRijndael with identical parameters.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace NorleDex.Common
{
    /// <summary>
    /// 加密解密工具类
    /// 密码存取算法
    /// 加密：256位AES加密，128位随机盐和128位随机IV存储在加密文件中的开始公共块,明文SHA256哈希存储在加密文件结尾处
    /// 解密：解密前先读取公共块，还原密码
    /// </summary>
    public class CryptoHelp
    {
        /// <summary>
        /// 缓冲区大小
        /// </summary>
        private const int BUFFER_SIZE = 131072;

        //随机数生成器
        private static System.Security.Cryptography.RandomNumberGenerator rand = new RNGCryptoServiceProvider();

        //使用的默认密码
        private const string PASSWORD = "<PASSWORD>";

        /// <summary>
        /// 比较字节数组方法
        /// </summary>
        /// <param name="b1"></param>
        /// <param name="b2"></param>
        /// <returns></returns>
        private static bool CheckByteArrays(byte[] b1, byte[] b2)
        {
            // Arrays of different length are unequal at once; otherwise the first differing byte
            // returns false.
            if (b1.Length == b2.Length)
            {
                for (int i = 0; i < b1.Length; ++i)
                {
                    if (b1[i] != b2[i])
                        return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// 创建一个RijndaelManaged类
        /// 用密码和salt获得密钥
        /// </summary>
        private static SymmetricAlgorithm CreateRijndael(string password, byte[] salt)
        {
            // 1000 SHA-256 iterations stretch the password with the salt. The same password and
            // salt always give the same key, which decryption depends on.
            var pdb = new PasswordDeriveBytes(password, salt, "SHA256", 1000);

            Rijndael r = Rijndael.Create();
            // 8 * 32 = 256 bits, matching the 32 key bytes taken on the next line.
            r.KeySize = 8 * 32;
            r.Key = pdb.GetBytes(32);
            r.Padding = PaddingMode.PKCS7;

            return r;
        }

        /// <summary>
        ///生成随机字节
        /// </summary>
        /// <param name="count"></param>
        /// <returns></returns>
        private static byte[] GenerateRandomBytes(int count)
        {
            var buffer = new byte[count];
            // Bytes come from the shared cryptographic random generator, so each encrypted file
            // gets a fresh IV and salt.
            rand.GetBytes(buffer);
            return buffer;
        }

        /// <summary>
        /// 加密文件返回SHA256哈希值以及存储盐和IV
        /// </summary>
        public static void EncryptFile(string sInfo, string outFile)
        {
            string password = PASSWORD;
            using (var outFs = File.Create(outFile))
            {
                //定义缓冲区
                var buffer = new byte[BUFFER_SIZE];

                //生成一个128位的随机数据块，开始时储存IV和SALT

                var iv = GenerateRandomBytes(16);
                var salt = GenerateRandomBytes(16);

                var r = CreateRijndael(password, salt);
                r.IV = iv;
                // The IV and the salt are written unencrypted, in that order, before any
                // ciphertext. DecryptFile reads them back in the same order.
                outFs.Write(iv, 0, iv.Length);
                outFs.Write(salt, 0, salt.Length);

                //计算传进来的sInfo
                var hash = System.Security.Cryptography.SHA256.Create();
                //加密并写入文件
                using (var outStreamEncrypted = new CryptoStream(outFs, r.CreateEncryptor(), CryptoStreamMode.Write))
                {

                    // This second CryptoStream over Stream.Null only feeds the plaintext through
                    // the hash. Closing it finalizes hash.Hash before that value is read below.
                    using (var outStreamHash = new CryptoStream(Stream.Null, hash, CryptoStreamMode.Write))
                    //将数据加密到文件，同时计算Hash值
                    {
                        // Encoding.Unicode is UTF-16 with two bytes per char, so "ab" becomes 4
                        // bytes. Decryption must use the same encoding.
                        buffer = Encoding.Unicode.GetBytes(sInfo);

                        outStreamEncrypted.Write(buffer, 0, buffer.Length);
                        outStreamHash.Write(buffer, 0, buffer.Length);
                        outStreamHash.Flush();
                        outStreamHash.Close();

                        //写入哈希代码
                        var hashBytes = hash.Hash;
                        // The 32-byte hash is written inside the encrypted stream after the text,
                        // so it becomes the last 32 plaintext bytes.
                        outStreamEncrypted.Write(hashBytes, 0, hashBytes.Length);
                        outStreamEncrypted.Flush();
                        // Closing the stream flushes the final PKCS7-padded block into the file.
                        outStreamEncrypted.Close();
                    }
                }
            }

        }

        /// <summary>
        /// 解密文件返回SHA256哈希值以及存储盐和IV
        /// </summary>
        public static string DecryptFile(string inFile)
        {
            string password = PASSWORD;
            string str = string.Empty;
            using (var inFs = File.OpenRead(inFile))
            {
                //定义缓冲区
                var buffer = new byte[BUFFER_SIZE];

                //读取生成的随机数据块，开始时储存IV和SALT
                //存储IV
                var iv = new byte[16];
                // The first 32 bytes are read back as IV and then salt, before the key can be
                // rebuilt.
                inFs.Read(iv, 0, 16);
                //存储SALT
                var salt = new byte[16];
                inFs.Read(salt, 0, 16);

                var r = CreateRijndael(password, salt);
                r.IV = iv;
  
                //创建CryptoStream
                using (var inStreamDecrypt = new CryptoStream(inFs, r.CreateDecryptor(), CryptoStreamMode.Read))
                { 
                    //从CypherStream读取块
                    int read, total = 0;
                    // Reads accumulate into the single 131072-byte buffer, so the whole plaintext,
                    // including the hash, has to fit in it.
                    while ((read = inStreamDecrypt.Read(buffer, total, buffer.Length - total)) > 0)
                    {
                        // total becomes the plaintext length, and the trailing 32 hash bytes are
                        // then cut off. For example, 52 decrypted bytes yield 20 bytes, or 10
                        // characters, of text.
                        total += read;
                    }
                    //去掉末尾的 SHA256 校验值
                    str = Encoding.Unicode.GetString(buffer, 0, total - 32);
                }
            }

            return str;
        }
    }
}
