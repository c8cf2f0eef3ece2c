namespace Y3.Data
{
	/// <summary>
	/// Values of skill_part.buff_status that get a status icon; they are the battle's BuffStatus
	/// numbers for attack, defense and max HP.
	/// </summary>
	public enum SkillDebuffType
	{
		ATTACK = 1,
		DEFENSE = 2,
		HP = 7,
	}
}
