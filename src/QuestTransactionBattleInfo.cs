/*
 * Holds the parsed result of a finished battle: the deck's cards with their support cards,
 * familiarity between character pairs, user stats, drop and score rewards, and supporters. Most
 * types keep each value next to a matching before_ field. FindFamiliar finds the familiarity entry
 * for two characters given in either order.
 */
using System;
using System.Linq;
using Y3.Data;

public class QuestTransactionBattleInfo
{
	public BattleResultDeck deck;
	public BattleResultFamiliar[] familiarities;
	public BattleResultUser user;
	public BattleResultDropRewards[] drop_rewards;
	public BattleResultScoreRewards[] score_rewards;
	public BattleResultSuppoter[] supporters;

	/// <summary>
	/// Orders the two ids so the smaller one is matched against mainCharaId, so (7, 3) and (3, 7)
	/// both find the entry whose group is "3-7". Returns null when no entry matches.
	/// </summary>
	public BattleResultFamiliar FindFamiliar(long mainCharaId, long subCharaId)
	{
		long minId = mainCharaId >= subCharaId ? subCharaId : mainCharaId;
		long maxId = mainCharaId >= subCharaId ? mainCharaId : subCharaId;

		return familiarities.Where(f => f.mainCharaId == minId)
			.Where(f => f.subCharaId == maxId)
			.FirstOrDefault();
	}

}

public class BattleResultDeck
{
	public int id;
	public BattleResultCard[] cards;
}

public class BattleResultCard
{
	public long id;
	public long user_card_id;
	public long master_id;
	public int exp;
	public int level;
	public int before_exp;
	public int before_level;

	public BattleResultSupport support;
}

public class BattleResultSupport
{
	public long user_card_id;
	public long master_id;
	public int exp;
	public int level;
	public int before_exp;
	public int before_level;
}

public class BattleResultFamiliar
{
	public string character_group;
	public int familiarity;
	public int rank;
	public int before_familiarity;
	public int before_rank;
	public bool isUsed;

	public int mainCharaId
	{
		// character_group must be two integers joined by '-'; other text makes int.Parse or the
		// index throw.
		get{ return int.Parse(character_group.Split('-')[0]); }
	}

	public int subCharaId
	{
		get{ return int.Parse(character_group.Split('-')[1]); }
	}
}

public class BattleResultSuppoter : FriendPropertyData
{
	public bool requestable;
}

public class BattleResultUser
{
	public int exp;
	public int level;
	public int money;
	public int friend_point;
	public int before_exp;
	public int before_level;
	public int before_money;
	public int before_friend_point;
}

public class BattleResultDropRewards
{
	public int item_category;
	public long item_master_id;
	public int drop_box_type;
	public bool discarded;
	public int quantity;
}

public class BattleResultScoreRewards
{
	public int item_category;
	public long item_master_id;
	public int drop_box_type;
	public bool discarded;
	public int quantity;
	public int score_number;
}
