/*
 * Checks that two ciphers round-trip: Crypt's encryption of raw bytes, and AESThenHMAC's
 * password-based string sealing, which must also refuse a different password.
 */
using System.Text;
using Xunit;
using Y3.Encryption;

namespace Tests.Crypto
{
    public class AesTests
    {
        [Fact]
        public void AesRoundTripsThroughTheProjectsCryptWrapper()
        {
            var plain = Encoding.UTF8.GetBytes("{\"resource_version\":12}");
            var sealedBytes = Y3.Utils.Crypt.Encrypt(plain);
            Assert.NotEqual(plain, sealedBytes);
            Assert.Equal(plain, Y3.Utils.Crypt.Decrypt(sealedBytes));
        }

        [Fact]
        public void AesThenHmacOpensOnlyWithThePasswordItWasSealedWith()
        {
            // Called as Y3/Preferences/Pref.cs calls it.
            var xml = "<UserSetting><bgm>0.5</bgm></UserSetting>";
            var sealedText = AESThenHMAC.SimpleEncryptWithPassword(xml, "device-1", null);
            Assert.Equal(xml, AESThenHMAC.SimpleDecryptWithPassword(sealedText, "device-1", 0));
            // A different password yields null instead of text, and no exception reaches the
            // caller.
            Assert.Null(AESThenHMAC.SimpleDecryptWithPassword(sealedText, "device-2", 0));
        }
    }
}
