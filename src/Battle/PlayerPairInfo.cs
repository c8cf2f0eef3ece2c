/*
 * Pairs a front and a back player character; the setters are private, so only this class can
 * assign either.
 */
using UnityEngine;
namespace Battle
{
	namespace BattleMain
	{
		public class PlayerPairInfo
		{
			public PlayerCharaInfo frontCharaInfo{ get;private set; }
			public PlayerCharaInfo backCharaInfo{ get;private set; }
		}
	}
}
