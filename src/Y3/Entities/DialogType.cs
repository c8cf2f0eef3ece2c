namespace Y3.Entities
{
	/// <summary>
	/// How the server asks for an error to be shown (ExceptionEntity.dialog_type). The client names
	/// none of the kinds; the server's number is kept as it comes.
	/// </summary>
	public enum DialogType
	{
	}
}
