using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Y3.Encryption
{
    /// <summary>
    /// Encrypt-then-MAC of a string under a password. PBKDF2 (RFC) derives an AES-256 key and an
    /// HMAC-SHA256 key, each from its own random salt. The result is Base64 of
    /// nonSecretPayload | crypt salt | auth salt | IV | AES-CBC ciphertext | HMAC tag, the tag
    /// covering everything before it.
    /// </summary>
    public static class AESThenHMAC
    {
        const int SaltBytes = 16;
        const int KeyBytes = 32;
        const int Iterations = 10000;
        const int TagBytes = 32;

        public static string SimpleEncryptWithPassword(string secretMessage, string password, byte[] nonSecretPayload = null)
        {
            var payload = nonSecretPayload ?? new byte[0];
            byte[] cryptSalt, cryptKey, authSalt, authKey;
            using (var rfc = new RFC(password, SaltBytes, Iterations))
            {
                cryptSalt = rfc.Salt;
                cryptKey = rfc.GetBytes(KeyBytes);
            }
            using (var rfc = new RFC(password, SaltBytes, Iterations))
            {
                authSalt = rfc.Salt;
                authKey = rfc.GetBytes(KeyBytes);
            }
            var iv = RandomNumberGenerator.GetBytes(16);
            byte[] cipher;
            using (var aes = Aes.Create())
            {
                aes.Key = cryptKey;
                cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(secretMessage), iv);
            }
            var body = payload.Concat(cryptSalt).Concat(authSalt).Concat(iv).Concat(cipher).ToArray();
            return Convert.ToBase64String(body.Concat(HMACSHA256.HashData(authKey, body)).ToArray());
        }

        /// <summary>Null when the message was not encrypted under this password or was changed.</summary>
        public static string SimpleDecryptWithPassword(string encryptedMessage, string password, int nonSecretPayloadLength = 0)
        {
            var all = Convert.FromBase64String(encryptedMessage);
            int saltsAt = nonSecretPayloadLength, ivAt = saltsAt + 2 * SaltBytes, cipherAt = ivAt + 16;
            int tagAt = all.Length - TagBytes;
            if (tagAt < cipherAt + 16)
            {
                return null;
            }
            byte[] authKey, cryptKey;
            using (var rfc = new RFC(password, all.AsSpan(saltsAt + SaltBytes, SaltBytes).ToArray(), Iterations))
            {
                authKey = rfc.GetBytes(KeyBytes);
            }
            var tag = HMACSHA256.HashData(authKey, all.AsSpan(0, tagAt));
            if (!CryptographicOperations.FixedTimeEquals(tag, all.AsSpan(tagAt)))
            {
                return null;
            }
            using (var rfc = new RFC(password, all.AsSpan(saltsAt, SaltBytes).ToArray(), Iterations))
            {
                cryptKey = rfc.GetBytes(KeyBytes);
            }
            using (var aes = Aes.Create())
            {
                aes.Key = cryptKey;
                var plain = aes.DecryptCbc(all.AsSpan(cipherAt, tagAt - cipherAt), all.AsSpan(ivAt, 16));
                return Encoding.UTF8.GetString(plain);
            }
        }
    }
}
