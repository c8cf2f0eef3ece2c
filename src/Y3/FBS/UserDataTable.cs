namespace Y3.FBS
{

using global::System;
using global::FlatBuffers;

public sealed class UserDataTable : Table {
  public static UserDataTable GetRootAsUserDataTable(ByteBuffer _bb) { return GetRootAsUserDataTable(_bb, new UserDataTable()); }
  public static UserDataTable GetRootAsUserDataTable(ByteBuffer _bb, UserDataTable obj) { return (obj.__init(_bb.GetInt(_bb.Position) + _bb.Position, _bb)); }
  public static bool UserDataTableBufferHasIdentifier(ByteBuffer _bb) { return Table.__has_identifier(_bb, "USDT"); }
  public UserDataTable __init(int _i, ByteBuffer _bb) { bb_pos = _i; bb = _bb; return this; }

  public string Uuid { get { int o = __offset(4); return o != 0 ? __string(o + bb_pos) : null; } }
#if ENABLE_SPAN_T
  public Span<byte> GetUuidBytes() { return __vector_as_span(4); }
#else
  public System.ArraySegment<byte>? GetUuidBytes() { return __vector_as_arraysegment(4); }
#endif
  public string UserCode { get { int o = __offset(6); return o != 0 ? __string(o + bb_pos) : null; } }
#if ENABLE_SPAN_T
  public Span<byte> GetUserCodeBytes() { return __vector_as_span(6); }
#else
  public System.ArraySegment<byte>? GetUserCodeBytes() { return __vector_as_arraysegment(6); }
#endif

  public static Offset<UserDataTable> CreateUserDataTable(FlatBufferBuilder builder,
      StringOffset uuidOffset = default(StringOffset),
      StringOffset user_codeOffset = default(StringOffset)) {
    builder.StartObject(2);
    UserDataTable.AddUserCode(builder, user_codeOffset);
    UserDataTable.AddUuid(builder, uuidOffset);
    return UserDataTable.EndUserDataTable(builder);
  }

  public static void StartUserDataTable(FlatBufferBuilder builder) { builder.StartObject(2); }
  public static void AddUuid(FlatBufferBuilder builder, StringOffset uuidOffset) { builder.AddOffset(0, uuidOffset.Value, 0); }
  public static void AddUserCode(FlatBufferBuilder builder, StringOffset userCodeOffset) { builder.AddOffset(1, userCodeOffset.Value, 0); }
  public static Offset<UserDataTable> EndUserDataTable(FlatBufferBuilder builder) {
    int o = builder.EndObject();
    return new Offset<UserDataTable>(o);
  }
  public static void FinishUserDataTableBuffer(FlatBufferBuilder builder, Offset<UserDataTable> offset) { builder.Finish(offset.Value, "USDT"); }
};


}
