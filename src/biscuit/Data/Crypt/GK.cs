using System;
using System.Buffers.Binary;
using System.IO;
using Gk;

namespace biscuit.Data.Crypt
{
	/// <summary>
	/// The crypter Y3GK hands out for API bodies and asset data: RC4 (Gk.Igarashi) keyed with the UTF-8
	/// key string followed by the IV, if any. A new GK holds the default key built into the client;
	/// SetKey takes the session key (gk_key of POST /sessions) or the bundle key of LHBParam.
	/// </summary>
	public class GK : IDisposable
	{
		const string DefaultKey = "PLACEHOLDER_GK_DEFAULT_KEY";

		Igarashi rc4;

		public GK()
		{
			ResetKey();
		}

		public void ResetKey()
		{
			SetKey(DefaultKey, null);
		}

		public void SetKey(string key, byte[] iv = null)
		{
			rc4 = new Igarashi(key, KEY_REQUEST.ALL) { IV = iv };
		}

		/// <summary>
		/// A 4-byte little-endian length of data, then data, all under the RC4 stream. The length lets
		/// Decode tell a wrong key.
		/// </summary>
		public byte[] Encode(byte[] data)
		{
			var frame = new byte[4 + data.Length];
			BinaryPrimitives.WriteInt32LittleEndian(frame, data.Length);
			data.CopyTo(frame, 4);
			rc4.Apply(frame);
			return frame;
		}

		/// <summary>Throws InvalidDataException when data was not encoded under this key.</summary>
		public byte[] Decode(byte[] data)
		{
			var frame = rc4.Encrypt(data, ENCODE.IGARASHI);
			if (frame.Length < 4 || BinaryPrimitives.ReadInt32LittleEndian(frame) != frame.Length - 4)
			{
				throw new InvalidDataException("GK data does not match the key");
			}
			return frame.AsSpan(4).ToArray();
		}

		/// <summary>Decodes an asset bundle written by ToLFB: the LHB layer under this key.</summary>
		public byte[] FromLFB(byte[] data)
		{
			return new LHB(rc4).Decode(ref data, false).Data;
		}

		/// <summary>The counterpart of FromLFB, for the server stand-in.</summary>
		public byte[] ToLFB(byte[] data)
		{
			return new LHB(rc4).Encode(data);
		}

		public void Dispose()
		{
			rc4 = null;
		}
	}
}
