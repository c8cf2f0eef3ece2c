/*
 * Tracks which player pairs and enemies a skill's search area covers, and returns their IDs
 * according to the area type. The ALL types scan every pair or enemy registered in PlayerManager
 * or EnemyManager, filtered by life, owner exclusion and column. The SELF types return only the
 * owner. Every other type uses IDs gathered by this object's 2D trigger callbacks. Owner and area
 * type come from SetOwner and SetAreaType; until those are called, ownerId is 0 and areaType holds
 * the enum's default value. Subclasses override SetSize to shape and color the area.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace Battle.BattleMain
{
    public class SkillSearchAreaBase : MonoBehaviour
    {
        private List<SpriteRenderer> renders;

        public List<SpriteRenderer> Renders { get { return renders; } }

        private List<int> pairs = new List<int>();
        private List<int> enemys = new List<int>();
        private SkillAreaType areaType;
        private int ownerId;
        private bool isEnemy;
        private bool isSame;

        public SkillAreaType AreaType { get { return this.areaType; } }

        public bool IsEnemy { get { return this.isEnemy; } }

        public bool IsSame { get { return this.isSame; } }

        private SkillType skillType; 

        public SkillType SearcheSkillType { get{return this.skillType;}}

        public enum SkillType {
            ACTIVE = 0,
            PASSIVE = 1,
        }

        public enum SpriteType {
            PlayerActive = 0,
            EnemyActive,
            Buff,
            Debuff,
        }

		private void Awake() {
			// Renders stays null until Awake runs, so SetColor only works after it.
			renders = this.GetComponentsInChildren<SpriteRenderer> ().ToList ();
		}

        public void SetIsActiveSkill(SkillType sType){
            this.skillType = sType;
        }

		/// <summary>
		/// The base version does nothing; each subclass supplies the shaping.
		/// </summary>
		public virtual void SetSize (float whide, float height, float rate, float moveX, SpriteType spriteType) {

		}

        public void SetColor(Color color) {
            for(int i=0; i<renders.Count; i++){
                renders[i].color = color;
            }
        }

        public void SetSame(bool same) {
            this.isSame = same;
        }

		/// <summary>
		/// ownerId is compared with a pair's PairId when enemy is false. When enemy is true, it is
		/// compared with an enemy's instance ID.
		/// </summary>
		public void SetOwner(int id, bool enemy = false) {
			this.ownerId = id;
			this.isEnemy = enemy;
		}

		public void SetAreaType(SkillAreaType aType) {

			this.areaType = aType;
		}

		public List<int> GetTargetPairs() {
			List<int> result = new List<int> ();

			// スキル範囲内のプレイヤーを検出
			if (this.areaType == SkillAreaType.ALL ||
				this.areaType == SkillAreaType.ALL_WITHOUT_SELF_CHARA ||
				this.areaType == SkillAreaType.ALL_WITHOUT_SELF_PAIR) {

				// Both WITHOUT_SELF types skip the owner's whole pair, and only when the owner is
				// a player.
				foreach (KeyValuePair<int, PlayerPair> p in PlayerManager.Instance.Pairs) {
					if (this.areaType == SkillAreaType.ALL_WITHOUT_SELF_CHARA ||
				this.areaType == SkillAreaType.ALL_WITHOUT_SELF_PAIR) {
						if (this.ownerId == p.Value.PairId && !this.isEnemy) {
							continue;
						}
					}

					// Pairs with HP of 0 or below are left out.
					if (p.Value.CurrentHp <= 0) {
						continue;
					}

					// 中立地帯入ってる奴とか除く
					if (p.Value.currentGameX < 3
					   || p.Value.currentGameX > 9) {
						continue;
					}

					// This branch only accepts pairs in columns 3 through 9. Column 10 is rejected
					// here but accepted by the trigger-list branch below.
					result.Add(p.Key);
				}
			}
			else if (this.areaType == SkillAreaType.SELF_CHARA|| this.areaType == SkillAreaType.SELF_PAIR){
				// 自分を狙うものは中立ラインに入っていないので、isEnemyでチェック
				if (!this.isEnemy && PlayerManager.Instance.Pairs.ContainsKey(ownerId)) {
					// A self-targeted player skill returns the owner only while that pair is still
					// registered.
					result.Add(ownerId);
				}
            } else
			{
				// プレイヤーのリスト
				List<int> targetList = pairs.ToList();
				// The loop runs over a ToList copy, so pairs that are no longer registered can be
				// removed from pairs during it. This branch does no HP check.
				for (int i=0; i<targetList.Count; i++) {
					int pairId = targetList [i];

					if (!PlayerManager.Instance.Pairs.ContainsKey(pairId)) {
						// いないのでリストから抜いておく
						pairs.Remove(pairId);

						continue;
					}
					// 中立地帯入ってる奴とか除く
					if (PlayerManager.Instance.Pairs[pairId].currentGameX < 3
						|| PlayerManager.Instance.Pairs[pairId].currentGameX > 10) {
						continue;
					}

					result.Add (pairId);
				}
			}

			return result;
		}

		public List<int> GetTargetEnemys() {
			// halfLineW is the half-width of a grid line, used for the edge-column borders below.
			float halfLineW = BattleGridManager.Instance.LineW / 2;
			// 結果返却
			List<int> result = new List<int>();

			// スキル範囲内の敵を検出
			if (this.areaType == SkillAreaType.ALL ||
				this.areaType == SkillAreaType.ALL_WITHOUT_SELF_CHARA ||
				this.areaType == SkillAreaType.ALL_WITHOUT_SELF_PAIR) {
				
				// In the WITHOUT_SELF types, the owning enemy is skipped only when the owner is an
				// enemy.
				foreach (KeyValuePair<int, Enemy> e in EnemyManager.Instance.Enemys) {
					if (this.areaType == SkillAreaType.ALL_WITHOUT_SELF_CHARA ||
				this.areaType == SkillAreaType.ALL_WITHOUT_SELF_PAIR) {
						// 中立ラインは考えない
						if (this.ownerId == e.Value.GetInstanceID() && this.isEnemy) {
							continue;
						}
					}
					if (e.Value.IsDead) {
						continue;
					}
					// 中立地帯入ってる奴とか除く
					if (e.Value.currentGameX < 3
						|| e.Value.currentGameX > 10) {
						continue;
					}

					bool isOK = true;

					// 範囲チェック（上下は参照したくない）

					if (e.Value.currentGameX == 3) {
						// Xチェック
						// 端っこの場合に限り、ボーダー内の場合はNGとする
						float wallMinX = BattleGridManager.Instance.GetPosition(e.Value.currentGameX, e.Value.currentGameY).x;
						// In column 3, an enemy still outside the border is rejected. For example,
						// with a cell x of 2.0 and LineW 1.0, x 1.4 is out and x 1.6 is in.
						if (e.Value.Position.x < wallMinX - halfLineW) {
							isOK = false;
						}
					}

					if (e.Value.currentGameX == 10) {
						// Xチェック
						// 端っこの場合に限り、ボーダー内の場合はNGとする
						float wallMaxX = BattleGridManager.Instance.GetPosition(e.Value.currentGameX, e.Value.currentGameY).x;
						// In column 10, an enemy at or beyond the cell x plus halfLineW is
						// rejected.
						if (e.Value.Position.x >= wallMaxX + halfLineW) {
							isOK = false;
						}
					}

					if (!isOK) {
						continue;
					}

					result.Add(e.Key);
				}
			}
			else if (this.areaType == SkillAreaType.SELF_CHARA || this.areaType == SkillAreaType.SELF_PAIR){
				// 自分を狙うものは中立ラインに入ったものもありうるので、isEnemyのみでチェック
				if (isEnemy && EnemyManager.Instance.Enemys.ContainsKey(this.ownerId)) {
					// A self-targeted enemy skill returns the owner only while that enemy is still
					// registered.
					result.Add(this.ownerId);
				}
            } else
			{
				// 敵のリスト
				List<int> targetList = enemys.ToList();
				// This loop also runs over a copy so stale IDs can be removed. Unlike the ALL
				// branch, dead enemies are not filtered out here.
				for (int i=0; i<targetList.Count; i++) {
					int instanceId = targetList [i];
					if (!EnemyManager.Instance.Enemys.ContainsKey(instanceId)) {
						// いないのでリストから抜いておく
						enemys.Remove(instanceId);

						continue;
					}

					Enemy e = EnemyManager.Instance.Enemys [instanceId];

					// 中立地帯入ってる奴とか除く
					if (e.currentGameX < 3
						|| e.currentGameX > 10) {
						continue;
					}

					bool isOK = true;

					if (e.currentGameX == 3) {
						// Xチェック
						float wallMinX = BattleGridManager.Instance.GetPosition(e.currentGameX, e.currentGameY).x;
						if (e.Position.x < wallMinX - halfLineW) {
							isOK = false;
						}
					}

					if (e.currentGameX == 10) {
						// Xチェック
						float wallMaxX = BattleGridManager.Instance.GetPosition(e.currentGameX, e.currentGameY).x;
						if (e.Position.x >= wallMaxX + halfLineW) {
							isOK = false;
						}
					}

					if (!isOK) {
						continue;
					}

					result.Add (instanceId);
				}
			}
			
			return result;
		}

        /// <summary>
        /// 衝突判定
        /// </summary>
        /// <param name="other">Other.</param>
        void OnTriggerEnter2D(Collider2D other){
            // Enter and Stay both add IDs, so objects already overlapping the area are picked up
            // on the next stay callback. Exit removes them.
            PlayerEnter(other);
            EnemyEnter(other);
        }

        void OnTriggerStay2D(Collider2D other){
            PlayerEnter(other);
            EnemyEnter(other);
        }

        void OnTriggerExit2D(Collider2D other){
            PlayerExit(other);
            EnemyExit(other);
        }

        private void PlayerEnter(Collider2D other){
            // Only colliders whose name contains "Player" are considered. The Contains check keeps
            // each PairId listed once.
            if (other.name.IndexOf("Player") < 0) {
                return;
            }

            PlayerPair player = other.GetComponent<PlayerPair>();
            if (player != null && !pairs.Contains(player.PairId)) {
                pairs.Add (player.PairId);
            }
        }

        private void PlayerExit(Collider2D other){
            if (other.name.IndexOf("Player") < 0) {
                return;
            }

            PlayerPair player = other.GetComponent<PlayerPair>();
            if (player != null && pairs.Contains(player.PairId)) {
                pairs.Remove (player.PairId);
            }
        }

        private void EnemyEnter(Collider2D other){
            if (other.name.IndexOf("Enemy") < 0) {
                return;
            }

            Enemy enemy = other.GetComponent<Enemy>();
            // Enemies are tracked by GetInstanceID, the same value GetTargetEnemys looks up in
            // EnemyManager.Instance.Enemys.
            if (enemy != null && !enemys.Contains(enemy.GetInstanceID())) {
				enemys.Add (enemy.GetInstanceID());
            }
        }

        private void EnemyExit(Collider2D other){
            if (other.name.IndexOf("Enemy") < 0) {
                return;
            }

            Enemy enemy = other.GetComponent<Enemy>();
            if (enemy != null && enemys.Contains(enemy.GetInstanceID())) {
				enemys.Remove (enemy.GetInstanceID());
            }
        }
    }
}
