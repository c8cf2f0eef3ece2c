namespace biscuit.Network
{
	/// <summary>The HTTP status codes APIClient tells apart.</summary>
	public enum APIResponceCode
	{
		Success = 200,
		Unauthorized = 401,
		RequestTimeout = 408,
	}
}
