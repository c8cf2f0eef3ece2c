/*
 * Checks the Gk ciphers: Igarashi against a fixed RC4 output, LHB encoding against a separately
 * built decoder under the YUYUYU key and IV, GK bodies under a session key, and bundles through
 * ToLFB and FromLFB.
 */
using System;
using System.IO;
using System.Text;
using biscuit.Data.Crypt;
using Gk;
using Xunit;

namespace Tests.Crypto
{
    public class GkTests
    {
        [Fact]
        public void IgarashiIsRc4()
        {
            // The published RC4 test vector: key "Key", plaintext "Plaintext".
            var crypted = new Igarashi("Key").Encrypt(Encoding.ASCII.GetBytes("Plaintext"), ENCODE.TAKEDA);
            Assert.Equal("BBF316E8D940AF0AD3", Convert.ToHexString(crypted));
        }

        [Fact]
        public void MasterDbEncodedWithLhbDecodesAsMasterDataStoreDoes()
        {
            var db = Encoding.UTF8.GetBytes(new string('x', 3000) + "SQLite format 3");
            var file = new LHB(new Igarashi(LHBParam.YUYUYU.key, KEY_REQUEST.ALL) { IV = LHBParam.YUYUYU.iv }).Encode(db);

            // MasterDataStore.dec
            var rc4 = new Igarashi(LHBParam.YUYUYU.key, KEY_REQUEST.ALL);
            rc4.IV = LHBParam.YUYUYU.iv;
            Assert.Equal(db, new LHB(rc4).Decode(ref file, false).Data);
        }

        [Fact]
        public void ApiBodyEncodedUnderTheSessionKeyDecodesOnlyUnderIt()
        {
            var body = Encoding.UTF8.GetBytes("{\"gk_key\":\"next\"}");
            var server = new GK();
            server.SetKey("session-key-1");
            var client = new GK();
            client.SetKey("session-key-1");
            Assert.Equal(body, client.Decode(server.Encode(body)));

            // After ResetKey the client no longer holds the session key, so the same server body
            // must fail with InvalidDataException instead of decoding to other bytes.
            client.ResetKey();
            Assert.Throws<InvalidDataException>(() => client.Decode(server.Encode(body)));
        }

        [Fact]
        public void BundleWrittenWithToLfbReadsBackThroughFromLfb()
        {
            var bundle = Encoding.UTF8.GetBytes("PK bundle bytes");
            var server = new GK();
            // The two-argument SetKey takes the master-data key and IV, where the previous test
            // passed a single session string.
            server.SetKey(LHBParam.YUYUYU.key, LHBParam.YUYUYU.iv);
            var stored = server.ToLFB(bundle);

            // AssetManager.AssetBundleLoad, case GK
            var gk = new GK();
            gk.SetKey(LHBParam.YUYUYU.key, LHBParam.YUYUYU.iv);
            Assert.Equal(bundle, gk.FromLFB(stored));
        }
    }
}
