/*
 * Tracks the player's pairs by PairId and characters by Unity instance ID, resolves taps to the
 * nearest character or skill button, and decides which single pair may attack. Initialize must run
 * before any add or lookup because it creates both dictionaries and publishes Instance; OnDestroy
 * clears Instance. RotateAttackablePair advances a round-robin index over Pairs, and IsAttakable
 * checks characters against the pair it chose.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Battle.BattleMain
{
	public class PlayerManager : MonoBehaviour
	{
		public static PlayerManager Instance
		{
			get;
			private set;
		}
		public Dictionary<int, PlayerPair> Pairs
		{
			get;
			private set;
		}

		public Dictionary<int, PlayerChara> Charas
		{
			get;
			private set;
		}

		public PlayerPair AttackablePair
		{
			get;
			set;
		}
		
		public PlayerPair GetLeaderPair()
		{
			foreach(var pair in Pairs.Values)
			{
				if(pair.PairId == 0)
					return pair;
			}

			return null;
		}

		public int AttakablePairIndex
		{
			get;
			set;
		}

		public void Initialize()
		{
			Instance = this;
			Charas = new Dictionary<int, PlayerChara>();
			Pairs = new Dictionary<int, PlayerPair>();
		}

		public void AddPair(PlayerPair pair)
		{
			Debug.Log("AddPair:PairId=" + pair.PairId);
			// A duplicate PairId is logged and ignored, keeping the first pair.
			if (Pairs.ContainsKey(pair.PairId))
			{
				Debug.LogWarning("Add Pair Error:" + pair.PairId);
				return;
			}

			Pairs.Add(pair.PairId, pair);
		}

		public bool RemovePair(PlayerPair pair)
		{
			return Pairs.Remove(pair.PairId);
		}

		
		public void AddChara(PlayerChara chara)
		{
			// Dictionary.Add throws if the same character is added twice.
			Charas.Add(chara.GetInstanceID(), chara);
		}

		public bool RemoveChara(PlayerChara chara)
		{
			return Charas.Remove(chara.GetInstanceID());
		}

		public PlayerChara GetCharaForTap(Vector2 tap)
		{
			// The tap is shifted down half a unit before measuring; only characters within 1.5
			// units count, the nearest wins, otherwise null is returned.
			var newTap = tap + Vector2.down * 0.5f;
			PlayerChara nearestChara = null;
			float dist = float.MaxValue;

			foreach(var c in Charas)
			{
				float tmp = Vector2.Distance(newTap, c.Value.Position);
				if(tmp < 1.5f )
				{
					if(tmp < dist)
					{
						nearestChara = c.Value;
						dist = tmp;
					}
				}
			}

			return nearestChara;
		}

		public PlayerChara GetSkillButtonForTap(Vector2 tap)
		{
			PlayerChara nearestChara = null;

			float dist = float.MaxValue;

			foreach (var c in Charas)
			{
				//ボタンの位置を持ってきましょう
				SAButtonContainer saButtonCtr = BattleMainSceneController.GameController.battleUI.SAButtonCtr;
				Vector3 buttonPos = saButtonCtr.GetButtonPosition(c.Value.Pair.PairId);

				float tmp = Vector2.Distance(tap, buttonPos);
				if (tmp < 0.8f)
				{
					if (tmp < dist)
					{
						nearestChara = c.Value;
						dist = tmp;
					}
				}
			}

			return nearestChara;
		}

		public void RotateAttackablePair()
		{
			// Within 0.9 seconds of the last player attack no pair may attack.
			if(PlayerCharaGlobalState.LastAttackedTime + 0.9f > GameTime.BattleTime)
			{
				AttackablePair = null;
				return;
			}

			int i = 0;
			
			foreach(var pair in Pairs)
			{
				if(i == AttakablePairIndex)
				{
					AttackablePair = pair.Value;
					break;
				}
				i ++;
			}

			// With three pairs, index 2 selects the third pair in enumeration order, then becomes
			// 3 and wraps to 0.
			AttakablePairIndex += 1;

			if(AttakablePairIndex >= Pairs.Count)
				AttakablePairIndex = 0;

			return;
		}

		public bool IsAttakable(PlayerChara chara)
		{
			return chara.Pair == AttackablePair;
		}

		void	OnDestroy()
		{
			Instance = null;
		}
	}
}
