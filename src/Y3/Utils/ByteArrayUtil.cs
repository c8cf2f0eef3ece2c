/*
 * Converts objects to and from byte arrays with BinaryFormatter, which requires types marked
 * [Serializable].
 */
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

namespace Y3.Utils
{
	/// <summary>
	/// 構造体をbyte配列と間で変更する用
	/// </summary>
	public static class ByteArrayUtil
	{

		public static byte[] ToByteArray<T>(T obj)
		{
			if (obj == null) return null;
			BinaryFormatter bf = new BinaryFormatter();
			using (MemoryStream ms = new MemoryStream())
			{
				bf.Serialize(ms, obj);
				return ms.ToArray();
			}
		}

		public static T FromByteArray<T>(byte[] data)
		{
			// Null input gives default(T); the cast below throws InvalidCastException if the
			// stored object is not a T.
			if (data == null) return default(T);
			BinaryFormatter bf = new BinaryFormatter();
			using (MemoryStream ms = new MemoryStream(data))
			{
				object obj = bf.Deserialize(ms);
				return (T)obj;
			}
		}
	}

}
