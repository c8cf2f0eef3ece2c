/*
 * Runs one active skill for a player chara or an enemy. It rolls bonus knockback and stun from the
 * caster's ailment statuses, then passes each skill part the targets returned by the part before
 * it. Any bonus that has no matching part goes to the collected targets instead. It then schedules
 * the skill's sound effects on UniRx timers and spawns the effect prefab near the caster. A bonus
 * is written onto the shared part data only while that part runs and is reset after it, so the
 * same info can be used again.
 */
using System;
using System.Collections.Generic;
using UniRx;
using Y3.Data;	// master data
using System.Linq;
using Battle.BattleMain;

#region アクティブスキルの情報
//********************************************************************************
// アクティブスキルの情報
//	
//********************************************************************************

namespace Battle.BattleMain
{

	public class ActiveSkill 
	{
		public float	Weight;
		public float	Interval;

		//********************************************************************************
		// 構築
		//********************************************************************************
		public ActiveSkill( ActiveSkillInfo info){
			this.info = info;
		}

		//********************************************************************************
		// プロパティ
		//********************************************************************************
		public ActiveSkillInfo info { get; private set; }

		//********************************************************************************
		// 発動
		//********************************************************************************
		public void Activate(BattleObject pc)
		{
			// 感情メーター技でのノックバック増加効果チェック
			bool bPlusKnockbackValue = false;		// ノックバック増加効果
			bool bPlusStanValue = false;			// スタン増加効果
			int plusKnockbackValue = 0;				// ノックバック設定値
			float plusStanValue = 0f;					// スタン設定値

			// プレイヤーの効果を反映させる
			if (pc is PlayerChara) 
			{
				// Player charas read their bonuses from their pair's status manager; every other
				// caster is read as an Enemy in the else branch.
				var pcchara = pc as PlayerChara;

				//ノックバック率増加の効果設定
				if (pcchara.Pair.StatusMgr.IsAilStatusExist (AilmentType.ACTIVE_SKILL_PLUS_KNOCKBACK)) 
				{
					float knockbackRate = pcchara.Pair.StatusMgr.GetAilmentStatus (AilmentType.ACTIVE_SKILL_PLUS_KNOCKBACK);
					if (UnityEngine.Random.Range (0f,1f) < knockbackRate) 
					{
						// The knockback bonus is the ailment count times 1, granted only when a
						// random draw in 0..1 falls under the ailment rate.
						int knockbackValue = pcchara.Pair.StatusMgr.GetAilmentStatusCount (AilmentType.ACTIVE_SKILL_PLUS_KNOCKBACK);
						plusKnockbackValue = 1 * knockbackValue;
						bPlusKnockbackValue = true;
					}
				}
				//スタン率増加の効果設定
				if (pcchara.Pair.StatusMgr.IsAilStatusExist (AilmentType.ACTIVE_SKILL_PLUS_STAN)) 
				{
					float stanRate = pcchara.Pair.StatusMgr.GetAilmentStatus (AilmentType.ACTIVE_SKILL_PLUS_STAN);
					if (UnityEngine.Random.Range (0f,1f) < stanRate) 
					{
						int stanValue = pcchara.Pair.StatusMgr.GetAilmentStatusCount (AilmentType.ACTIVE_SKILL_PLUS_STAN);
						// Example: a stun rate of 0.3 with count 2 gives a 30% chance of 6; a
						// DOWN_TIME_UP value of 1.5 below raises it to 7.5.
						plusStanValue = 3 * stanValue;
						bPlusStanValue = true;
					}
				}

				//ダウン時間の設定
				if (pcchara.Pair.StatusMgr.IsAilStatusExist(AilmentType.DOWN_TIME_UP)) 
				{
					// This is added even when the stun roll failed, but it is only applied when a
					// successful roll has set bPlusStanValue.
					plusStanValue += pcchara.Pair.StatusMgr.GetAilmentStatus (AilmentType.DOWN_TIME_UP);
				}

			} 
			else 
			{
				//エネミーの場合はエネミーからStatusMgrをとってくる
				var enemy = pc as Enemy;

				//ノックバック率増加の効果設定
				if (enemy.StatusMgr.IsAilStatusExist (AilmentType.ACTIVE_SKILL_PLUS_KNOCKBACK)) 
				{
					float knockbackRate = enemy.StatusMgr.GetAilmentStatus (AilmentType.ACTIVE_SKILL_PLUS_KNOCKBACK);
					if (UnityEngine.Random.Range (0f,1f) < knockbackRate) 
					{
						int knockbackValue = enemy.StatusMgr.GetAilmentStatusCount (AilmentType.ACTIVE_SKILL_PLUS_KNOCKBACK);
						plusKnockbackValue = 1 * knockbackValue;
						bPlusKnockbackValue = true;
					}
				}
				//スタン率増加の効果設定
				if (enemy.StatusMgr.IsAilStatusExist (AilmentType.ACTIVE_SKILL_PLUS_STAN)) 
				{
					float stanRate = enemy.StatusMgr.GetAilmentStatus (AilmentType.ACTIVE_SKILL_PLUS_STAN);
					if (UnityEngine.Random.Range (0f,1f) < stanRate) 
					{
						int stanValue = enemy.StatusMgr.GetAilmentStatusCount (AilmentType.ACTIVE_SKILL_PLUS_STAN);
						plusStanValue = 3 * stanValue;
						bPlusStanValue = true;
					}
				}

				//ダウン時間の設定
				if (enemy.StatusMgr.IsAilStatusExist(AilmentType.DOWN_TIME_UP)) 
				{
					plusStanValue += enemy.StatusMgr.GetAilmentStatus (AilmentType.DOWN_TIME_UP);
				}

			}

			bool isKnockBack = false;
			bool isStan = false;

			List<BattleObject> allTargets = new List<BattleObject> ();

			// それぞれのスキルパートを処理していく(ひとつしかないものが多い)
			List<BattleObject> targets = null;
			// Bonuses go only to the first knockback-type part and the first stun part;
			// isKnockBack and isStan record whether such a part exists at all.
			info.parts.ForEach( part =>
			{
				//プレイヤー効果が有効なスキルだけプレイヤー効果を反映させていく
				if (part.type == SkillPartType.KNOCKBACK || part.type == SkillPartType.RELATIVE_KNOCKBACK) 
				{
					if (isKnockBack == false) 
					{
						if (bPlusKnockbackValue == true) 
						{
							part.skillPlusAttack += plusKnockbackValue;
						}
						isKnockBack = true;
					}
	            }

				if (part.type == SkillPartType.STAN) 
				{
					if (isStan == false) 
					{
						if (bPlusStanValue == true) 
						{
							part.skillPlusAttack += plusStanValue;
						}	
						isStan = true;
					}
				}
				
				// The first part receives null as prior targets; each later part receives whatever
				// the previous part's activation returned.
				UnityEngine.Debug.Log("Skill: "+ info.skillId +", Part: "+ part.id);
				//次をいれるのに最初をターゲットにする。
				var partTargets = SkillPart.GetTargets (pc, part, targets);
				UnityEngine.Debug.Log("<color=green>targets</color>:"+ partTargets.Count);
				//ターゲットをセットして、次に処理したいターゲットを受け取る
				targets = SkillPart.PartActivateNew (pc, part, partTargets, this.info.skillLevel);

				// Collects, without duplicates, the enemies hit by a player chara and the pairs
				// hit by an enemy; only these receive the fallback bonuses after the loop.
				if (targets != null && targets.Count > 0) {
					//スキルがあるような処理で通った人はSkillChargeカウントアップ
					targets.ForEach(e =>
					{
						var isEnemyToPairTarget = false;
						var isPairToEnemyTarget = false;
						if (pc is PlayerChara && e is Enemy) {
							isEnemyToPairTarget = true;
						}
						if (pc is Enemy && e is PlayerPair) {
							isPairToEnemyTarget = true;
						}

						if (isEnemyToPairTarget) {
							if (allTargets.Contains(e) == false) {
								allTargets.Add(e);
							}
						}
						if (isPairToEnemyTarget) {
							if (allTargets.Contains(e) == false) {
								allTargets.Add(e);
							}
						}
					} );
				}

				//プレイヤー効果は一回使ったら消す。
				part.skillPlusAttack = 0f;
			});

			//ノックバックのスキルがない場合ノックバック
			if (isKnockBack == false) 
			{
				if (bPlusKnockbackValue == true) 
				{
					SkillAddKnockback (pc, allTargets, plusKnockbackValue);
				}
			}

			//スタンのスキルがない場合スタン
			if (isStan == false) 
			{
				if (bPlusStanValue == true) 
				{
					SkillAddStan (allTargets, plusStanValue);
				}
			}

			// Each sound plays se_delay seconds after activation through a UniRx timer,
			// independent of any component.
			info.skillSe.ForEach(obj =>
			{
				Observable.Timer(TimeSpan.FromSeconds(obj.se_delay))
				.Subscribe(_ => 
				{
					BattleUtil.PlaySound(obj.se_name);
				});

			});


			//エフェクトの表示
			ShowEffect ( pc );
		}

