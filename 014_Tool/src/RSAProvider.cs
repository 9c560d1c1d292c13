/*
 * Encrypts and decrypts short strings with an RSA key pair kept in a named Windows key container,
 * so the same container name yields the same key across calls and runs on the machine. Ciphertext
 * travels as Base64.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Tool
{
    /// <summary>
    /// RSA加密解密
    /// </summary>
    public class RSAProvider
    {
        /// <summary>
        /// Both methods use this container name, so decrypting works only with the container that
        /// was used to encrypt.
        /// </summary>
        const string key = "hs_server_rsa";

        /// <summary>
        /// RSA加密
        /// </summary>
        /// <param name="express">加密值</param>
        /// <returns>加密后的Base64字符串</returns>
        public static string Encryption(string express)
        {
            // Null, empty or whitespace-only input returns null without touching the key
            // container.
            if (string.IsNullOrWhiteSpace(express))
            {
                return null;
            }
            CspParameters m_param = new CspParameters();
            m_param.KeyContainerName = key;
            // Opening the provider with this container name loads the stored key pair, or creates
            // and stores one if the container does not exist yet.
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(m_param))
            {
                // Encoding.Default follows the system setting, and Decrypt uses the same encoding
                // to turn the bytes back into text.
                byte[] data = Encoding.Default.GetBytes(express);
                // false selects PKCS#1 v1.5 padding. Input longer than the key size minus 11
                // bytes, for example 117 bytes for a 1024-bit key, makes Encrypt throw, and this
                // method does not catch it.
                byte[] cipher = rsa.Encrypt(data, false);
                return Convert.ToBase64String(cipher);
            }
        }

        /// <summary>
        /// RSA解密
        /// </summary>
        /// <param name="ciphertext">代解密Base64字符串</param>
        /// <returns>解密后的值</returns>
        public static string Decrypt(string ciphertext)
        {
            if (string.IsNullOrWhiteSpace(ciphertext))
            {
                return null;
            }
            try
            {
                CspParameters m_param = new CspParameters();
                m_param.KeyContainerName = key;
                using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(m_param))
                {
                    byte[] cipher = Convert.FromBase64String(ciphertext);
                    byte[] data = rsa.Decrypt(cipher, false);
                    return Encoding.Default.GetString(data);
                }
            }
            catch (Exception)
            {
                // Bad Base64, a wrong key or failed padding all end up as null, the same result as
                // empty input.
                return null;
            }
        }
    }
}
