namespace Y3.Data
{
	/// <summary>
	/// Data held for the player that points at a master row: its own id, the master row it links to,
	/// and a copy of itself.
	/// </summary>
	public interface IMasterDataLinkable<TSelf, TMaster, TId>
	{
		TId ID();
		TMaster MasterData();
		TSelf Clone();
	}
}
