namespace Lanrotec.Core.Security
{
    /// <summary>
    /// 以固定密钥做 DES 加解密
    /// </summary>
    public class DES
    {
        private readonly string key;

        public DES(string key)
        {
            this.key = key;
        }

        public string Encrypt(string text)
        {
            // The result is uppercase hex, and Decrypt expects that same form.
            return Security.Encrypt.DesEncrypt(text, key);
        }

        public string Decrypt(string text)
        {
            return Security.Encrypt.DesDecrypt(text, key);
        }
    }
}
