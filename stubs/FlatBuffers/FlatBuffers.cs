// Stand-in for the FlatBuffers 1.x C# runtime (namespace FlatBuffers) that src/Y3/FBS is generated for:
// ByteBuffer, Table, FlatBufferBuilder, Offset<T>, StringOffset. Real little-endian wire format: the
// buffer is built from its end, tables point back to their vtable, offsets are relative, and the
// root offset is followed by the 4-character file identifier.
using System;
using System.Buffers.Binary;
using System.Text;

namespace FlatBuffers
{
    public struct Offset<T> where T : class
    {
        public int Value;

        public Offset(int value)
        {
            Value = value;
        }
    }

    public struct StringOffset
    {
        public int Value;

        public StringOffset(int value)
        {
            Value = value;
        }
    }

    public class ByteBuffer
    {
        internal readonly byte[] Data;

        public ByteBuffer(byte[] buffer)
        {
            Data = buffer;
        }

        public int Position { get; set; }

        public int GetInt(int index)
        {
            return BinaryPrimitives.ReadInt32LittleEndian(Data.AsSpan(index));
        }

        internal short GetShort(int index)
        {
            return BinaryPrimitives.ReadInt16LittleEndian(Data.AsSpan(index));
        }
    }

    /// <summary>Base of the generated table classes: field lookups through the vtable.</summary>
    public abstract class Table
    {
        protected int bb_pos;
        protected ByteBuffer bb;

        /// <summary>Position of the field at this vtable slot, relative to the table; 0 when absent.</summary>
        protected int __offset(int vtableOffset)
        {
            int vtable = bb_pos - bb.GetInt(bb_pos);
            return vtableOffset < bb.GetShort(vtable) ? bb.GetShort(vtable + vtableOffset) : 0;
        }

        /// <summary>The string whose offset is stored at this absolute position.</summary>
        protected string __string(int offset)
        {
            offset += bb.GetInt(offset);
            return Encoding.UTF8.GetString(bb.Data, offset + 4, bb.GetInt(offset));
        }

        protected ArraySegment<byte>? __vector_as_arraysegment(int vtableOffset)
        {
            int o = __offset(vtableOffset);
            if (o == 0) return null;
            int vector = o + bb_pos;
            vector += bb.GetInt(vector);
            return new ArraySegment<byte>(bb.Data, vector + 4, bb.GetInt(vector));
        }

        protected static bool __has_identifier(ByteBuffer bb, string ident)
        {
            for (int i = 0; i < 4; i++)
            {
                if (bb.Data[bb.Position + 4 + i] != (byte)ident[i]) return false;
            }
            return true;
        }
    }

    public class FlatBufferBuilder
    {
        byte[] buf;
        int space;
        int minAlign = 1;
        int[] vtable;
        int objectStart;

        public FlatBufferBuilder(int initialSize)
        {
            buf = new byte[Math.Max(initialSize, 1)];
            space = buf.Length;
        }

        /// <summary>Bytes written so far; offsets are counted from the buffer's end.</summary>
        int Offset => buf.Length - space;

        /// <summary>Pads so that, after `additional` more bytes, a value of `size` bytes lands aligned.</summary>
        void Prep(int size, int additional)
        {
            minAlign = Math.Max(minAlign, size);
            int pad = -(Offset + additional) & (size - 1);
            while (space < pad + size + additional)
            {
                var grown = new byte[buf.Length * 2];
                Buffer.BlockCopy(buf, 0, grown, buf.Length, buf.Length);
                space += buf.Length;
                buf = grown;
            }
            space -= pad;
        }

        void PutInt(int value)
        {
            space -= 4;
            BinaryPrimitives.WriteInt32LittleEndian(buf.AsSpan(space), value);
        }

        void AddShort(short value)
        {
            Prep(2, 0);
            space -= 2;
            BinaryPrimitives.WriteInt16LittleEndian(buf.AsSpan(space), value);
        }

        void AddOffset(int off)
        {
            Prep(4, 0);
            PutInt(Offset - off + 4);
        }

        public StringOffset CreateString(string s)
        {
            var bytes = Encoding.UTF8.GetBytes(s);
            Prep(4, bytes.Length + 1);
            buf[--space] = 0;
            space -= bytes.Length;
            Buffer.BlockCopy(bytes, 0, buf, space, bytes.Length);
            PutInt(bytes.Length);
            return new StringOffset(Offset);
        }

        public void StartObject(int numfields)
        {
            vtable = new int[numfields];
            objectStart = Offset;
        }

        /// <summary>Adds an offset field unless it equals the default (then the vtable marks it absent).</summary>
        public void AddOffset(int o, int x, int d)
        {
            if (x == d) return;
            AddOffset(x);
            vtable[o] = Offset;
        }

        /// <summary>Writes the table's vtable before it and returns the table's offset.</summary>
        public int EndObject()
        {
            Prep(4, 0);
            PutInt(0);
            int objectOffset = Offset;
            int used = vtable.Length;
            while (used > 0 && vtable[used - 1] == 0) used--;
            for (int i = used - 1; i >= 0; i--)
            {
                AddShort((short)(vtable[i] != 0 ? objectOffset - vtable[i] : 0));
            }
            AddShort((short)(objectOffset - objectStart));
            AddShort((short)((used + 2) * 2));
            BinaryPrimitives.WriteInt32LittleEndian(buf.AsSpan(buf.Length - objectOffset), Offset - objectOffset);
            vtable = null;
            return objectOffset;
        }

        public void Finish(int rootTable, string fileIdentifier)
        {
            Prep(minAlign, 8);
            for (int i = 3; i >= 0; i--)
            {
                buf[--space] = (byte)fileIdentifier[i];
            }
            AddOffset(rootTable);
        }

        public byte[] SizedByteArray()
        {
            var result = new byte[Offset];
            Buffer.BlockCopy(buf, space, result, 0, result.Length);
            return result;
        }
    }
}
