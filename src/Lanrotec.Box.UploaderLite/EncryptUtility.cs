/*
 * Provides string helpers: a reversible character shift, hex formatting of bytes, and an MD5
 * digest rendered as hex. MD5Encode turns the text into UTF-8 bytes, hashes them through
 * MD5CryptoServiceProvider and hands the hash to GetEncryptedResult for hex output. CommonEncrypt
 * and CommonDecrypt are an inverse pair and share no state with the other helpers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Browser;
using System.Text;
using System.IO.IsolatedStorage;

namespace Lanrotec.Box.UploaderLite {
    public static class EncryptUtility {
        /// <summary>
        /// 获取数据的加密结果
        /// </summary>
        /// <param name="encryptedBytes">要进行加密的数据</param>
        /// <returns>加密后的字符串</returns>
        public static string GetEncryptedResult(byte[] encryptedBytes) {
            // Each byte becomes two lowercase hex digits, so 0x0A gives "0a" and the result is
            // twice as long as the input; an empty array gives an empty string.
            StringBuilder builder = new StringBuilder();

            for (int i = 0; i < encryptedBytes.Length; i++) {
                builder.AppendFormat("{0:x2}", encryptedBytes[i]);
            }

            return builder.ToString();
        }

        public static string CommonEncrypt(string data) {
            if (String.IsNullOrEmpty(data)) {
                throw new Exception("加密字符串不能为空");
            }

            string str = String.Empty;
            int len = data.Length;
            for (int i = 0; i < len; i++) {
                // Adds 8 to every char code, so "ab" becomes "ij"; CommonDecrypt subtracts the
                // same 8 to restore the text, and both throw on null or empty input.
                str += (char)(data[i] + 10 - 2);
            }

            return str;
        }

        public static string CommonDecrypt(string data) {
            if (String.IsNullOrEmpty(data)) {
                throw new Exception("加密字符串不能为空");
            }

            string str = String.Empty;
            int len = data.Length;
            for (int i = 0; i < len; i++) {
                str += (char)(data[i] - 10 + 2);
            }

            return str;
        }

        public static string MD5Encode(string data) {
            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] bytes;
            bytes = System.Text.Encoding.UTF8.GetBytes(data);
            return GetEncryptedResult(md5.ComputeHash(new System.IO.MemoryStream(bytes), null));
        }

    }

    public class WebMD5Provider {
        public WebMD5Provider() {
        }
    }

    public class MD5CryptoServiceProvider : MD5 {
        // Definition of constructor
        public MD5CryptoServiceProvider() {
        }

    }
}
