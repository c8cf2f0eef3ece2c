using biscuit.Data.Crypt;
using biscuit.Utils;

namespace biscuit.Network
{
	/// <summary>
	/// Holds the game's two crypters. The API crypter encodes the API bodies: it starts on the
	/// client's built-in key for the calls before login and takes the session key (gk_key of POST
	/// /sessions). The binary crypter is keyed once with LHBParam's bundle key; AssetManager encodes
	/// the saved asset manifest with it and keys it to LHBParam again before each bundle.
	/// </summary>
	public class Y3GK : SingletonMonoBehaviour<Y3GK>
	{
		GK api;
		GK binary;

		public void Initialize()
		{
			api = new GK();
			binary = new GK();
			binary.SetKey(LHBParam.YUYUYU.key, LHBParam.YUYUYU.iv);
		}

		public GK GetApiCrypter() { return api; }

		public GK GetBinaryCrypter() { return binary; }

		/// <summary>
		/// The login (which passes true) and a reconnect set the session key alike: the callers show
		/// nothing else that the flag should change.
		/// </summary>
		public void SetKey(string key, bool login = false)
		{
			api.SetKey(key);
		}

		/// <summary>Back to the built-in key, until the next session answers.</summary>
		public void ResetKey()
		{
			api.ResetKey();
		}
	}
}