		/// <summary>
		/// The first target's type decides how the whole list is handled. Pairs are sent row by row
		/// for rows 0 to 2 in descending currentGameX, and enemies in rows 0 to 2 in ascending
		/// targetGameX. Targets in any other row get no message.
		/// </summary>
		private void SkillAddKnockback(BattleObject pc, List<BattleObject> targets, float plusKnockbackValue){
			if( (targets!= null) && (targets.Count > 0) ){
				var isPair = false;
				if(targets[0] is PlayerPair){
					//ペアパーティにノックバック
					isPair = true;
				}
				ExtraMessage pairExtra = new ExtraMessage();
				// The bonus is truncated to an int for the message.
				pairExtra.AddValue = (int)plusKnockbackValue;
				if(pc is PlayerChara){
					pairExtra.playerChara = pc as PlayerChara;
				}else{
					pairExtra.enemy = pc as Enemy;
				}
				if (isPair)
				{
					var pairs = targets.Select(e=>(PlayerPair)e).ToList();
					for (int y = 0; y < 3; ++y)		// 左から順に飛ばす
					{
						var rows = pairs.Where(e=>e.currentGameY == y).ToList();
						if (rows.Count > 0)
						{
							rows = rows.OrderByDescending(e=>e.currentGameX).ToList();
							foreach (var pair in rows)
							{
								MessageDispatcher.SendMessage(pc, pair, TelegramType.PlayerCharaKnockbacked, pairExtra, 0f);	//パーティを飛ばす

							}
						}
					}
				}else{
					var enemies = targets.Select(e=>(Enemy)e).ToList();
					for (int y = 0; y < 3; ++y)		// 左から順に飛ばす
					{
						var rows = enemies.Where(e=>e.targetGameY == y).ToList();
						if (rows.Count > 0)
						{
							rows = rows.OrderBy(e=>e.targetGameX).ToList();
							foreach (var enemy in rows)
							{
								// スポーン位置に居る奴は飛ばさない
								if (enemy.currentGameX < 3 || enemy.currentGameX > 10)
								{
									continue;
								}
								if(enemy.chainNumber > 0){
									//連鎖エネミーは飛ばさない、飛ばすのはスキルに依存しない。
									continue;
								}
								MessageDispatcher.SendMessage(pc, enemy, TelegramType.EnemyKnockbacked, pairExtra, 0f);	//エネミーを飛ばす
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Only enemies are stopped, for plusStanValue; pairs are passed over.
		/// </summary>
		private void SkillAddStan(List<BattleObject> targets, float plusStanValue){
			foreach(var t in targets){
				if( t is PlayerPair ){
					//ペアにはスタンはない。
				}else if( t is Enemy ){
					(t as Enemy).StanStop( plusStanValue );
				}
			}
		}

		/// <summary>
		/// As an IEnumerator it does nothing until started as a Unity coroutine; it then waits
		/// delay seconds and calls the callback.
		/// </summary>
		public System.Collections.IEnumerator WaitDelay( OnComplete callback, float delay){
			yield return(new UnityEngine.WaitForSeconds(delay));
			callback();
		}

		private void ShowEffect( BattleObject pc){

			var obj = GetSkillResource();
			if(obj == null){
				UnityEngine.Debug.LogWarning("Not found skill effect. [skill_id: "+ this.info.skillId +"]");
				return;
			}
			//スキルは実行パーティの場所に行う
			var pt = pc.Position;
			UnityEngine.Vector3 pos = pt;
			// The offset is prefabMoveX grid lines, mirrored for the player side: prefabMoveX 2
			// with LineW 1.5 places the effect 3 to the right of an enemy and 3 to the left of a
			// player.
			float x = info.prefabMoveX * BattleGridManager.Instance.LineW;
			if (pc is PlayerChara || pc is PlayerPair)
				x *= -1.0f;
			pos.x = pos.x + x;
			var cutin = UnityEngine.Object.Instantiate(obj, pos, obj.transform.rotation) as UnityEngine.GameObject;

			// Every particle and sprite renderer in the spawned effect is moved to the CharaFront
			// sorting layer.
			var bb = cutin.GetComponentsInChildren<UnityEngine.ParticleSystem>();
			foreach (var p in bb)
			{
				var r = p.GetComponent<UnityEngine.Renderer>();
				r.sortingLayerName = "CharaFront";
			}
			var sprites = cutin.GetComponentsInChildren<UnityEngine.SpriteRenderer>();
			foreach (var p in sprites)
			{
				p.sortingLayerName = "CharaFront";
			}
		}

		private UnityEngine.GameObject GetSkillResource()
		{
			// Loads from the Effects/Prefabs resource folder; if it returns null, ShowEffect logs
			// a warning and shows no effect.
			var path = "Effects/Prefabs/" + info.prefabName;
			var res = ResourceController.ResourcesLoad(path) as UnityEngine.GameObject;
			return res;
		}

		public delegate void OnComplete();		// コールバック

	}

	#endregion アクティブスキルの情報
}
