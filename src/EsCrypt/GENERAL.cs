using System;
using System.Text;

namespace EsCrypt
{
    /// <summary>
    /// SEED, then XOR with the same key bytes; Base64 text out. Decrypt undoes the two in reverse order.
    /// </summary>
    public static class GENERAL
    {
        public static string Encrypt(string strContent, string strKey)
        {
            byte[] pbUserKey = Encoding.UTF8.GetBytes(strKey);
            byte[] encBytes = SEED.Encrypt(Encoding.UTF8.GetBytes(strContent), pbUserKey);
            XOR.Crypt(ref encBytes, pbUserKey);
            return Convert.ToBase64String(encBytes);
        }

        public static string Decrypt(string strContent, string strKey)
        {
            byte[] pbUserKey = Encoding.UTF8.GetBytes(strKey);
            byte[] encBytes = Convert.FromBase64String(strContent);
            XOR.Crypt(ref encBytes, pbUserKey);
            return Encoding.UTF8.GetString(SEED.Decrypt(encBytes, pbUserKey));
        }
    }
}
