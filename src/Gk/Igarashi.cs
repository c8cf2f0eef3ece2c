using System;
using System.Linq;
using System.Text;

namespace Gk
{
	/// <summary>
	/// RC4, as the comments in Y3/Data/MasterDataStore.cs name it. The RC4 key is the UTF-8 bytes of the
	/// key string, followed by IV when one is set. Every Encrypt starts a fresh keystream, so encrypting
	/// twice gives back the input.
	/// </summary>
	public class Igarashi
	{
		readonly byte[] key;

		public byte[] IV { get; set; }

		/// <summary>
		/// RC4 needs no preparation per algorithm, so every KEY_REQUEST gives the same cipher.
		/// </summary>
		public Igarashi(string key, KEY_REQUEST request = KEY_REQUEST.ALL)
		{
			this.key = Encoding.UTF8.GetBytes(key);
		}

		/// <summary>
		/// Returns a new array. Every mode is the same RC4 stream here; the mode only names the use.
		/// </summary>
		public byte[] Encrypt(byte[] data, ENCODE mode)
		{
			var copy = (byte[])data.Clone();
			Apply(copy);
			return copy;
		}

		/// <summary>XORs the keystream over data in place.</summary>
		internal void Apply(byte[] data)
		{
			var k = IV == null ? key : key.Concat(IV).ToArray();
			if (k.Length == 0 || k.Length > 256)
			{
				throw new ArgumentException("RC4 key must be 1 to 256 bytes");
			}
			var s = new byte[256];
			for (int i = 0; i < 256; i++)
			{
				s[i] = (byte)i;
			}
			for (int i = 0, j = 0; i < 256; i++)
			{
				j = (j + s[i] + k[i % k.Length]) & 0xff;
				(s[i], s[j]) = (s[j], s[i]);
			}
			for (int n = 0, i = 0, j = 0; n < data.Length; n++)
			{
				i = (i + 1) & 0xff;
				j = (j + s[i]) & 0xff;
				(s[i], s[j]) = (s[j], s[i]);
				data[n] ^= s[(s[i] + s[j]) & 0xff];
			}
		}
	}
}
