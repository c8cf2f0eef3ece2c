namespace Y3.Tutorial
{
	/// <summary>
	/// Tutorial progress as the server stores it (tutorial_progress.progress), in the order the
	/// steps are played; the code compares states by number. Each part of the tutorial has its own
	/// hundred, its steps counting up by ten (the battle checks 400, 410 and 420).
	/// </summary>
	public enum TutorialState
	{
		None = 0,
		RegulationAgree = 100,
		InputName = 200,
		ADV = 300,
		Battle = 400,
		Battle1_1 = 410,
		Battle1_2 = 420,
		Battle1_Result = 430,
		Battle1_Terminator = 440,
		Home = 500,
		Card = 600,
		Enhancement = 610,
		EnhancementResult = 620,
		Evolution = 630,
		EvolutionResult = 640,
		Gacha = 700,
		GachaResult = 710,
		Deck = 800,
		SupportSetting = 810,
		Story = 900,
		Stage = 910,
		StageFinished = 920,
	}
}
