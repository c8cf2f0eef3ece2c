/*
 * Spawns timed ability zone areas as children of this object and removes them once battle time
 * passes their end time. Add picks a prefab from the serialized list by the zone's area type,
 * initialises it for a player chara, a same-side pair or an enemy, and moves this controller to
 * that caster. Update checks each entry every frame, and RemoveAll clears all entries at once.
 * ShowRender and HideRender only toggle the sprite, so hidden zones still expire.
 */
using UnityEngine;
using System.Collections.Generic;
using Battle.BattleMain;
using Y3.Data;


namespace Battle.BattleMain
{
	public class AbilityZoneController : MonoBehaviour {

		public class ZoonSet
		{
			public ZoonSkillInfo info;
			public float			endTime;
			public AbilityZoneArea	area;
		}

		[SerializeField] List<AbilityZoneArea>		abilityZones;

		List<ZoonSet> zoons = new List<ZoonSet>();


		// Update is called once per frame
		void Update () 
		{
			// エリア表示管理 
			List<ZoonSet> dellist = new List<ZoonSet>();
			// Expired entries are gathered first and removed after the loop, since removing from a
			// List inside its own ForEach throws.
			zoons.ForEach(e=>
			{
				// 時間切れ→消去
				if (e.endTime <= GameTime.BattleTime)
				{
					dellist.Add(e);
					e.area.enabled = false;
					e.area.AllRemoveSkillPart();
					Destroy( e.area.gameObject );
				}
			});
			// 削除
			dellist.ForEach(e=> zoons.Remove(e) );
		}

		public void Add(BattleObject pc, ZoonSkillInfo info)
		{
			Debug.Log("AbilityZoneController Add");
			var zs = new ZoonSet();
			zs.info = info;
			// Example: an effectTime of 5 added at battle time 12 gives 17, so the zone is removed
			// on the first frame where BattleTime is 17 or more.
			zs.endTime = info.part.effectTime + GameTime.BattleTime;
			// The area type's integer value is the index into abilityZones, so the serialized list
			// must follow the enum's order.
			var prefab = abilityZones[(int)info.areaType].gameObject;
			if (prefab != null)
			{
				var area = Instantiate(prefab, transform) as GameObject;
				zs.area = area.GetComponent<AbilityZoneArea>();
				area.SetActive(true);

				if (pc is PlayerChara)	//同サイド
				{
					var pairid = (pc as PlayerChara).Pair.PairId;
					var isFront = (pc as PlayerChara) == (pc as PlayerChara).Pair.CharaFront ? true : false;
					zs.area.Init(true, isFront, pairid, info);
					transform.position = (pc as PlayerChara).Pair.transform.position;

				}else if((pc is PlayerPair) && info.part.targetSameSide){	//ペア
					Debug.LogWarning("AbilityZoon Add Pair");
					var pairid = (pc as PlayerPair).PairId;
					var isFront = true;
					zs.area.Init(true, isFront, pairid, info);
					transform.position = (pc as PlayerPair).transform.position;
				}else{
					// Anything that is neither a player chara nor a same-side pair is treated as
					// an enemy and keyed by its instance ID.
					var enemyID = (pc as Enemy).GetInstanceID();
					zs.area.Init(false, true, enemyID, info);
					transform.position = (pc as Enemy).transform.position;
				}

			}

			zoons.Add(zs);
		}

		/// <summary>
		/// スキル表示処理
		/// </summary>
		public void ShowRender()
		{
			zoons.ForEach(e => 
			{
				e.area.GetComponent<SpriteRenderer>().enabled = true;
			});
		}

		/// <summary>
		/// スキル非表示処理
		/// </summary>
		public void HideRender()
		{
			zoons.ForEach(e => 
			{
				e.area.GetComponent<SpriteRenderer>().enabled = false;
			});
		}

		public void RemoveAll()
		{
			List<ZoonSet> dellist = new List<ZoonSet>();
			zoons.ForEach(e => 
			{
				dellist.Add(e);
				e.area.enabled = false;
				e.area.AllRemoveSkillPart();
				Destroy( e.area.gameObject );

			});

			// 削除
			dellist.ForEach(e=> zoons.Remove(e) );
		}

	}


}
