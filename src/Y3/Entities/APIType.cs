namespace Y3.Entities
{
	/// <summary>
	/// HTTP verb of an API call made through BaseEntity.ProcessAPIRx.
	/// </summary>
	public enum APIType
	{
		GET,
		POST,
		PUT,
		DELETE,
	}
}
