namespace Y3.Download
{
	/// <summary>
	/// Resource set whose version is checked and downloaded (GET /resource_versions/{name}, the
	/// names given by ResouceTypeExtension). NONE means every set. ASSET_QUALITY is the game set in
	/// the asset quality this build uses; it has one quality, so it names the game set.
	/// </summary>
	public enum ResourceType
	{
		NONE,
		Game,
		ScenarioCommon,
		ASSET_QUALITY = Game,
	}
}
