/*
 * Gathers one player character's battle data: card base info, skills, accessories, HP and
 * ordering.
 */
using UnityEngine;
using Y3.Data;

namespace Battle
{
	namespace BattleMain
	{
		public class PlayerCharaInfo
		{
			public CardBaseInfo base_info = new CardBaseInfo ();
			public Y3.Data.ActiveSkill active_skill;

			public int hp;

			//同じタイプが出てきた時の、出現順番
			public int order;

			//リーダーか否か
			public bool leader;

			/// <summary>
			/// Reads through to base_info, so it reflects whatever card info is currently assigned.
			/// </summary>
			public PlayerCharaType character_type {
				get {
					return base_info.character_type;
				}
			}

			public Y3.Data.PassiveSkill[] passive_skills;

			public Accessorie[] accessories;

			public FriendType friend_type;
		}
	}
}
