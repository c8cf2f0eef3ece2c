using System.Buffers.Binary;
using System.IO;
using System.IO.Compression;

namespace Gk
{
	/// <summary>
	/// The LHB layer of the master DB files: the plain data deflated behind a 4-byte little-endian
	/// header of its length, all under the Igarashi (RC4) stream.
	/// </summary>
	public class LHB
	{
		public class Result
		{
			public byte[] Data;
		}

		readonly Igarashi rc4;

		public LHB(Igarashi rc4)
		{
			this.rc4 = rc4;
		}

		/// <summary>
		/// With reference the stream is undone inside the caller's array (CAPS.REFERENCE), else on a
		/// copy. Throws InvalidDataException when the frame does not hold what its header says.
		/// </summary>
		public Result Decode(ref byte[] data, bool reference)
		{
			var frame = reference ? data : (byte[])data.Clone();
			rc4.Apply(frame);
			if (frame.Length < 4)
			{
				throw new InvalidDataException("LHB frame too short");
			}
			int length = BinaryPrimitives.ReadInt32LittleEndian(frame);
			var plain = new MemoryStream();
			using (var inflate = new DeflateStream(new MemoryStream(frame, 4, frame.Length - 4), CompressionMode.Decompress))
			{
				inflate.CopyTo(plain);
			}
			if (plain.Length != length)
			{
				throw new InvalidDataException("LHB length does not match");
			}
			return new Result { Data = plain.ToArray() };
		}

		/// <summary>The counterpart of Decode, for whoever writes the files (the server stand-in).</summary>
		public byte[] Encode(byte[] data)
		{
			var frame = new MemoryStream();
			var header = new byte[4];
			BinaryPrimitives.WriteInt32LittleEndian(header, data.Length);
			frame.Write(header, 0, 4);
			using (var deflate = new DeflateStream(frame, CompressionLevel.Optimal, true))
			{
				deflate.Write(data, 0, data.Length);
			}
			var result = frame.ToArray();
			rc4.Apply(result);
			return result;
		}
	}
}
