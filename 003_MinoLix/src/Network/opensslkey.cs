using System.Security.Cryptography;

namespace MinoLix.Network
{
    public static class opensslkey
    {
        /// <summary>
        /// Turns a PEM public key ("-----BEGIN PUBLIC KEY-----...", line breaks optional) into the
        /// XML form that RSA.FromXmlString reads.
        /// </summary>
        public static string startChange(string pemKey)
        {
            const string begin = "-----BEGIN PUBLIC KEY-----";
            const string end = "-----END PUBLIC KEY-----";
            string body = pemKey.Replace(begin, "").Replace(end, "").Replace("\r", "").Replace("\n", "").Trim();
            using (RSA rsa = RSA.Create())
            {
                rsa.ImportSubjectPublicKeyInfo(System.Convert.FromBase64String(body), out int _);
                return rsa.ToXmlString(false);
            }
        }
    }
}
