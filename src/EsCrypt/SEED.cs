using System;
using System.Text;

using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;

namespace EsCrypt
{
    /// <summary>
    /// SEED-128 (RFC 4269) in CBC mode with an all-zero IV. The cipher core is BouncyCastle's SeedEngine.
    /// Only the first 16 bytes of the key are used; a shorter key is filled with zero bytes.
    /// </summary>
    public static class SEED
    {
        public static string Encrypt(string strContent, string strKey)
        {
            byte[] encBytes = Encrypt(Encoding.UTF8.GetBytes(strContent), Encoding.UTF8.GetBytes(strKey));
            return Convert.ToBase64String(encBytes);
        }

        public static string Decrypt(string strContent, string strKey)
        {
            byte[] decBytes = Decrypt(Convert.FromBase64String(strContent), Encoding.UTF8.GetBytes(strKey));
            return Encoding.UTF8.GetString(decBytes);
        }

        /// <summary>With bPadding, PKCS#7 padding is added; without it, the data must be whole blocks.</summary>
        public static byte[] Encrypt(byte[] pbData, byte[] pbUserKey, bool bPadding = true)
        {
            return Crypt(true, pbData, pbUserKey, bPadding);
        }

        /// <summary>With bPadding, PKCS#7 padding is checked and removed; without it, nothing is removed.</summary>
        public static byte[] Decrypt(byte[] pbData, byte[] pbUserKey, bool bPadding = true)
        {
            return Crypt(false, pbData, pbUserKey, bPadding);
        }

        private static byte[] Crypt(bool bEncrypt, byte[] pbData, byte[] pbUserKey, bool bPadding)
        {
            byte[] pbKey = new byte[16];
            Array.Copy(pbUserKey, pbKey, Math.Min(pbUserKey.Length, pbKey.Length));

            CbcBlockCipher cbc = new CbcBlockCipher(new SeedEngine());
            BufferedBlockCipher cipher = bPadding
                ? new PaddedBufferedBlockCipher(cbc, new Pkcs7Padding())
                : new BufferedBlockCipher(cbc);
            cipher.Init(bEncrypt, new ParametersWithIV(new KeyParameter(pbKey), new byte[16]));
            return cipher.DoFinal(pbData);
        }
    }
}
