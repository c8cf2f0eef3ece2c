/*
 * Writes the server's encoded master databases where DownloadManager expects them, with a
 * .compress suffix, and checks that MasterDataStore.Init loads them and returns the same card as a
 * direct query. It then checks that one altered byte makes Init fail with its own message.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;
using Y3.Data;
using Y3.Download;

namespace Tests.Data
{
    public class MasterDataStoreTests
    {
        public MasterDataStoreTests() { Engine.Reset(); }

        [Fact]
        public void MasterDatabasesTheServerEncodesLoadThroughMasterDataStore()
        {
            using var master = new global::GameServer.MasterData();
            Directory.CreateDirectory(Path.GetDirectoryName(DownloadManager.ToMasterDBPath("cards.db")));
            foreach (var file in master.Files)
            {
                File.WriteAllBytes(DownloadManager.ToMasterDBPath(file.Key) + ".compress", file.Value);
            }
            MasterDataStore.Init(true);
            // Ordering by descending id makes this the card with the highest id.
            var row = master.Row("SELECT id, name, nickname FROM cards ORDER BY id DESC");
            var card = MasterDataStore.GetCardData(row.Long("id"));
            Assert.Equal((row.Str("name"), row.Str("nickname")), (card.name, card.nickname));

            // A file not encoded under the LHBParam key is refused (here its length, the first bytes, differs).
            var other = new global::GameServer.MasterData().Files["cards.db"];
            other[0] ^= 0x5a;
            File.WriteAllBytes(DownloadManager.ToMasterDBPath("cards.db") + ".compress", other);
            // Init is called a second time over the altered cards.db and must throw with exactly
            // this message.
            Assert.Equal("cache create failed", Assert.ThrowsAny<Exception>(() => MasterDataStore.Init(true)).Message);
        }
    }
}
