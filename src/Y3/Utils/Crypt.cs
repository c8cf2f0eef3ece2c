/*
 * Exposes byte-array encryption and decryption by delegating directly to an external AES helper.
 */
using System.Security.Cryptography;


namespace Y3.Utils
{
    public static class Crypt
    {
        public static byte[] Encrypt(byte[] target)
        {
            return biscuit.Data.Crypt.AES.EncryptAes(target);
        }

        public static byte[] Decrypt(byte[] target)
        {
            return biscuit.Data.Crypt.AES.DecryptAes(target);
        }
    }
}
