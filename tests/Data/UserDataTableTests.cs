/*
 * Checks that a UserDataTable FlatBuffer survives a round trip. One test builds the table field by
 * field and finishes it with its file identifier, then reads both strings back. The other writes
 * only the uuid and shows that the unset user code reads back as null.
 */
using FlatBuffers;
using Xunit;
using Y3.FBS;

namespace Tests.Data
{
    public class UserDataTableTests
    {
        [Fact]
        public void TableWrittenAsUserGameDataSavesItReadsBack()
        {
            // Built the way Y3/LocalData/UserGameData.Save does, from a one-byte builder that must grow.
            var builder = new FlatBufferBuilder(1);
            // Both strings are created before StartUserDataTable, since a FlatBuffers builder
            // cannot write a string while a table is open.
            var uuid = builder.CreateString("5f0c-uuid");
            var code = builder.CreateString("ユーザー123");
            UserDataTable.StartUserDataTable(builder);
            UserDataTable.AddUuid(builder, uuid);
            UserDataTable.AddUserCode(builder, code);
            UserDataTable.FinishUserDataTableBuffer(builder, UserDataTable.EndUserDataTable(builder));

            var buf = new ByteBuffer(builder.SizedByteArray());
            Assert.True(UserDataTable.UserDataTableBufferHasIdentifier(buf));
            var table = UserDataTable.GetRootAsUserDataTable(buf);
            Assert.Equal("5f0c-uuid", table.Uuid);
            Assert.Equal("ユーザー123", table.UserCode);
            // GetUuidBytes counts UTF-8 bytes, and the nine ASCII characters give 9.
            Assert.Equal(9, table.GetUuidBytes().Value.Count);
        }

        [Fact]
        public void FieldLeftAtItsDefaultReadsAsAbsent()
        {
            var builder = new FlatBufferBuilder(16);
            var uuid = builder.CreateString("only-uuid");
            // CreateUserDataTable gets only the uuid here, so no user code field is written at
            // all.
            builder.Finish(UserDataTable.CreateUserDataTable(builder, uuid).Value, "USDT");

            var table = UserDataTable.GetRootAsUserDataTable(new ByteBuffer(builder.SizedByteArray()));
            Assert.Equal("only-uuid", table.Uuid);
            // A field that was never written reads back as null, not as an empty string.
            Assert.Null(table.UserCode);
            Assert.Null(table.GetUserCodeBytes());
        }
    }
}
