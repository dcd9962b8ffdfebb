/*
 * Static helpers that turn strings into SHA-1 hex digests, DES-encrypt strings to hex or Base64
 * text and decrypt them back, binary-serialize objects to Base64, and gunzip Base64 text. Both
 * EncryptStr overloads share one SHA-1 instance, made in the static constructor, and each use of
 * it is under a lock on that instance. Each DES method builds a provider from the key string's
 * bytes and uses the same bytes as key and IV. A decrypt call therefore needs the same key string
 * and the matching text form (hex or Base64) as its encrypt call. Strings are converted with
 * Encoding.Default except in the salted hash.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;

namespace Lanrotec.Core.Security
{
    public class Encrypt
    {
        public const string DesKey = "CHANGEME";
        public const string LoginDesKey = "CHANGEME";

        /// <summary>  
        /// SHA1 加密，返回大写字符串  
        /// </summary>  
        /// <param name="Source">待加密的字符串</param>  
        public static string EncryptStr(string Source)
        {
            // SHA-1 gives 20 bytes, and BitConverter.ToString renders them as "AB-CD-..." in
            // uppercase. Removing the dashes leaves 40 hex characters. The lock serializes callers
            // on the one shared instance.
            lock (hashAlgorithm) return BitConverter.ToString(hashAlgorithm.ComputeHash(Encoding.Default.GetBytes(Source))).Replace("-", "");
        }

        /// <summary>  
        /// SHA1 加密，返回大写字符串  
        /// </summary>  
        /// <param name="password">需要加密字符串</param>  
        /// <param name="salt">盐值</param>  
        /// <returns>返回40位大写字符串</returns>  
        public static string EncryptStr(string password, string salt)
        {
            // The salt is taken as ASCII and the password as UTF-16LE, with the salt first. For
            // example, salt "ab" and password "x" hash the bytes 61 62 78 00.
            var saltBytes = Encoding.ASCII.GetBytes(salt);
            var passwordBytes = Encoding.Unicode.GetBytes(password);
            var combinedBytes = new byte[saltBytes.Length + passwordBytes.Length];
            Array.Copy(saltBytes, combinedBytes, saltBytes.Length);
            Array.Copy(passwordBytes, 0, combinedBytes, saltBytes.Length, passwordBytes.Length);
            lock (hashAlgorithm) return BitConverter.ToString(hashAlgorithm.ComputeHash(combinedBytes)).Replace("-", "");
        }

        /// <summary>
        /// Set once by the static constructor; it also serves as the lock object for hashing.
        /// </summary>
        private static HashAlgorithm hashAlgorithm;

        static Encrypt()
        {
            hashAlgorithm = new SHA1Managed();
        }

        /// <summary>
        /// 参数不能为 null.
        /// </summary>
        private bool VerifyHash(string password, string hash)
        {
            // The comparison is ordinal, so the stored hash must be the 40-character uppercase
            // form without dashes that EncryptStr produces.
            var hashOfInput = EncryptStr(password);

            return hashOfInput == hash;
        }

        /// <summary>
        /// 参数不能为 null.
        /// </summary>
        private bool VerifySaltedHash(string password, string hash)
        {
            // The salt is always the DesKey constant.
            var hashOfInput = EncryptStr(password, DesKey);

            return hashOfInput == hash;
        }

        /// <summary>
        /// Des加密
        /// </summary>
        public static string DesEncrypt(string pToEncrypt, string sKey)
        {
            //声明一个带密钥和初始值的算法。(DES/CBC-CBC模式，初始值与密钥相同)  
            var des = new DESCryptoServiceProvider
            {
                Key = Encoding.Default.GetBytes(sKey),
                IV = Encoding.Default.GetBytes(sKey)
            };

            //实例一个Byte类型的数组，将所需加密字符串存储。  
            byte[] inputByteArray;

            inputByteArray = Encoding.Default.GetBytes(pToEncrypt);

            //实例一个 Des 加密对象，并设定 输出流输出到 二进制存储。  

            var ms = new MemoryStream();

            var cs = new CryptoStream(ms, des.CreateEncryptor(), CryptoStreamMode.Write);

            //将 你 加密的字符串  写入加密工具  

            cs.Write(inputByteArray, 0, inputByteArray.Length);

            // FlushFinalBlock writes the last block with the provider's default PKCS7 padding, so
            // output grows to the next multiple of 8 bytes. A 5-byte input becomes 8 bytes, that
            // is, 16 hex characters.
            cs.FlushFinalBlock();

            var ret = new StringBuilder();

            var array = ms.ToArray();

            foreach (var b in array)

            {

                // Each byte becomes two uppercase hex digits, the form DesDecrypt parses back.
                ret.AppendFormat("{0:X2}", b);

            }

            return ret.ToString();
        }

        /// <summary>  
        /// 使用DES解密  
        /// </summary>  
        /// <param name="pToDecrypt">要解密的字符串</param>  
        /// <param name="sKey">密钥</param>  
        /// <returns></returns>   
        public static string DesDecrypt(string pToDecrypt, string sKey)
        {
            // DES uses a 64-bit key and block, so sKey must encode to exactly 8 bytes for both Key
            // and IV.
            var des = new DESCryptoServiceProvider
            {
                Key = Encoding.Default.GetBytes(sKey),
                IV = Encoding.Default.GetBytes(sKey)
            };

            // Hex pairs are turned back into bytes, so "0AFF" gives 0x0A and 0xFF. Integer
            // division drops an odd trailing character.
            var len = pToDecrypt.Length / 2;

            var inputByteArray = new byte[len];

            for (var x = 0; x < len; x++)
            {

                var i = Convert.ToInt32(pToDecrypt.Substring(x * 2, 2), 16);

                inputByteArray[x] = (byte)i;

            }

            //建立加密对象的密钥和偏移量，此值重要，不能修改

            //实例 stream 加密 对象  

            var ms = new MemoryStream();

            //this stream 参数设置 加密  和输出位置 以及加密 工具。  

            var cs = new CryptoStream(ms, des.CreateDecryptor(), CryptoStreamMode.Write);

            //写入待解密的数据  

            cs.Write(inputByteArray, 0, inputByteArray.Length);

            // Here the padding is checked and stripped. A wrong key or truncated input usually
            // fails that check and throws.
            cs.FlushFinalBlock();

            return Encoding.Default.GetString(ms.ToArray());
        }

        /// <summary>
        /// BinaryFormatter needs the object's type to be serializable. DeserializeBase64 reverses
        /// this step.
        /// </summary>
        public static string SerializeBase64(object o)
        {
            using (var memStream = new MemoryStream())
            {
                var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();

                formatter.Serialize(memStream, o);

                return Convert.ToBase64String(memStream.ToArray());
            }
        }

        public static object DeserializeBase64(string base64)
        {
            using (var memStream = new MemoryStream(Convert.FromBase64String(base64)))
            {
                var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();

                return formatter.Deserialize(memStream);
            }
        }


        /// <summary>
        /// 解密压缩过的字符串
        /// </summary>
        /// <param name="oldStr"></param>
        /// <returns></returns>
        public static string CompressDecode(string oldStr)
        {
            // The input must be Base64 of GZip data. The unpacked bytes are decoded with
            // Encoding.Default, so the producer must have used the same encoding.
            var compressed = Convert.FromBase64String(oldStr);

            using (var ms = new MemoryStream())
            {
                byte[] buffer;
                // 用于读取压缩的数据
                using (var ds = new GZipStream(new MemoryStream(compressed), CompressionMode.Decompress))
                {
                    // 将解压后的数据写入内存流
                    ds.CopyTo(ms);
                }
                // 转换解压后的数据为Byte数组
                buffer = ms.ToArray();

                return Encoding.Default.GetString(buffer);
            }
        }

        public static string EncryptToBase64(string pToEncrypt, string sKey)
        {
            try
            {
                var des = new DESCryptoServiceProvider
                {
                    Key = Encoding.Default.GetBytes(sKey),
                    IV = Encoding.Default.GetBytes(sKey)
                };

                var inputByteArray = Encoding.Default.GetBytes(pToEncrypt);

                var ms = new MemoryStream();

                var cs = new CryptoStream(ms, des.CreateEncryptor(), CryptoStreamMode.Write);

                cs.Write(inputByteArray, 0, inputByteArray.Length);
                cs.FlushFinalBlock();
                cs.Close();

                return Convert.ToBase64String(ms.ToArray());
            }
            catch (Exception ex)
            {
                // Callers catch a plain Exception carrying only the original message, not the
                // original exception type.
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// Reverses EncryptToBase64 and needs the same 8-byte key string.
        /// </summary>
        public static string DecryptFromBase64(string pToDecrypt, string sKey)
        {
            try
            {
                var des = new DESCryptoServiceProvider
                {
                    Key = Encoding.Default.GetBytes(sKey),
                    IV = Encoding.Default.GetBytes(sKey)
                };

                var inputByteArray = Convert.FromBase64String(pToDecrypt);

                var ms = new MemoryStream();

                var cs = new CryptoStream(ms, des.CreateDecryptor(), CryptoStreamMode.Write);

                cs.Write(inputByteArray, 0, inputByteArray.Length);

                cs.FlushFinalBlock();

                return Encoding.Default.GetString(ms.ToArray());
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }
    }
}
