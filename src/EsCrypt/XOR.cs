using System;
using System.Text;

namespace EsCrypt
{
    /// <summary>
    /// Repeating-key XOR: applying it twice with the same key restores the data.
    /// </summary>
    public static class XOR
    {
        public static string Encrypt(string strContent, string strKey)
        {
            byte[] pbData = Encoding.UTF8.GetBytes(strContent);
            Crypt(ref pbData, Encoding.UTF8.GetBytes(strKey));
            return Convert.ToBase64String(pbData);
        }

        public static string Decrypt(string strContent, string strKey)
        {
            byte[] pbData = Convert.FromBase64String(strContent);
            Crypt(ref pbData, Encoding.UTF8.GetBytes(strKey));
            return Encoding.UTF8.GetString(pbData);
        }

        /// <summary>XORs each byte in place with the key byte at its index modulo the key length.</summary>
        public static void Crypt(ref byte[] pbData, byte[] pbKey)
        {
            for (int i = 0; i < pbData.Length; i++)
                pbData[i] ^= pbKey[i % pbKey.Length];
        }
    }
}
