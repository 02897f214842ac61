/*
 * Encrypts text with DES and returns uppercase hex. The eight ASCII bytes of Key serve as both the
 * key and the IV. Base64Encode is a separate step that only encodes UTF-8 text as Base64.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Angel.Common
{
    /// <summary>
    /// 密码加密：DES加密后再做Base64编码存入数据库
    /// </summary>
    public class DESEncrypt
    {
        private const string Key = "AngelExm";

        /// <summary>
        /// DES加密，返回十六进制字符串
        /// </summary>
        public static string EncryptText(string text)
        {
            byte[] key = Encoding.ASCII.GetBytes(Key);
            using (DESCryptoServiceProvider des = new DESCryptoServiceProvider())
            using (MemoryStream ms = new MemoryStream())
            {
                // The CryptoStream must be disposed before ms is read, because disposal writes the
                // final padded block.
                using (CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(key, key), CryptoStreamMode.Write))
                {
                    byte[] input = Encoding.UTF8.GetBytes(text ?? string.Empty);
                    cs.Write(input, 0, input.Length);
                }
                // The default CBC mode with PKCS7 padding gives whole 8-byte blocks. A 9-byte
                // input becomes 16 bytes, which is 32 hex digits once the dashes of "0A-1B" style
                // output are removed.
                return BitConverter.ToString(ms.ToArray()).Replace("-", "");
            }
        }

        /// <summary>
        /// Base64编码
        /// </summary>
        public static string Base64Encode(string text)
        {
            // A null text throws here, unlike EncryptText, which treats null as empty.
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }
    }
}
