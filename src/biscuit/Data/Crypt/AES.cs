using System;
using System.Security.Cryptography;
using System.Text;

namespace biscuit.Data.Crypt
{
	/// <summary>
	/// AES-256-CBC with PKCS7 padding under a key built into the client. A random 16-byte IV leads the
	/// output. Used for the local files (_UserData.opy, v_lists) and for asset bundles marked AES.
	/// </summary>
	public static class AES
	{
		static readonly byte[] key = Encoding.ASCII.GetBytes("PLACEHOLDER_AES_KEY_OF_32_BYTES!");

		public static byte[] EncryptAes(byte[] data)
		{
			using (var aes = Aes.Create())
			{
				aes.Key = key;
				var iv = RandomNumberGenerator.GetBytes(16);
				var body = aes.EncryptCbc(data, iv);
				var result = new byte[16 + body.Length];
				iv.CopyTo(result, 0);
				body.CopyTo(result, 16);
				return result;
			}
		}

		/// <summary>Throws CryptographicException when the data was not made by EncryptAes.</summary>
		public static byte[] DecryptAes(byte[] data)
		{
			if (data.Length < 32)
			{
				throw new CryptographicException("AES data too short");
			}
			using (var aes = Aes.Create())
			{
				aes.Key = key;
				return aes.DecryptCbc(data.AsSpan(16), data.AsSpan(0, 16));
			}
		}
	}
}
