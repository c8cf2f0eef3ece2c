namespace Y3.Data
{
	/// <summary>
	/// Kind of an event chapter (chapters.event_type); 1, the daily dungeon, runs on weekday stamina.
	/// </summary>
	public enum StoryEventType
	{
		DailyDungeon = 1,
		DropEvent = 2,
		RaidEvent = 3,
		CollectEvent = 4,
	}
}
