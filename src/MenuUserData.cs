/*
 * Plain serializable record of a player's menu summary: name, units, level, experience, friend
 * counts and message.
 */
using System;

[Serializable]
public class MenuUserData
{
	public string username;

	public string[] unit_ids;

	public int player_level;

	public int exp_to_next_level;

	public int exp_current;

	public int hero_system_level;

	public int current_friend;

	public int max_friend;

	public string message;
}
