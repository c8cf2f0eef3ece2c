namespace biscuit.Data.Crypt
{
	/// <summary>
	/// How API bodies and asset bundles are encoded; asset bundle lists name it as text ("AES", "GK").
	/// </summary>
	public enum CRYPT_TYPE
	{
		NONE,
		AES,
		GK,
	}
}
