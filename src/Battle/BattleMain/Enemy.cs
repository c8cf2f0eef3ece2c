/*
 * Runs one battle enemy from spawn to removal. OnInstantiate copies table stats, builds the sprite
 * prefab, registers with EnemyManager and sets up search areas and passive skills. After that,
 * GameUpdate refreshes the grid stack group and draw order, catches missed deaths and ticks the
 * state machine each frame. Player hits arrive through WasAttacked or WasAttackedActiveSkill; they
 * use the buffed Cal* stats read from StatusMgr, may knock back and stun, and end in DeadCheck.
 * DeadCheck either reports exp or goes through DeadSet, where a boss with further status rows
 * switches phase instead of dying. Grid cells are shared with BattleGridManager, and other enemies
 * are found by instance id through EnemyManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

using biscuit;

using DG.Tweening;
using Y3.Data;
using BattleConstants = Battle.BattleMain.BattleConstants;

namespace Battle.BattleMain
{
	/////////////////////
	/// Enemy Member. 攻撃を当てるとこっちを向く人。こっちを向いているときは殴られると反撃してくる
	public class Enemy : EnemyStatus
	{
		/// <summary>
		/// Extra cells per stack of the critical knockback ailment: rate = 1 + ENEMY_KNOCKBACK_RATE
		/// * stacks, so 2 stacks push 3 cells.
		/// </summary>
		const int ENEMY_KNOCKBACK_RATE = 1;
		/// <summary>
		/// Tween length of a critical knockback, and also the step added between successive counter
		/// messages in CounterAttack.
		/// </summary>
		const float ENEMY_KNOCKBACK_DURATION = 0.2F;
		
		/// <summary>
		/// Base spacing of exp drops: a 3x kill drops at 0.25, 0.5 and 0.75 seconds, and a
		/// surviving enemy hit by an active skill reports exp after 0.5 seconds.
		/// </summary>
		const float EXP_GET_DELAY = 0.5f;

		/// <summary>
		/// Delay before the first counter message reaches the player character.
		/// </summary>
		const float ENEMY_COUNTER_DEFAULT_DELAY = 0.8F;
		/// <summary>
		/// Step added per chain link in AttackWait, giving delays of 0.8, 1.6 and 2.4 for three
		/// senders.
		/// </summary>
		const float ENEMY_COUNTER_ADDITIONAL_DELAY = 0.8F;
		/// <summary>
		/// Seconds before a pending active skill fires during which the notice and charge effect
		/// are shown; ActiveSkill returns true inside this window.
		/// </summary>
		const float ENEMY_ACTIVE_SKILL_REMINE_TIME = 3.0f;
		
		public float deadLineStartTime = 0;

		public GameObject ViewRoot;
		public GameObject EnemySpriteRenderRoot;

		private int defOrder = 100;

		/// <summary>
		/// Created in Awake so it exists before OnInstantiate or any message arrives; GlobalState
		/// runs beside whichever state is current.
		/// </summary>
		public BattleObjectStateMachine<Enemy> Fsm { get; private set; }
		public EnemyGlobalState GlobalState { get; private set; }

		public EnemyView view;

		/// <summary>
		/// Grid cell of the enemy, set from "pos_" trigger colliders and shifted by knockback;
		/// GameUpdate treats -1 in either axis as off the grid.
		/// </summary>
		public int currentGameX { get; set; }
		public int currentGameY { get; set; }
		/// <summary>
		/// Cell the enemy heads for; CounterAttack reads its occupants and GoAheadPerFrame compares
		/// lanes against targetGameY; knockback shifts it only when neither axis is -1.
		/// </summary>
		public int targetGameX;
		public int targetGameY;
		public int oldGameX { get; set; }
		public int oldGameY { get; set; }
		public float lastStopTime;
		public int moveStepTotal;
		public int moveStep;

		/// <summary>
		/// Both counters rise by one for each hit that passes the hit roll in WasAttackedCallback.
		/// </summary>
		public int attackedCountTotal;
		public int attackedCount;
		/// <summary>
		/// Stack index of this enemy in its grid cell, or -1 off the grid; an enemy with a value
		/// above 0 sends no counter and shows no knockback effect.
		/// </summary>
		public int GroupNo;
		/// <summary>
		/// Set when a hit kills the enemy, and handed back to DeadCheck by GameUpdate if HP reaches
		/// zero by a path that skipped the death check.
		/// </summary>
		public PlayerChara LastAttackChara;

		public bool logCheck = false;

		public Canvas StatusCanvas;
		public StatusManager StatusMgr;

		//チェイン
		public Enemy chainParent { get; private set; }
		/// <summary>
		/// chainParent and chainChild link enemies into a chain; the getters below walk these links
		/// and give up after more than three steps, so a loop cannot hang them.
		/// </summary>
		public Enemy chainChild { get; private set; }
		/// <summary>
		/// Depth below the chain root: root 0, its child 1, the grandchild 2; more than three
		/// parent links returns -1.
		/// </summary>
		public int chainNumber 
		{
			get
			{
				int result = 0;
				Enemy parent = this;

				while (parent.chainParent != null)
				{
					parent = parent.chainParent;
					result++;

					if (result > 3)
					{
						return -1;
					}
				}

				return result;
			}
		}
		/// <summary>
		/// Head of the chain found by following parents; this enemy itself when it has no parent,
		/// null after more than three links.
		/// </summary>
		public Enemy rootParent
		{
			get
			{
				int result = 0;
				Enemy parent = this;

				while (parent.chainParent != null)
				{
					parent = parent.chainParent;
					result++;

					if (result > 3)
					{
						return null;
					}
				}
				
				return parent;
			}
		}
		/// <summary>
		/// Tail of the chain found by following children, null with a log line after more than
		/// three links.
		/// </summary>
		public Enemy lastChild
		{
			get 
			{
				int result = 0;
				Enemy child = this;

				while (child.chainChild != null)
				{
					child = child.chainChild;
					result++;

					if (result > 3)
					{
						Debug.Log("too much chain!!!!!!!!!!!! loop?:" + result);
						return null;
					}
				}
				
				return child;
			}	
		}
		/// <summary>
		/// Number of links from the root down to the tail; an enemy with no chain gives 0, a root
		/// with two descendants gives 2.
		/// </summary>
		public int chainCount
		{
			get
			{
				int result = 0;
				Enemy parent = rootParent;
				
				while (parent.chainChild != null)
				{
					parent = parent.chainChild;
					result++;
				}
				
				return result;
			}
		}
		/// <summary>
		/// Offset from the parent's position that GoToChainPosition moves toward.
		/// </summary>
		static Vector2 CHAIN_DIFF_ONE = new Vector2(0.2f, 0.3f);
		
		//アビリティ、パッシブを無効化フラグ
		public bool EnableActiveSkill
		{
			// False while the FORBID_ACTIVE_SKILL ailment is present; ActiveSkill hides the notice
			// and ActiveSkillCancell drops the pending skill on this.
			get
			{
				return !StatusMgr.IsAilStatusExist(AilmentType.FORBID_ACTIVE_SKILL);
			}
		}

		public SkillSearchAreaController skillSearchAreaCtr;
		/// <summary>
		/// One entry per HP_PAR passive with its applied flag, rebuilt by InitHpParSet and scanned
		/// by AbilityHpParCheck.
		/// </summary>
		public List<Enemy.PassiveSkillHpParSet> hpParActiveSkills = new List<Enemy.PassiveSkillHpParSet>(){};
		public AbilityZoneController zoonCtr;

		public string timelineDataId;

		/// <summary>
		/// Phase rows for a boss. BossChangeStatus increments bossIndex before reading, so row 0 is
		/// never applied by it and phases use rows 1 to Count-1.
		/// </summary>
		private List<EnemyBossStatusData> bossList;
		private List<SpriteRenderer> sprites;
		//描画層判定用の簡易変数
		private float oldPosY;

		/// <summary> 相手プレイヤーを見つけるための索敵エリアのコントローラ</summary>
		[SerializeField]
		private EnemySearchAreaController enemySercheAreaCtr;

		/// <summary>
		/// Pair ids checked by IsSearchAttackArea and IsSearchArea; a counter at column 10 needs
		/// the attacker in one of them.
		/// </summary>
		public List<int> TargetAttackPlayerPairs = new List<int>();
		public List<int> TargetMovePlayerPairs = new List<int>();

		/// <summary>
		/// Blocks DeadSet from starting a second phase change while one is in progress.
		/// </summary>
		private bool bossStatusChanging = false;

		/// <summary>
		/// Battle time of the last accepted MoveKnockback; another call inside the following
		/// duration is ignored.
		/// </summary>
		private float LastKnockback;
		/// <summary>
		/// True only while a knockback tween runs; cleared in the tween's completion callback.
		/// </summary>
		public bool Knockbacking;

		/// <summary>
		/// 生成時の初期化。
		/// </summary>
		public void OnInstantiate(EnemyData info, Vector2 pos, AttributeType attribute, int gameY, int battleLevel,
			float atk_level, float hp_level, bool isBoss, long dropBoxType,
			EnemyBossStatusData[] bossStatuses = null)
		{
			// Registers first so that grid and message code can find this enemy by instance id
			// during the setup below.
			EnemyManager.Instance.Add(this);

			// ステータスのアサイン
			// 攻撃力
			if ( atk_level <= 0 )
			{
				// A level of 0 or below becomes 0.01, so an attack of 500 at level 0 scales to
				// (int)5 rather than 0 or a negative value.
				atk_level = 0.01f;
			}
			if ( hp_level <= 0 )
			{
				hp_level = 0.01f;
			}
			this.battleLevel = battleLevel;
			// Enum.ToObject followed by the int casts yields the same AttributeType value that was
			// passed in.
			this.attributeType = (AttributeType)(int)Enum.ToObject(typeof(AttributeType), attribute);
			this.currentGameY = gameY;
			this.targetGameY = gameY;
			this.isBoss = isBoss;
			this.enemyType = info.enemy_type;
			this.radius = info.radius;

			// 攻撃力＝エネミーの攻撃力 * 現在の当たり判定の攻撃力係数
			float atk = info.attack * atk_level;
			// Truncated toward zero: attack 333 at level 1.5 gives 499.5, stored as 499.
			this.attack = (int)atk;
									
			// 体力＝エネミーの体力 * 現在の当たり判定の体力係数
			// ※小数点以下は切り捨て
			float hp = info.hp * hp_level;
			// With levels kept positive, only a negative table hp reaches this; a product below 1,
			// e.g. 50 * 0.01, still truncates to 0, while CalHpMax reports at least 1.
			if ( hp < 0 )
			{
				hp = 1;
			}
			// The enemy starts at full HP; later buffs change only the CalHpMax view, not maxHp.
			this.maxHp = this.currentHp = (int)hp;
			
			// 攻撃範囲
			this.attackRadius = info.attack_radius;
			
			// 移動速度
			this.moveSpeed = info.move_speed;
			
			// 守備力
			this.defense = info.defense;

			this.hitRate = info.hit_rate;

			//倒して発生する経験値
			this.exp = info.exp;

			//攻撃後発生する経験値、ポイント
			this.expPerAttack = info.exp_per_attack;
			
			// エネミーのサイズ
			this.sizeType = (EnemySizeType)(int)Enum.ToObject(typeof(EnemySizeType), info.size_type);
			
			// ゲーム座標
			this.currentGameX = 0;
			// Column stays 0 until OnTriggerStay2D reads a "pos_" collider.
			this.targetGameX = 0;
			
			// 移動タイプ
			this.moveType = (EnemyMoveType)(int)Enum.ToObject(typeof(EnemyMoveType), info.move_type);
			// 指定位置（画面左側から何グリッド目か）
			this.moveToX = info.move_to_x;
			// 指定位置で静止状態になっている時間
			this.waitTime = info.wait_time;
			// 指定位置に移動するのにかかる時間
			this.moveTime = info.move_time;
			
			// ライン移動タイプ
			this.lineChangeMoveType = (EnemyLineChangeMoveType)(int)Enum.ToObject(typeof(EnemyLineChangeMoveType), info.lc_move_type);
			// HPゲージ出現タイプ
			this.hpGaugeType = (EnemyHpGaugeType)(int)Enum.ToObject(typeof(EnemyHpGaugeType), info.hp_gauge_type);
			// ライン移動トリガータイプ
			this.lineChangeTriggerType = (EnemyLineChangeTriggerType)(int)Enum.ToObject(typeof(EnemyLineChangeTriggerType), info.lc_trigger_type);
			
			// ヒット演出高さ. 
			this.hitEffectHeigh = info.hit_effect_height;
			//ライン最大交換回数
			this.lineChangeMaxCount = info.lc_max_count;
			// Counts line changes against lineChangeMaxCount in LineChange.
			this.lineChangeCount = 0;

			// ライン移動間隔. 
			this.lineChangeInterval = info.lc_interval;

			// Entries with an id of 0 or below are skipped; weight feeds the random pick in
			// ActiveSkill and interval sets the wait before firing.
			this.activeSkills = new List<ActiveSkill>();
			if (info.active_skills!=null && info.active_skills.Length > 0) {
				for(int i = 0; i < info.active_skills.Length; i++) {
					var skillData = info.active_skills[i];

					if (skillData.id <= 0)
						continue;
					
					var skill = new ActiveSkill(ActiveSkillInfo.Create(skillData.id,skillData.level));
					skill.Weight = skillData.weight;
					skill.Interval = skillData.interval;
					activeSkills.Add (skill);
				}
			}
			
			// アビリティ攻撃設定
			// 最初にアビリティを撃つまでの時間. 
			this.firstActiveSkillInterval = info.as_first_interval;
			// -1 marks "no interval loaded"; ActiveSkill loads the picked skill's Interval
			// whenever this is 0 or below.
			this.activeSkillInterval = -1f;
			
			this.attackInterval = info.attack_pace;
			
			// All timers use GameTime.BattleTime, so they stop while GameTime is stopped for a
			// cut-in.
			this.moveStartTime = GameTime.BattleTime;
			this.lastLineChangeTime = GameTime.BattleTime;
			this.lastActiveSkillTime = GameTime.BattleTime;
			this.lastAttackTime = GameTime.BattleTime;
			
			this.criticalRate = info.critical_point;
			this.footing = info.footing_point;
			// Fixed at 10 regardless of table data, here and after a boss phase change.
			this.kikiDamageStopRate = 10;
			// ドロップBOXタイプ
			this.dropBoxType = dropBoxType;
			
			this.battleItemDropRate = info.battle_item_drop_rate;
			this.battleItemId = info.battle_item_id;

			this.notice = info.notice;
			this.enemyName = info.name;
			this.vertex = info.vertex;
			this.attackEffectSize = info.attack_effect_size;

			// Phase 0 is the data passed in; BossChangeStatus moves to 1 on the first phase
			// change.
			this.bossIndex = 0;
			if ( bossStatuses != null) {
				this.bossList = bossStatuses.ToList();
			}
			else {
				this.bossList = null;
			}
			
			// Passives with an id of 0 or below are skipped, as with active skills.
			PassiveSkills = new List<PassiveSkill>();
			if (info.passive_skills != null) {
				Debug.Log ("info.passiveSkills:" + info.passive_skills.Length);
				for (int i = 0; i < info.passive_skills.Length; i++) {
					var data = info.passive_skills [i];
					Debug.Log ("skill_id:" + data);
					if (data.id <= 0)
						continue;
					PassiveSkills.Add (new PassiveSkill(PassiveSkillInfo.Create(data.id, data.level)));
				}
			}
			
			// Resource name pads the type to four digits: type 7 loads "enemy_0007" from "battle/"
			// plus the suffix.
			string resFileName = "enemy_" + string.Format("{0:0000}", enemyType);
			var origin = Y3.GameResourceManager.Instance.GetResource<GameObject>("battle/" + resFileName + BattleConstants.ResourceSuffix(), resFileName);
			// The prefab is placed at the enemy's position, scaled by image_scale and parented
			// under ViewRoot so it moves with the enemy.
			var viewRootObj = (GameObject)GameObject.Instantiate(origin, Position, Quaternion.identity);
			viewRootObj.transform.position = new Vector2(Position.x, Position.y);
			viewRootObj.transform.localScale = new Vector2(info.image_scale, info.image_scale);
			viewRootObj.transform.SetParent(this.ViewRoot.transform);

			var shadowSprites = viewRootObj.GetComponentsInChildren<SpriteRenderer> ();

			// Only children named "shadow" get the multiply shader; sharedMaterial is the material
			// asset, so every renderer using it changes too.
			foreach (var sprite in shadowSprites) {
				if (sprite.name == "shadow")
				{
					sprite.sharedMaterial.shader = Shader.Find("Mobile/Particles/Multiply");
				}
			}
			this.EnemySpriteRenderRoot = viewRootObj;
			
			// The list is kept for later use; sorting changers go on every sprite except the shine
			// and shadow ones.
			this.sprites = this.EnemySpriteRenderRoot.GetComponentsInChildren<SpriteRenderer > ().ToList();
			
			//描画順序設定
			if (this.sprites != null)
			{
				for (int i = 0; i < this.sprites.Count; i++)
				{
					var spRenderer = this.sprites[i];
					
					if (spRenderer.gameObject.name != "whiteShine" && spRenderer.gameObject.name != "shadow")
					{	
						spRenderer.gameObject.AddComponent<EnemySpriteSortingLauyerChanger>().Init(this.ViewRoot.transform);
					}
				}	
			}
			oldPosY = this.transform.position.y;
			
			// Mainアニメーターの取得
			this.view.mainAnimator = viewRootObj.GetComponent<Animator>();
			
			// Reparented under the field's battle object root after the view is built.
			this.transform.SetParent(FieldManager.Instance.battleObjectsParent);
			
			// Search area first, then skill areas, then passives with the ALWAYS, ZONE and
			// BATTLE_AREA triggers; InitHpParSet comes last, so HP_PAR passives are tracked only
			// from here on.
			this.ChangeSercheArea();
			
			InitSkillSearcheArea();
			
			AbilityCheck(PassiveSkillInfo.PassiveTrigerType.ALWAYS);
			AbilityCheck(PassiveSkillInfo.PassiveTrigerType.ZONE);
			AbilityCheck(PassiveSkillInfo.PassiveTrigerType.BATTLE_AREA);
			InitHpParSet();
		}
		
		public int bossIndex { get; private set; }

		/// <summary>
		/// 0 when the enemy has no phase rows, which makes DeadSet treat it as a normal enemy.
		/// </summary>
		public int GetBossListCount()
		{
			if (bossList == null)
				return 0;
				
			return bossList.Count;
		}
		
		/// <summary>
		/// Moves a boss to its next phase and returns false past the last row. It reapplies the
		/// same stat formulas as OnInstantiate from the new row, keeps the grid position and
		/// lineChangeCount, drops any pending active skill, and removes every buff part of the old
		/// passives before rebuilding skills and search areas. The sprite scale is tweened to the
		/// new image_scale.
		/// </summary>
		public bool BossChangeStatus()
		{
			// Incremented before the bounds check, so a failed call still advances bossIndex.
			bossIndex += 1;

			if (bossList == null || bossList.Count <= bossIndex)
			{
				Debug.LogError("Error Status List:" + bossList.Count + " index=" + bossIndex);
				return false;
			}

			var status = this.bossList[bossIndex];
			// ステータスのアサイン
			// 攻撃力
			if ( status.atk_level <= 0 )
			{
				// Same 0.01 floor as in OnInstantiate.
				status.atk_level = 0.01f;
			}
			if ( status.hp_level <= 0 )
			{
				status.hp_level = 0.01f;
			}
			this.battleLevel = status.battle_level;
			this.attributeType = status.element;
			this.enemyType = status.enemy.enemy_type;
			this.radius = status.enemy.radius;

			// 攻撃力＝エネミーの攻撃力 * 現在の当たり判定の攻撃力係数
			float atk = status.enemy.attack * status.atk_level;
			this.attack = (int)atk;
				
			// 体力＝エネミーの体力 * 現在の当たり判定の体力係数
			// ※小数点以下は切り捨て
			float hp = status.enemy.hp * status.hp_level;
			if ( hp < 0 )
			{
				hp = 1;
			}
			// Each phase starts again at its own full HP.
			this.maxHp = this.currentHp = (int)hp;
			
			// 攻撃範囲
			this.attackRadius = status.enemy.attack_radius;
			
			// 移動速度
			this.moveSpeed = status.enemy.move_speed;
			
			// 守備力
			this.defense = status.enemy.defense;

			this.hitRate = status.enemy.hit_rate;

			//倒して発生する経験値
			this.exp = status.enemy.exp;

			//攻撃後発生する経験値、ポイント
			this.expPerAttack = status.enemy.exp_per_attack;
			
			// エネミーのサイズ
			this.sizeType = (EnemySizeType)(int)Enum.ToObject(typeof(EnemySizeType), status.enemy.size_type);

			// 移動タイプ
			this.moveType = (EnemyMoveType)(int)Enum.ToObject(typeof(EnemyMoveType), status.enemy.move_type);
			// 指定位置（画面左側から何グリッド目か）
			this.moveToX = status.enemy.move_to_x;
			// 指定位置で静止状態になっている時間
			this.waitTime = status.enemy.wait_time;
			// 指定位置に移動するのにかかる時間
			this.moveTime = status.enemy.move_time;
			
			// ライン移動タイプ
			this.lineChangeMoveType = (EnemyLineChangeMoveType)(int)Enum.ToObject(typeof(EnemyLineChangeMoveType), status.enemy.lc_move_type);
			// HPゲージ出現タイプ
			this.hpGaugeType = (EnemyHpGaugeType)(int)Enum.ToObject(typeof(EnemyHpGaugeType), status.enemy.hp_gauge_type);
			// ライン移動トリガータイプ
			this.lineChangeTriggerType = (EnemyLineChangeTriggerType)(int)Enum.ToObject(typeof(EnemyLineChangeTriggerType), status.enemy.lc_trigger_type);
			
			//ライン最大交換回数
			this.lineChangeMaxCount = status.enemy.lc_max_count;

			// ライン移動間隔. 
			this.lineChangeInterval = status.enemy.lc_interval;
			
			this.firstActiveSkillInterval = status.enemy.as_first_interval;
			
			//アクティブスキル
			view.HideActiveSkillNotice(this);
			// The old phase's pending skill notice and charge effect are removed so it cannot fire
			// after the change.
			Destroy(this.activeSkillChargeObject);
	
			// With activeSkill null and the interval at -1, the next ActiveSkill call picks from
			// the new list and loads a fresh interval.
			this.activeSkill = null;
			this.activeSkillInterval = -1f;
			this.lastActiveSkillTime = GameTime.BattleTime;
			this.lastAttackTime = GameTime.BattleTime;
			this.activeSkills.Clear();
			if (status.enemy.active_skills!=null && status.enemy.active_skills.Length > 0) {
				for(int i = 0; i < status.enemy.active_skills.Length; i++) {
					var skillData = status.enemy.active_skills[i];
					if (skillData.id <= 0)
						continue;

					var skill = new ActiveSkill(ActiveSkillInfo.Create(skillData.id,skillData.level));
					skill.Weight = skillData.weight;
					skill.Interval = skillData.interval;
					activeSkills.Add (skill);
				}
			}

			this.attackInterval = status.enemy.attack_pace;
			//クリティカルポイント
			this.criticalRate = status.enemy.critical_point;
			// 踏み込み. 
			this.footing = status.enemy.footing_point;
			// 吹き出し力. 
			this.kikiDamageStopRate = 10;
			// ドロップBOXタイプ
			this.dropBoxType = this.dropBoxType;

			this.battleItemDropRate = status.enemy.battle_item_drop_rate;
			this.battleItemId = status.enemy.battle_item_id;

			this.notice = status.enemy.notice;
			this.enemyName = status.enemy.name;
			this.vertex = status.enemy.vertex;
			this.attackEffectSize = status.enemy.attack_effect_size;
			
			// Old zones, battle areas and every part of every old passive are removed before the
			// list is cleared; clearing first would lose the parts that must be removed.
			zoonCtr.RemoveAll();
			BattleAbilityAreaController.Instance.RemoveArea(false, this.GetInstanceID());
			for ( var i = 0; i < this.PassiveSkills.Count; i++ )
			{
				var peek = this.PassiveSkills[i];
				for ( var p = 0; p < peek.info.parts.Count; p++ )
				{
					var part = peek.info.parts[p];
					this.StatusMgr.RemoveAreaBuffPart(part);
					this.StatusMgr.RemoveBuffPart(part);
					this.StatusMgr.RemovePassiveBuff(part);
					this.StatusMgr.RemoveZoonBuffPart(part);
				}
			}
			//パッシブ
			this.PassiveSkills.Clear();
			// Rebuilt from the new row; ids of 0 or below are skipped.
			if (status.enemy.passive_skills != null) {
				Debug.Log ("info.passiveSkills:" + status.enemy.passive_skills.Length);
				for (int i = 0; i < status.enemy.passive_skills.Length; i++) {
					var data = status.enemy.passive_skills [i];
					Debug.Log ("skill_id:" + data);
					if (data.id <= 0)
						continue;
					
					this.PassiveSkills.Add (new PassiveSkill(PassiveSkillInfo.Create(data.id, data.level)));
				}
			}

			// Same order as in OnInstantiate, except that the old skill search areas are removed
			// before the new ones are added.
			this.ChangeSercheArea();
			
			ResetSkillSearcheArea();

			InitSkillSearcheArea();
			
			AbilityCheck(PassiveSkillInfo.PassiveTrigerType.ALWAYS);
			AbilityCheck(PassiveSkillInfo.PassiveTrigerType.ZONE);
			AbilityCheck(PassiveSkillInfo.PassiveTrigerType.BATTLE_AREA);
			InitHpParSet();
			
			//画像拡大率変更
			var scale = new Vector3(status.enemy.image_scale, status.enemy.image_scale);

			// One-second InBounce tween to the new phase's image scale.
			this.EnemySpriteRenderRoot.transform.DOScale(scale, 1).SetEase(Ease.InBounce);
			

			return true;
		}
		
		/// <summary>
		/// True only in EnemyDeadState; a boss phase change never enters it, so it stays false
		/// across phases.
		/// </summary>
		public bool IsDead
		{
			get
			{
				if (this.Fsm.CurrentState is EnemyDeadState)
				{
					return true;
				}
				return false;
			}
		}

		private void Awake()
		{
			// Trigger collider of radius 0.1 with a kinematic body, so OnTriggerStay2D fires
			// against the grid cell colliders without physics pushing the enemy.
			var col = this.gameObject.AddComponent<CircleCollider2D>();
			col.isTrigger = true;
			col.radius = 0.1f;
			var rig = this.gameObject.AddComponent<Rigidbody2D>();
			rig.isKinematic = true;

			// Built in Awake, before OnInstantiate, because IsDead and GameUpdate read Fsm.
			this.Fsm = new BattleObjectStateMachine<Enemy>(this);
			this.GlobalState = new EnemyGlobalState();
			this.Fsm.GlobalState = this.GlobalState;
			
			// StatusMgr must sit on the same GameObject; every buff and ailment check in this
			// class goes through it.
			this.StatusMgr = GetComponent<StatusManager > ();
		}

		void OnTriggerEnter2D (Collider2D other)
		{
		}

		void OnTriggerStay2D (Collider2D other)
		{
			
			// Grid cell colliders are named "pos_Y_X", row first: "pos_1_5" sets currentGameY 1
			// and currentGameX 5.
			if (other.name.IndexOf ("pos_") >= 0)
			{
				
				string[] posData = other.name.Split('_');
				int y = int.Parse(posData[1]);
				int x = int.Parse(posData[2]);
				
				if (this.currentGameX != x || this.currentGameY != y)
				{
					this.currentGameX = x;
					this.currentGameY = y;
				}
				
				
			}
			
		}
		
		public BattleObjectState<Enemy> previousState { get; private set; }

		/// <summary>
		/// Both overrides only pass the value through to EnemyStatus.
		/// </summary>
		public override AttributeType attributeType
		{
			get
			{
				return base.attributeType;
			}
			set
			{
				base.attributeType = value;
			}
		}

		public override int battleLevel
		{
			get
			{
				return base.battleLevel;
			}
			set
			{
				base.battleLevel = value;
			}
		}

		/// <summary>
		/// (maxHp + add + maxHp * coef) * mul, floored at 1: maxHp 1000, add 200, coef 0.1, mul 1.5
		/// gives 1950. Reading it also lowers currentHp to the result, so a removed HP buff trims
		/// current HP the next time it is read.
		/// </summary>
		public int CalHpMax
		{
			get
			{
				var idKey = BuffStatus.MaxHp;
				var beforePar = this.maxHp;
				float val = beforePar;
				val = val + this.StatusMgr.GetAddStatus(idKey);
				val += beforePar * this.StatusMgr.GetCoefAddStatus(idKey);
				val *= this.StatusMgr.GetMulStatus(idKey);
				var last = Mathf.Clamp((int)val, 1, int.MaxValue);

				if (this.currentHp > last)
				{
					this.currentHp = last;
				}
				return last;
			}
		}


		/// <summary>
		/// Same formula on attack, floored at 0: attack 300, add 0, coef 0.2, mul 1 gives 360.
		/// </summary>
		public int CalAttack
		{
			get
			{
				var idKey = BuffStatus.Attack;
				var beforePar = this.attack;
				float val = beforePar;
				val = val + this.StatusMgr.GetAddStatus(idKey);
				val += beforePar * this.StatusMgr.GetCoefAddStatus(idKey);
				val *= this.StatusMgr.GetMulStatus(idKey);
				return Mathf.Clamp((int)val, 0, int.MaxValue);
			}
		}

		/// <summary>
		/// Only the coefficient applies, as a divisor: pace 2.0 with coef 0.25 gives 1.6, so a
		/// higher buff means a shorter pace.
		/// </summary>
		public float CalAttackPace
		{
			get
			{
				var idKey = BuffStatus.AttackPace;
				var beforePar = this.attackPace;
				float val = beforePar;
				
				val = val / (1 + this.StatusMgr.GetCoefAddStatus(idKey));
				return Mathf.Clamp((float)val, 0, float.MaxValue);
			}
		}
		
		/// <summary>
		/// Same formula on defense, floored at BattleConstants.MIN_DEFENCE.
		/// </summary>
		public int CalDefense
		{
			get
			{
				var idKey = BuffStatus.Defense;
				var beforePar = this.defense;
				float val = beforePar;
				val = val + this.StatusMgr.GetAddStatus(idKey);
				val += beforePar * this.StatusMgr.GetCoefAddStatus(idKey);
				val *= this.StatusMgr.GetMulStatus(idKey);
				return Mathf.Clamp((int)val, BattleConstants.MIN_DEFENCE, int.MaxValue);
			}
		}
		
		/// <summary>
		/// Same formula on criticalRate, floored at 0.
		/// </summary>
		public float CalCritical
		{
			get
			{
				var idKey = BuffStatus.Critical;
				var beforePar = this.criticalRate;
				float val = beforePar;
				val = val + this.StatusMgr.GetAddStatus(idKey);
				val += beforePar * this.StatusMgr.GetCoefAddStatus(idKey);
				val *= this.StatusMgr.GetMulStatus(idKey);
				return Mathf.Clamp((float)val, 0, float.MaxValue);
			}
		}
		
		/// <summary>
		/// Same formula on moveSpeed, floored at 0; the movement steps below use this value.
		/// </summary>
		public float CalMoovSpeed
		{
			get
			{
				var idKey = BuffStatus.MoveSpeed;
				var beforePar = this.moveSpeed;
				float val = beforePar;
				val = val + this.StatusMgr.GetAddStatus(idKey);
				val += beforePar * this.StatusMgr.GetCoefAddStatus(idKey);
				val *= this.StatusMgr.GetMulStatus(idKey);
				return Mathf.Clamp((float)val, 0, float.MaxValue);
			}
		}

		/// <summary>
		/// Reads and writes the transform, so Position changes move the whole enemy hierarchy.
		/// </summary>
		public override UnityEngine.Vector2 Position
		{
			get
			{
				return transform.position;
			}
			set
			{
				transform.position = value;
			}
		}

		/// <summary>
		/// Per-frame tick: refresh the stack group, set the status canvas draw order, catch HP that
		/// already reached zero, then run the state machine.
		/// </summary>
		public override void GameUpdate()
		{
			if (this.currentGameX != -1 && this.currentGameY != -1)
			{
				// GroupNo is this enemy's index in its cell's stack; enemies above index 0 stay
				// out of counters and knockback effects.
				this.GroupNo = BattleGridManager.Instance.GetStackIndex(this.GetInstanceID(), this.currentGameX, this.currentGameY);
			}
			else
			{
				this.GroupNo = -1;
			}
			
			var loadOrder = 10000;
			// Lower positions draw on top: y 1.5 gives 10000 + (10000 - 1500) + 400 = 18900, and y
			// 2.0 gives 18400.
			this.StatusCanvas.sortingOrder = loadOrder + (loadOrder - Mathf.FloorToInt(this.ViewRoot.transform.position.y * 1000)) + 400;

			// Covers HP lost by paths that skip DeadCheck, such as knockback damage or heals going
			// negative; the last attacker receives the exp message.
			if (this.currentHp <= 0 && !this.IsDead)
			{
				this.DeadCheck(this.LastAttackChara);
			}
			Fsm.UpdateState();
		}
		

		public override bool HandleMessage(BattleObjectTelegram msg)
		{
			return Fsm.HandleMessage(msg);
		}

		/// <summary>
		/// Moves toward dest by at most CalMoovSpeed * deltaTime per frame, snapping to dest when
		/// closer. It does not move under FORBID_MOVE, or while a player pair in its target lane is
		/// ahead of it (larger x) within 0.6 lane widths.
		/// </summary>
		public void GoAheadPerFrame(Vector2 dest)
		{
			if (this.StatusMgr.IsAilStatusExist(AilmentType.FORBID_MOVE))
			{
				return ;
			}

			foreach (var pair in PlayerManager.Instance.Pairs.Values)
			{
				// Pairs with a target and a finished lane change are compared by their lane; all
				// other pairs are compared through their grid position set below.
				if (pair.isTargetEnemy || pair.targetGameX != -1 || pair.targetGameY != -1)
				{
					if (pair.oldGameY == pair.targetGameY)
					{
						if (pair.oldGameY != this.targetGameY)
							continue;
						var diffX = Mathf.Abs(pair.Position.x - this.Position.x);
						
						if (pair.Position.x > this.Position.x && diffX <= BattleGridManager.Instance.LineW * 0.6)
						{
							return;
						}
						continue;
					}
				}

				BattleGridManager.PositionSet pset = BattleGridManager.Instance.GetPairPositionSet (pair.PairId);
				if (pset != null && pset.PosY == this.targetGameY)
				{
					var diffX = Mathf.Abs(pair.Position.x - this.Position.x);
					if (pair.Position.x > this.Position.x && diffX <= BattleGridManager.Instance.LineW * 0.6)
					{
						return;
					}
				}
			}
			
			var cPos = Position;
			var diff = dest - cPos;
			Vector2 nextPos;
			// Speed 2 with deltaTime 0.02 moves 0.04 units; if 0.04 or less remains, the enemy
			// lands on dest.
			if (diff.magnitude > this.CalMoovSpeed * Time.deltaTime)
			{
				nextPos = cPos + diff.normalized * this.CalMoovSpeed * Time.deltaTime;
			}
			else
			{
				nextPos = dest;
			}
			var isLineFailUp = false;
			var isLineFailDown = false;	
			if (isLineFailUp || isLineFailDown)
			{
				dest = Position;
				diff = dest - cPos;
				
				if (diff.magnitude > this.CalMoovSpeed * Time.deltaTime)
				{
					nextPos = cPos + diff.normalized * this.CalMoovSpeed * Time.deltaTime;
				}
				else
				{
					nextPos = dest;
				}
			}
			
			this.Position = nextPos;
		}
		
		/// <summary>
		/// Follows chainParent at CHAIN_DIFF_ONE offset with the same step rule as GoAheadPerFrame;
		/// chainParent must be set before calling.
		/// </summary>
		public void GoToChainPosition()
		{
			var chainNumber = this.chainNumber;
			var amari = chainNumber % 3;
			var dest = (Vector2)(chainParent.Position + CHAIN_DIFF_ONE);
			var cPos = Position;
			var diff = dest - cPos;
			
			if (diff.magnitude > this.CalMoovSpeed * Time.deltaTime)
			{
				var nextPos = cPos + diff.normalized * this.CalMoovSpeed * Time.deltaTime;
				
				this.Position = nextPos;
			}
			else
			{
				this.Position = dest;
			}			
		}
		
		/// <summary>
		/// Reinitializes the search area controller with mode 0 for this enemy; called at spawn and
		/// after each boss phase change.
		/// </summary>
		public void ChangeSercheArea()
		{
			enemySercheAreaCtr.Init(0, this);
		}
		
		/// <summary>
		/// Linear scan of pair ids; true when the pair is in the movement search list.
		/// </summary>
		public bool IsSearchArea(PlayerPair pair)
		{			
			for (int i = 0; i < this.TargetMovePlayerPairs.Count; i++)
			{
				int pairId = this.TargetMovePlayerPairs[i];
				if (pair.PairId == pairId)
				{
					return true;
				}
			}
			
			return false;
		}
		
		/// <summary>
		/// Same scan over the attack search list.
		/// </summary>
		public bool IsSearchAttackArea(PlayerPair pair)
		{			
			for (int i = 0; i < this.TargetAttackPlayerPairs.Count; i++)
			{
				int pairId = this.TargetAttackPlayerPairs[i];
				if (pair.PairId == pairId)
				{
					return true;
				}
			}
			
			return false;
		}
		
		/// <summary>
		/// Finds the pair this enemy faces. Right of its cell's center it looks one column ahead
		/// (nothing past column 12), otherwise in its own cell. The grid's recorded pair id is used
		/// first, then a scan of pairs by coordinates. Example: column 5 and right of center checks
		/// column 6.
		/// </summary>
		public PlayerPair SearchPlayer()
		{
			PlayerPair result = null;
			
			var pos = BattleGridManager.Instance.GetPosition(this.currentGameX, this.currentGameY);
			
			if (this.Position.x > pos.x)
			{
				if (this.currentGameX + 1 > 12)
					return null;
								
				var pSet = BattleGridManager.Instance.GetPositionSet(this.currentGameX + 1 , this.currentGameY);
				
				if (pSet!= null && pSet.ExistPairId >= 0)
				{
					result = PlayerManager.Instance.Pairs[pSet.ExistPairId];
				}
				else
				{
					foreach (var pair in PlayerManager.Instance.Pairs.Values)
					{
						if (pair.currentGameX == this.currentGameX + 1 && pair.currentGameY == this.currentGameY)
						{
							result = pair;
							break;
						}
					}
				}
			}
			else
			{
				// An off-grid enemy, with -1 in either axis, goes straight to the coordinate scan.
				var isPairSkip = true;
				if (this.currentGameX != -1 && this.currentGameY != -1)
				{
					var pSet = BattleGridManager.Instance.GetPositionSet(this.currentGameX, this.currentGameY);

					if (pSet != null && pSet.ExistPairId >= 0)
					{
						result = PlayerManager.Instance.Pairs[pSet.ExistPairId];

						isPairSkip = false;
					}
				}

				if (isPairSkip)
				{
					foreach (var pair in PlayerManager.Instance.Pairs.Values)
					{
						if (pair.currentGameX == this.currentGameX && pair.currentGameY == this.currentGameY)
						{
							result = pair;
							break;
						}
						
					}
				}
			}

			return result;
		}
		
		/// <summary>
		/// Row overlap by size: SMALL matches only its own row, MEDIUM also a pair one row index
		/// lower, LARGE up to two lower; any other size returns false.
		/// </summary>
		public bool isInSameLine(PlayerPair pair)
		{
			switch (sizeType)
			{
				//小
				case EnemySizeType.SMALL:
					if (this.currentGameY == pair.currentGameY)
					{
						return true;
					}
					break;

				//中
				case EnemySizeType.MEDIUM:
					if (this.currentGameY == pair.currentGameY || this.currentGameY == pair.currentGameY + 1)
					{
						return true;
					}
					break;

				//大
				case EnemySizeType.LARGE:
					if (this.currentGameY == pair.currentGameY || this.currentGameY == pair.currentGameY + 1 || this.currentGameY == pair.currentGameY + 2)
					{
						return true;
					}
					return false;
			}

			return false;
		}

        /// <summary>
        /// Every living enemy in the target cell sends a counter to target, 0.2 seconds apart
        /// starting at 0.8: three enemies send at 0.8, 1.0 and 1.2. Only an enemy with GroupNo 0 or
        /// below starts this. lastAttackTime is then set to now plus the next delay, so Attack's
        /// interval runs from after the counters.
        /// </summary>
        public void CounterAttack(PlayerChara target)
        {
						Debug.Log("CounterAttack!!!!!!!!!!!!");
						if (this.GroupNo > 0) {
							return;
						}
			
						Debug.Log("<color=red>Enemy</color> Counter", this.gameObject);

						// カウンター
						var delay = ENEMY_COUNTER_DEFAULT_DELAY;
						// 攻撃してるエネミーはターゲットの枠内のすべてのコンポーネント
						var self = this;
						var count = 1;

						var gridSet = BattleGridManager.Instance.GetPositionSet(this.targetGameX, this.targetGameY);
						Debug.Log("pset.ExistEnemyId:" + gridSet.ExistEnemyId.Count);		
						// ToList copies the ids, so cell changes made while messages are sent do
						// not disturb this loop.
						List<int> gridExistEnmeyIds = gridSet.ExistEnemyId.ToList();

						for (int i = 0; i < gridExistEnmeyIds.Count; i++)
						{
								int enemyId = gridExistEnmeyIds [i];
				
								// An id with no registered enemy ends the whole method, and
								// lastAttackTime is then left unchanged.
								if (!EnemyManager.Instance.Enemys.ContainsKey(enemyId))
								{
									return;
								}
								
								var findEnemy = EnemyManager.Instance.Enemys[enemyId];
	
								if (findEnemy != null && !findEnemy.IsDead)
								{
										findEnemy.SendCounterTo (target, delay);
										delay = delay + ENEMY_KNOCKBACK_DURATION;
								}
						}
				
						this.lastAttackTime = GameTime.BattleTime + delay;
        }

        /// <summary>
        /// Sends a delayed PlayerCharaWasCountered telegram carrying this enemy, so the receiver
        /// knows who countered.
        /// </summary>
        private void SendCounterTo(PlayerChara target, float delay)
        {
						Debug.Log(string.Format("<color=cyan>SendCounterTo</color> delay:{0}", delay));
						ExtraMessage extra = new ExtraMessage();
						extra.enemy = this;

						MessageDispatcher.SendMessage(this, target, TelegramType.PlayerCharaWasCountered, extra, delay);
        }



		/// <summary>
		/// Only when EnemyManager actually removed this enemy are the grid entry and GameObject
		/// destroyed, so a second call does nothing.
		/// </summary>
		public void Destroy()
		{
			var delete = EnemyManager.Instance.Remove(this);
			if (delete)
			{
				BattleGridManager.Instance.DeleteEnemyPos(this.GetInstanceID());
				Destroy(this.gameObject);
			}
		}
		
		/// <summary>
		/// Entry point for normal player hits. It ignores the hit when the attacker's pair has
		/// FORBID_ATTACK or this enemy is already dead or at 0 HP.
		/// </summary>
		public void WasAttacked(PlayerChara playerChara)
		{
			Debug.Log("<color=red>WasAttacked</color>: Attacker PairId=" + playerChara.Pair.PairId, this.gameObject);
					
			if ( playerChara.Pair.StatusMgr.IsAilStatusExist(AilmentType.FORBID_ATTACK) )
			{
				return ;
			}
			
			Debug.Log("currentHp=" + this.currentHp, this.gameObject);
			
			if (this.IsDead || this.currentHp <= 0)
			{
				Debug.Log("Over Kill currentHp=" + this.currentHp, this.gameObject);
				return ;
			}
			this.WasAttackedCallback(playerChara);
		}
		
		/// <summary>
		/// Resolves one normal hit: hit roll, critical roll, damage, ability triggers, skill point
		/// bonuses, critical knockback and stun, then the death check. A survivor may switch to
		/// EnemyCounterState, and a kill may heal the attacker.
		/// </summary>
		private void WasAttackedCallback(PlayerChara playerChara)
		{			
			AttackCompatibitityType compati = BattleUtil.GetAttackCompatibility(this.attributeType, playerChara.Pair.AttributeType);
							
			// Sums the attack of matching parts (no attribute, or this enemy's attribute);
			// CalcDamage adds it to the damage rate, so 1.0 + 0.2 turns attack 500 into 600 before
			// defense.
			float specifcDamage = 0;
			if(playerChara.Pair.StatusMgr.IsAilStatusExist(AilmentType.COMPATI_ATTRIBUTE_PLUS_DAMAGE_PAR))
			{
				var parts = playerChara.Pair.StatusMgr.GetAilmentStatusSkillPartInfo(AilmentType.COMPATI_ATTRIBUTE_PLUS_DAMAGE_PAR);
				for (int i = 0; i < parts.Count; i++)
				{
					var part = parts[i];
					if (part.attributeType == AttributeType.NONE)
					{
						specifcDamage += part.attack;
					}
					else if (part.attributeType == this.attributeType)
					{
						specifcDamage += part.attack;	
					}
				}
			}
			int count = 0;
			var damage = 0;
			var damage2 = 0;
			bool isCritical = false;
			var isCritical2 = false;
			
			// Hit roll uses the attacker's hitRate out of 100; under DARK a passed roll survives
			// only one time in three (Random.Range(0,3) >= 2).
			bool isLucy = BattleUtil.DrawLots(playerChara.hitRate, 100);
			if (isLucy && playerChara.Pair.StatusMgr.IsAilStatusExist(AilmentType.DARK))
			{
				isLucy = (UnityEngine.Random.Range(0, 3f) >= 2) ? true : false;
				if (!isLucy)
					view.Miss();
			}
			
			if (isLucy)
			{
				float criticalRate = playerChara.CalCritical;
				
				float criticalCorrection = 1;
				
				// Attacker 5 levels above multiplies the crit chance by
				// CRITICAL_POW_BATTLE_LEVEL_ABOVE^5; 2 below gives (1/1.3)^2, about 0.59; equal
				// levels give 1.
				var checkLevel = playerChara.battleLevel - this.battleLevel; //レベルさの計算
				
				if (checkLevel > 0)
				{
					criticalCorrection = Mathf.Pow(BattleConstants.CRITICAL_POW_BATTLE_LEVEL_ABOVE, Mathf.Abs(checkLevel));
				}
				else if (checkLevel <= 0)
				{
					criticalCorrection = Mathf.Pow( 1 / 1.3f , Mathf.Abs(checkLevel));
				}				
				Debug.Log("checkLevel:" + checkLevel);

				var skillPlusPar = 0f;
				
				// The specialty critical bonus counts only on a NORMAL compatibility hit.
				if (compati == AttackCompatibitityType.NORMAL)
				{
					if(playerChara.Pair.StatusMgr.IsAilStatusExist(AilmentType.SPECIALTY_ATTACK_CRITICAL_RATE_UP))
					{
						skillPlusPar = playerChara.Pair.StatusMgr.GetAilmentStatus(AilmentType.SPECIALTY_ATTACK_CRITICAL_RATE_UP);
					}
				}
				// Stays 1 if the enemy has no grid entry; otherwise it is the footing of the
				// enemies lined up on the side of the hit.
				float checkFooting = 1;
				
				BattleGridManager.CHECK_LINE line = CheckPosToLine(playerChara);

				var eSet = BattleGridManager.Instance.GetEnemyPositionSet(this.GetInstanceID());
				if (eSet == null)
				{
						Debug.LogWarning("pset is null");	
				}
				else
				{
						checkFooting = BattleGridManager.Instance.GetLineExistFooting(false , line, eSet.PosX, eSet.PosY);
				}                
            
				// criticalRate 0.2 + bonus 0.1, footing 2, correction 1 gives 0.15; a roll of 0.15
				// or less is critical.
				float criticalPar = (criticalRate + skillPlusPar) / checkFooting * criticalCorrection;
				float checkPar = UnityEngine.Random.Range (0, 1f);

				Debug.Log("(criticalRate:" + criticalRate + "+ skillPlusPar:" + skillPlusPar + ") / (checkFooting:" + checkFooting + " * criticalCorrection:" + criticalCorrection + ") = criticalPar:" + criticalPar + "| checkPar:" + checkPar, this.gameObject);
				
				isCritical = (checkPar <= criticalPar);

				Debug.Log("<color=magenta>PlayerAttack isCritical</color>:" + isCritical + " criticalPar:" + criticalPar, this.gameObject);

				// Damage is computed for the hit before the critical and stun multipliers.
				damage = CalcDamage(playerChara.CalAttack, compati, specifcDamage);

				this.attackedCountTotal ++;
				this.attackedCount ++;
				//クリティカル
				if (isCritical)
				{
					// Each 1.5x truncates: 101 becomes 151 as a critical, then 226 if the enemy is
					// also stunned.
					damage = (int)(damage * 1.5);
				}
				
				//自分がスタン状態なら的確計算
				if (this.StatusMgr.IsAilStatusExist(AilmentType.STAN))
				{
					damage = (int)(damage * 1.5);
				}
				
				// With enemy invincibility on, HP is untouched but the damage number is still
				// shown below.
				if (!BattleMainSceneController.GameController.IsEnemyInvincible)
				{
					this.currentHp -= damage;
					
					this.AbilityCheck(PassiveSkillInfo.PassiveTrigerType.HP_PAR);
				}
				
				count++;
			}

			this.view.Hit(isCritical2, compati);
			// A missed hit shows damage 0; the HP ratio uses the buffed maximum.
			this.view.Damage(damage, compati, (float)this.currentHp / this.CalHpMax, isCritical);

			//２連続攻撃
			if (isCritical2)
			{
				if (BattleUtil.DrawLots(playerChara.hitRate, 100))
				{
					damage2 = CalcDamage(playerChara.CalAttack, compati);
												
					if (!BattleMainSceneController.GameController.IsEnemyInvincible)
					{
						this.currentHp -= damage2;
						this.AbilityCheck(PassiveSkillInfo.PassiveTrigerType.HP_PAR);
					}
					
					count++;
				}

        this.view.DelayDamage(damage2, compati, (float)this.currentHp / this.CalHpMax, false);
			}

			bool downFlg = false;
			// Attack triggers, critical skill point bonuses and knockback only happen when some
			// damage was dealt.
			var checkDamage = damage > 0 || damage2 > 0;
			if (checkDamage)
			{
				playerChara.Pair.PairAbilityCheck(PassiveSkillInfo.PassiveTrigerType.ATTACK);
				
				if (isCritical)
				{
					playerChara.Pair.PairAbilityCheck(PassiveSkillInfo.PassiveTrigerType.CRITICAL);
					
					// Sums matching part values the same way as the damage bonus; a positive total
					// drops skill points toward the attacker's pair.
					if(playerChara.Pair.StatusMgr.IsAilStatusExist(AilmentType.SPECIFC_ATTACK_CRITICAL_SKILL_EXP_GET))
					{
						var plusSkillPoint = 0f;
						var parts = playerChara.Pair.StatusMgr.GetAilmentStatusSkillPartInfo(AilmentType.SPECIFC_ATTACK_CRITICAL_SKILL_EXP_GET);
						for (int i = 0; i < parts.Count; i++)
						{
							var part = parts[i];
							
							if (part.attributeType == AttributeType.NONE)
							{
								plusSkillPoint += part.attack;
							}
							else if (part.attributeType == this.attributeType)
							{
								plusSkillPoint += part.attack;	
							}
						}
						
						if (plusSkillPoint > 0)
						{
							AddSkillPoint(plusSkillPoint, playerChara.Pair.PairId);
						}						
					}
					
					// The specialty skill point bonus needs a NORMAL compatibility hit in addition
					// to the critical.
					if (compati == AttackCompatibitityType.NORMAL)
					{
						if(playerChara.Pair.StatusMgr.IsAilStatusExist(AilmentType.SPECIALTY_ATTACK_CRITICAL_SKILL_EXP_GET))
						{
							var plusSkillPoint = playerChara.Pair.StatusMgr.GetAilmentStatus(AilmentType.SPECIALTY_ATTACK_CRITICAL_SKILL_EXP_GET);
							
							if (plusSkillPoint > 0)
							{
								AddSkillPoint(plusSkillPoint, playerChara.Pair.PairId);
							}						
						}
					}
				}
				
				//クリティカル、カウンター
				if (isCritical && !this.StatusMgr.IsAilStatusExist(AilmentType.STAN))
				{
					//プレイヤーのX座標 > エネミーのX座標
					if (playerChara.Pair.Position.x > Position.x)
					{
							// A critical on an enemy that is not stunned pushes it away from an
							// attacker standing to its right; the extra knockback cells and stun
							// time come from the attacker's ailments.
							int plusKnockback = 0;
							
							//クリティカル回数分ノックバック
							if (playerChara.Pair.StatusMgr.IsAilStatusExist(AilmentType.CRITICAL_PLUS_KNOCKBACK))
							{
								var plusRate = playerChara.Pair.StatusMgr.GetAilmentStatus(AilmentType.CRITICAL_PLUS_KNOCKBACK);
								var check =  UnityEngine.Random.Range(0, 1f); 
								// The bonus applies when the roll exceeds the ailment value: a
								// value of 0.3 gives a 70% chance of adding the stack count.
								if( check > plusRate )
								{
									plusKnockback = playerChara.Pair.StatusMgr.GetAilmentStatusCount(AilmentType.CRITICAL_PLUS_KNOCKBACK); 
								}
							}
						
							float plusStanDownTime = 0;
							if (playerChara.Pair.StatusMgr.IsAilStatusExist(AilmentType.CRITICAL_PLUS_STAN))
							{
								var plusRate = playerChara.Pair.StatusMgr.GetAilmentStatus(AilmentType.CRITICAL_PLUS_STAN);
								var check = UnityEngine.Random.Range(0, 1f);
								if( check > plusRate )
								{
									plusStanDownTime = playerChara.Pair.StatusMgr.GetAilmentStatusCount(AilmentType.CRITICAL_PLUS_STAN); 
								}
							}
						
							// DOWN_TIME_UP always lengthens the stun, with no roll.
							if (playerChara.Pair.StatusMgr.IsAilStatusExist(AilmentType.DOWN_TIME_UP))
							{
								plusStanDownTime += playerChara.Pair.StatusMgr.GetAilmentStatus(AilmentType.DOWN_TIME_UP); 
							}
						
							// Marks the enemy as knocked down, which suppresses the counter below.
							downFlg = true;
							var checkLine = CheckPosToLine(playerChara);
							// Knocks back 1 cell plus the bonus stacks along the side the attacker
							// hit from.
							this.Knockback(checkLine, 1 + ENEMY_KNOCKBACK_RATE * plusKnockback, ENEMY_KNOCKBACK_DURATION, playerChara,false,0);
							
							// Stun lasts 5 plus any bonus time.
							this.StanStop(5 + plusStanDownTime);


						} else {
							Debug.LogWarning("No Knockback........");
						}
				}
			}
			
			//エネミー死亡判定
			this.DeadCheck(playerChara, isCritical);
			// A survivor that is neither stunned nor knocked down counters; at column 10 it
			// counters only attackers found in its search or attack lists.
			if (!this.IsDead)
			{
				if (!this.StatusMgr.IsAilStatusExist(AilmentType.STAN) && !downFlg)
				{
					Debug.Log("Counter Fock", this.gameObject);
					//反撃
					var counterCheck = true;
						
					if (this.currentGameX == 10 && !this.IsSearchArea(playerChara.Pair) && !this.IsSearchAttackArea(playerChara.Pair))
					{
						counterCheck = false;
						Debug.LogWarning("Out Search Area: PairId=" + playerChara.Pair.PairId);

					}

					if (counterCheck)
						this.Fsm.ChangeState(new EnemyCounterState(playerChara.Pair));
				}	
			}
			else
			{
				// A kill heals the attacker by the summed values of the matching destroy-heal
				// parts.
				var specifcHealPoint = 0f;
				if(playerChara.Pair.StatusMgr.IsAilStatusExist(AilmentType.SPECIFC_DESTROY_HEAL))
				{
					var parts = playerChara.Pair.StatusMgr.GetAilmentStatusSkillPartInfo(AilmentType.SPECIFC_DESTROY_HEAL);
					for (int i = 0; i < parts.Count; i++)
					{
						var part = parts[i];
						if (part.attributeType == AttributeType.NONE)
						{
							specifcHealPoint += part.attack;
						}
						else if (part.attributeType == this.attributeType)
						{
							specifcHealPoint += part.attack;	
						}
					}
				}
				if (specifcHealPoint > 0)
				{
					playerChara.Heal((int)specifcHealPoint);
				}
				
				// Destroy-triggered passives of the attacker's pair fire after the heal.
				playerChara.Pair.PairAbilityCheck(PassiveSkillInfo.PassiveTrigerType.DESTROY);
			}
		}
		
		/// <summary>
		/// Builds the exp telegram for a hit. At 0 HP it shows the critical bonus effect when the
		/// enemy was stunned or the hit was critical, then calls DeadSet, which sends the telegram
		/// after the drop animation. While alive it sends the per-attack exp at once. With a null
		/// attacker no telegram is sent.
		/// </summary>
		public void DeadCheck(PlayerChara playerChara, bool isCritical = false)
		{
			ExtraMessage extra = new ExtraMessage();
			extra.enemy = this;
			extra.enemyAttributeType = this.attributeType;
			extra.enemyExp = this.exp;
			// 経験値倍率
			extra.enemyExpPerAttack = this.expPerAttack;
			extra.playerChara = playerChara;
			
			if (currentHp <= 0)
			{
				if (IsDead)
				{
					return ;
				}
				
				// The bonus effect only plays at column 10 or less, and each play lowers the
				// controller's BossSpawnCount by one.
				if (this.StatusMgr.IsAilStatusExist(AilmentType.STAN) || isCritical)
				{
					if (this.currentGameX <= 10)
					{
						var critEffect = (GameObject)Instantiate(ResourceController.ResourcesLoad("Animations/BattleTemp/CriticalBonus/CriticalBonus"), BattleMainSceneController.GameController.battleUI.BossHpBarCtr.transform.parent.FindChild("BossPopInfo"));
						critEffect.transform.localScale = Vector3.one;
						critEffect.transform.localPosition = new Vector3(30, -130);

						critEffect.GetComponent<CriticalBonusController>().Initialize(-2);
						BattleMainSceneController.GameController.GlobalState.BossSpawnCount--;
					}
				}
				
				if(playerChara != null)
				{
					this.LastAttackChara = playerChara;
				}
				
				extra.enemyAlive = EnemySendAliveStatus.DEAD;
				
				// The exp telegram goes out from the drop animation's end callback, so it waits
				// for the visual drop.
				DeadSet(playerChara, () => {
					
					if (playerChara != null)
					{
						MessageDispatcher.SendMessage(this, playerChara.Pair, TelegramType.PlayerPairExpGet, extra, 0);
					}
				});
				
			}
			else
			{
				// Hits that do not kill still report exp so the pair gains per-attack exp.
				extra.enemyAlive = EnemySendAliveStatus.ALIVE;
				
				if (playerChara != null)
				{
					MessageDispatcher.SendMessage(this, playerChara.Pair, TelegramType.PlayerPairExpGet, extra, 0);
				}				
			}		
		}
		
		/// <summary>
		/// Finishes a kill. A boss with further phase rows switches phase and returns without
		/// calling animeEndFunc, so no kill exp is sent for a phase. Otherwise it frees the grid
		/// cell, counts the kill, enters EnemyDeadState, records the timeline id once, plays the
		/// exp drops and shows the drop box.
		/// </summary>
		private void DeadSet(PlayerChara playerChara, Action animeEndFunc)
		{
			if (IsDead)
			{
				return ;
			}
			
			// Needs at least one row after the current one: 3 rows at bossIndex 1 still allow the
			// change to row 2.
			if (this.isBoss && this.GetBossListCount() > this.bossIndex + 1)
		  {
   		  if (bossStatusChanging)
	    	{
		    	return ;
	    	}
		    // Set before the change and cleared only after it succeeds, so overlapping kills
		    // during the change return early.
		    bossStatusChanging = true;
		    
		    // The new phase restarts from EnemyThinkState and the boss HP bar is refreshed to its
		    // full HP.
		    if (this.BossChangeStatus())
		    {
				  this.Fsm.ChangeState(new EnemyThinkState());
				  bossStatusChanging = false;
				  
				  BattleMainSceneController.GameController.battleUI.BossHpUpdate();
				  
		    }
		    
			  return ;

			}
			
			if (this.isBoss)
			{
				BattleMainSceneController.GameController.isDestroyBoss = true;
			}

			// The grid cell is freed before the state change so other units can enter it during
			// the death animation.
			BattleGridManager.Instance.DeleteEnemyPos(this.GetInstanceID());
			
			if (playerChara != null)
			{
				AddDestroyedEnemyCount(playerChara);
			}
			
			this.Fsm.ChangeState(new EnemyDeadState());

			
			// Each timeline id is recorded at most once, even if the id is shared.
			if (!BattleMainSceneController.GameController.GlobalState.DestroyedEnemyIds.Contains(this.timelineDataId))
			{
				BattleMainSceneController.GameController.GlobalState.DestroyedEnemyIds.Add(this.timelineDataId);
			}
			
			
			
			if (playerChara != null)
			{
				int killedMultiply = 1;//通常
				
				if (this.LastAttackChara != null)
				{
					var compati = BattleUtil.GetAttackCompatibility(this.attributeType, this.LastAttackChara.Pair.AttributeType);
					
					if (compati == AttackCompatibitityType.NORMAL)
					{
						killedMultiply = 3;//特効
					}
				}
				// Exp is tripled on a NORMAL compatibility kill: exp 40 gives getExp 120.
				var getExp = Mathf.FloorToInt(this.exp * Mathf.Clamp(killedMultiply, 0, int.MaxValue));
				var spos = this.transform.position;
				
				// A tripled kill shows three drops of getExp at 0.25, 0.5 and 0.75 seconds; only
				// the last carries animeEndFunc, so the telegram is sent once.
				if (killedMultiply == 3)
				{
					Observable.Timer(TimeSpan.FromSeconds(EXP_GET_DELAY * 0.5f)).Subscribe((_) =>
			        {
			           	//ドロップ
						view.ViewDropExpPoint(getExp, DropExpType.EXP, playerChara.Pair.PairId, spos, null);
			        });
			        
			        Observable.Timer(TimeSpan.FromSeconds(EXP_GET_DELAY)).Subscribe((_) =>
			        {
			           	//ドロップ
						view.ViewDropExpPoint(getExp, DropExpType.EXP, playerChara.Pair.PairId, spos, null);
			        });
			        
			        Observable.Timer(TimeSpan.FromSeconds(EXP_GET_DELAY * 1.5f)).Subscribe((_) =>
			        {
			           	//ドロップ
						view.ViewDropExpPoint(getExp, DropExpType.EXP, playerChara.Pair.PairId, spos, animeEndFunc);
			        });
				}
				else
				{
					   	//ドロップ
						view.ViewDropExpPoint(getExp, DropExpType.EXP, playerChara.Pair.PairId, spos, animeEndFunc);
				}
			}
			
			//ボックス
			if (this.dropBoxType > 0)
			{
				// A drop box appears only for a positive dropBoxType.
				view.ViewDropBox(this.dropBoxType);
			}
			
		}
		
		private void AddDestroyedEnemyCount(PlayerChara playerChara)
		{
			// Adds one kill to the counter kept for the attacker's pair id.
			var dic = BattleMainSceneController.GameController.GlobalState.DestroyedEnemyCounts;
			dic[playerChara.Pair.id] = dic[playerChara.Pair.id] + 1;
		}
		
		//クリティカル以外のダメージ
		public void SkillDirectDamage(int damage, int minHp)
		{
			// Keeps HP at minHp when minHp is positive: HP 100, damage 150, minHp 10 gives damage
			// 90 and HP 10; damage of 0 or below does nothing.
			if (minHp > 0 && (this.currentHp - damage) <= minHp)
			{
				damage = this.currentHp - minHp;
			}
			
			if (damage <= 0)
			{
				return ;
			}
			
			this.currentHp -= damage;
			this.AbilityCheck(PassiveSkillInfo.PassiveTrigerType.HP_PAR);
			view.ShowDamageCounter(damage);

			// Null attacker: death is handled but no exp telegram is sent.
			this.DeadCheck(null);
		}
		
		public void DirectDamage(int damage, bool isAlive = false)
		{
			// isAlive leaves 1 HP: HP 30 with damage 50 becomes damage 29.
			if (isAlive && (this.currentHp - damage) <= 0)
			{
				damage = this.currentHp - 1;
			}
			this.currentHp -= damage;
			this.AbilityCheck(PassiveSkillInfo.PassiveTrigerType.HP_PAR);

			this.view.Damage(damage, AttackCompatibitityType.NORMAL, (float)this.currentHp / this.CalHpMax, false); 

			if (this.currentHp <= 0)
			{
				// Enters EnemyDeadState directly, without DeadSet, so this path gives no exp drop,
				// no kill count and no boss phase change.
				this.Fsm.ChangeState(new EnemyDeadState());	
			}
		}
		
		/// <summary>
		/// Checks the type of the position to line.
		/// </summary>
		/// <returns>The position to line.</returns>
		/// <param name="playerChara">Attacking player character.</param>
		private BattleGridManager.CHECK_LINE CheckPosToLine(PlayerChara  playerChara)
		{
			// A stationary pair with a grid entry is judged by rows: same row LEFT, a higher row
			// index DOWN, a lower one UP.
			BattleGridManager.CHECK_LINE result = BattleGridManager.CHECK_LINE.LEFT;
			
			var isPairMove = playerChara.Pair.IsMove();
			var pSet = BattleGridManager.Instance.GetPlayerPairPositionSet(playerChara.Pair.PairId);
			
			Debug.Log("WasAttack CheckPosToLine: isMove=" + isPairMove);
			
			if (!isPairMove && pSet != null)
			{
				Debug.Log("pset.Y:" + pSet.PosY + " == enemy.currentGameY:" + this.currentGameY);
				if (pSet.PosY == this.currentGameY)
				{
					result = BattleGridManager.CHECK_LINE.LEFT;
				}
				else if (pSet.PosY > this.currentGameY)
				{
					result = BattleGridManager.CHECK_LINE.DOWN;
				}
				else
				{
					result = BattleGridManager.CHECK_LINE.UP;
				}
			}
			else
			{
				// A moving pair is judged by world offset: the vertical side wins when |dy| >=
				// |dx|, so dy 0.5 and dx 1.2 gives LEFT.
				var subY = this.Position.y - playerChara.Pair.Position.y;
				var subX = this.Position.x - playerChara.Pair.Position.x;
				if (Mathf.Abs(subY) >= Mathf.Abs(subX))
				{
					if (playerChara.Pair.Position.y > this.Position.y)
					{
						result = BattleGridManager.CHECK_LINE.DOWN;
					}
					else
					{
						result = BattleGridManager.CHECK_LINE.UP;
					}
				}
				else
				{
					result = BattleGridManager.CHECK_LINE.LEFT;
				}
			}
			
			return result;
		}
		
		public void StanStop( float  downTime)
		{
			ExtraMessage extra = new ExtraMessage();
			extra.enemy = this;
			extra.AddValue = downTime;
			
			// Sent to itself with no delay; the stun length travels in AddValue.
			MessageDispatcher.SendMessage(this, this, TelegramType.EnemyStan, extra, 0.0f);
		}

		//全体ノックバック
		public void Knockback(BattleGridManager.CHECK_LINE checkLine, int rate, float duration, PlayerChara playerChara, bool plusDown = false, float plusDownTime = 0)
		{					
			// Pushes every enemy lined up on checkLine, starting from the farthest occupied cell
			// (i = count) and moving back toward this one, so front cells clear before the cells
			// behind move into them.
			var count = BattleGridManager.Instance.GetLineExistCount(false, checkLine, this.currentGameX, this.currentGameY);
			
			int oldX = this.currentGameX;
			int oldY = this.currentGameY;

			int moveX = 0;
			int moveY = 0;
			switch (checkLine)
			{
				case BattleGridManager.CHECK_LINE.DOWN:
					moveY = -1;
					break;
					
				case BattleGridManager.CHECK_LINE.UP:
					moveY = 1;
					break;
					
				case BattleGridManager.CHECK_LINE.LEFT:
					moveX = -1;
					break;
					
				case BattleGridManager.CHECK_LINE.RIGHT:
					moveX = 1;
					break;
			}
			
			for (int i = count; i > 0; i--)
			{
				var k = i - 1;
				
				Debug.Log("Knockback Count:i" + i);
				oldX = this.currentGameX + (moveX * k);
				oldY = this.currentGameY + (moveY * k);
				
				// For LEFT at column 6 with count 2 and rate 1, the far cell (k = 1) moves from 5
				// to 4, then this cell (k = 0) moves from 6 to 5; the row offset always uses k +
				// 1.
				var cX = this.currentGameX + ( moveX * (k + rate) );
				var cY = this.currentGameY + ( moveY * (k + 1) );
				
				// Columns outside 3 to 9 end the push; with rate above 1 the same cell is retried
				// with the rate lowered by one.
				if (cX < 3 || cX > 9)
				{
					if (rate > 1)
					{
						i++;
						rate--;
						continue;
					}
					break;
				}
				// A push off rows 0 to 2 deals 1.5x damage to every enemy in the edge cell instead
				// of moving them, then ends the loop.
				if (cY < 0 || cY > 2)
				{
				
					//盤外
					var pset = BattleGridManager.Instance.GetPositionSet(oldX, oldY);
					
					var gridExistEnmeyIds = pset.ExistEnemyId.ToList();
					for (int d = 0; d < gridExistEnmeyIds.Count; d++)
					{
						int enemyId = gridExistEnmeyIds[d];
						if (EnemyManager.Instance.Enemys.ContainsKey(enemyId))
						{
							var findEnemy = EnemyManager.Instance.Enemys[enemyId];
		
							var compati = BattleUtil.GetAttackCompatibility(this.attributeType, playerChara.Pair.AttributeType);
							// Compatibility comes from this enemy's attribute; defense comes from
							// each enemy that is hit.
							var damage = (int)(findEnemy.CalcDamage(playerChara.CalAttack, compati) * 1.5);
							findEnemy.currentHp -= damage;
							
							findEnemy.view.DelayDamage(damage, compati, (float)findEnemy.currentHp / findEnemy.CalHpMax, false);
							findEnemy.DeadCheck(playerChara, false);
						}					
					}
					
					break;
				}
				var gSet = BattleGridManager.Instance.GetPositionSet(cX, cY);
				
				// A player pair in the destination cell stops the push there and for every cell
				// behind it.
				if (gSet.ExistPairId >= 0)
				{
					break;
				}
				
				var oSet = BattleGridManager.Instance.GetPositionSet(oldX, oldY);
				
				List<int> gridEnemyIds = oSet.ExistEnemyId.ToList();
						
				for (int d = 0; d < gridEnemyIds.Count; d++)
				{
		
					int enemyId = gridEnemyIds[d];
					
					if (EnemyManager.Instance.Enemys.ContainsKey(enemyId))
					{
						var findEnemy = EnemyManager.Instance.Enemys[enemyId];
						
						// Every enemy registered in the source cell moves together.
						findEnemy.MoveKnockback(checkLine, rate, duration, playerChara, plusDown, plusDownTime);
					}
				}
			}

		}
		
		//ノックバック
		public int ActiveKnockback(int rate)
		{
			// Pushes this enemy left by up to rate cells from its grid cell and returns the
			// distance moved. It stops at column 3, at the world x of column 3, or at a player
			// pair. An enemy cell in the way is pushed first with the remaining rate, and this
			// enemy follows it. Example: rate 3 at column 7, column 6 empty, column 5 enemy moves
			// 1: dist = 1 + 1 = 2.
			var checkLine = BattleGridManager.CHECK_LINE.LEFT;
			int moveX = targetGameX;
			int moveY = targetGameY;
			var eSet = BattleGridManager.Instance.GetEnemyPositionSet(this.GetInstanceID());
			if (eSet == null)
			{
				Debug.LogError("checkSet is null");
				return 0;
			}
			moveX = eSet.PosX;
			moveY = eSet.PosY;
			var result = true;
			var dist = 0;
			
			// World position of column 3 in this row; the push may not reach its x.
			var areaPos = BattleGridManager.Instance.GetPosition(3, moveY);
			
			for (int i = 1; i <= rate; i++)
			{
				var cX = moveX - i;
				
				if (cX < 3)
					break;
				
				var cXPos = this.Position.x - (dist * BattleGridManager.Instance.LineW);
				
				if (cXPos <= areaPos.x)
					break;
				
				var eSet2 = BattleGridManager.Instance.GetPositionSet(cX, moveY);
				
				if (eSet2.ExistPairId >= 0)
				{
					break;
				}
				
				// Only enemies with GroupNo 0 or below in the blocking cell are pushed, each with
				// rate + 1 - i cells.
				if (eSet2.IsEnemy)
				{
					var targetEnemys = new List<Enemy>();
					for(int j = 0; j < eSet2.ExistEnemyId.Count; j++)
					{
						var enemyId =  eSet2.ExistEnemyId[j];
						
						var findEnemy = EnemyManager.Instance.Enemys[enemyId];
						
						if (findEnemy.GroupNo > 0)
							continue;
						
						targetEnemys.Add(findEnemy);
					}
					
					if (targetEnemys.Count > 0)
					{
						if (targetEnemys.Count > 1)
						{
							Debug.LogWarning("Enemy Add Target One Over:" + targetEnemys.Count);
						}
						
						var isKnucAdd = false;
						for (int j = 0; j < targetEnemys.Count; j++)
						{

							var tEnemy = targetEnemys[j];
							var targetRate = (rate + 1) - i;
							int checkKnuc = tEnemy.ActiveKnockback(targetRate);
							
							if (!isKnucAdd && checkKnuc != 0)
							{
								// Only the first nonzero result counts; this enemy then ends one
								// cell behind the pushed enemy's new spot.
								dist = i - 1 + checkKnuc;
								
								isKnucAdd = true;
							}						
						}
						
					}
					
					break;
				}
				
				// An empty cell lets the enemy advance to it.
				dist = i;
			}
			
			if (eSet.ExistEnemyId.Count > 0)
			{
				
				List<int> gridExistEnmeyIds = eSet.ExistEnemyId.ToList();
							
				for (int i = 0; i < gridExistEnmeyIds.Count; i++)
				{
		
					int enemyId = gridExistEnmeyIds[i];
					
					if (EnemyManager.Instance.Enemys.ContainsKey(enemyId))
					{
						var findEnemy = EnemyManager.Instance.Enemys[enemyId];
					
							//他のエネミーにノックバックを飛ばす
							if (dist > 0)
							{
								// Longer pushes take longer: 0.2 + 0.1 * dist, so 2 cells take 0.4
								// seconds.
								var duration = ENEMY_KNOCKBACK_DURATION + (((float)dist) * 0.1f);
								findEnemy.MoveKnockback(checkLine, dist, duration, null);
							
								Debug.LogWarning("MoveKnockback", this.gameObject);
							}
							else
							{
								if (this.GroupNo <= 0 )
									findEnemy.view.KnockbackEffect(result);
							}
						
						if (dist > 0)
						{
							//見た目上はノックバックできるけど実際にはできないのでポジションを-してる
							findEnemy.currentGameX = findEnemy.currentGameX - dist;
						}
					}
				}
			}
			// 0 means nothing moved; callers can add this to their own distance.
			return dist;
		}
		
        public void MoveKnockback(BattleGridManager.CHECK_LINE line, int rate, float duration, PlayerChara playerChara, bool plusDown = false, float plusDownTime = 0)
        {
            // Calls within duration of the last accepted knockback are ignored, which keeps
            // overlapping chain pushes from stacking.
            if (GameTime.BattleTime < this.LastKnockback + duration)
            {
                Debug.LogWarning("Knockback wait", this.gameObject);
                return;
            }
						
				this.LastKnockback = GameTime.BattleTime;
            
			var endValue = Vector3.zero;
			
			int plusX = 0;
			int plusY = 0;
			
			var isHitEffectFlip = true;
			
			// The target is rate lane heights or widths away; RIGHT alone flips the hit effect the
			// other way.
			switch (line)
			{
				case BattleGridManager.CHECK_LINE.UP:
					plusY = 1 * rate;
					endValue = this.Position + (Vector2.up * (BattleGridManager.Instance.LineH * rate));
                    break;

				case BattleGridManager.CHECK_LINE.DOWN:
					plusY = -1 * rate;
					endValue = this.Position + (Vector2.down * (BattleGridManager.Instance.LineH * rate));
                    break;

				case BattleGridManager.CHECK_LINE.LEFT:
					plusX = -1 * rate;
					endValue = this.Position + (Vector2.left * (BattleGridManager.Instance.LineW * rate));
                    break;

				case BattleGridManager.CHECK_LINE.RIGHT:
					isHitEffectFlip = false;
					plusX = 1 * rate;
					endValue = this.Position + (Vector2.right * (BattleGridManager.Instance.LineW * rate));
                    break;
			}
						
			Debug.LogWarning("plusX=" + plusX + " plusY=" + plusY + " rate=" + rate + " endValue=" + endValue + " this.Position=" + this.Position, this.gameObject);
            // playerのキャラクター位置チェック.体力低いキャラクター位置取得
            BattleGridManager.Instance.GetLowHpPairLine();


            // A leftward move is clamped so the sprite stops at column 3's x in the destination
            // row.
            if (plusX < 0)
			{
				var pos = BattleGridManager.Instance.GetPosition(3, this.currentGameY + plusY);
				
				if (endValue.x < pos.x)
				{
					endValue.x = pos.x;
				}
			}
			
			var checkLine = true;
			// The destination cell is reserved in the grid first; only a result of -1 starts the
			// tween, otherwise the enemy stays put.
			var checkResult = BattleGridManager.Instance.SetPositionSetEnemyExist(this.GetInstanceID(), this.currentGameX + plusX, this.currentGameY + plusY);
			if (checkResult != -1)
			{
				checkLine = false;
			}
			if( checkLine)
			{
				this.Knockbacking = true;
				// Grid coordinates change only when the tween completes, so currentGameX and
				// currentGameY describe the old cell while the enemy slides.
				transform.DOMove(endValue, duration).OnComplete(() =>
				{
					Debug.LogWarning("DOMove Complete this.Position=" + this.Position, this.gameObject);
					
					this.currentGameX = this.currentGameX + plusX;
					this.currentGameY = this.currentGameY + plusY;
	
					this.oldGameX = this.oldGameX + plusX;
					this.oldGameY = this.oldGameY + plusY;
					
					// The target cell shifts by the same amount unless it is unset (-1).
					if (this.targetGameX != -1 && this.targetGameY != -1)
					{
						this.targetGameX = this.targetGameX + plusX;
						this.targetGameY = this.targetGameY + plusY;
					}
					
					this.Knockbacking = false;
				});
			}
			
			// The effect plays even when the grid refused the move.
			if (this.GroupNo <= 0 )
				view.KnockbackEffect(isHitEffectFlip);
			
			// plusDown reads the attacker's pair, so it requires a non-null playerChara.
			if (plusDown)
			{
				if (playerChara.Pair.StatusMgr.IsAilStatusExist(AilmentType.DOWN_TIME_UP))
				{
					plusDownTime += playerChara.Pair.StatusMgr.GetAilmentStatus(AilmentType.DOWN_TIME_UP); 
				}
				
				this.StanStop(5 + plusDownTime);
			}
        }
		
		/// <summary>
		/// Applies damage already computed by an active skill, 1.5x on a stunned enemy. The death
		/// check is done inline: a stunned kill shows the critical bonus effect, and a survivor
		/// reports exp after EXP_GET_DELAY.
		/// </summary>
		public void WasAttackedActiveSkill(PlayerChara playerChara, int damage, AttackCompatibitityType compati)
		{
			if (this.IsDead || this.currentHp <= 0)
			{
				return ;
			}
			
			// Without an attacker there is no pair to credit, so an error dialog is shown and the
			// hit is dropped.
			if (playerChara == null || playerChara.Pair == null)
			{
				BattleMainSceneController.GameController.battleUI.errorDialog.Show("ERROR", "WasAttackedActiveSkill: Attack Player Sender is Salfe");
				return ;
			}
			
			Debug.Log("WasAttackedActiveSkill: pairId=" + playerChara.Pair.PairId + " damage:" + damage);
			
			//自分がスタン状態なら的確計算
			if (this.StatusMgr.IsAilStatusExist(AilmentType.STAN))
			{
				damage = (int)(damage * 1.5);
			}
			
			// With enemy invincibility on, HP stays but the damage is still displayed.
			if (!BattleMainSceneController.GameController.IsEnemyInvincible)
			{
				this.currentHp -= damage;
				this.AbilityCheck(PassiveSkillInfo.PassiveTrigerType.HP_PAR);
			}
			this.view.Damage(damage, compati, (float)this.currentHp / this.CalHpMax, false);
			
			ExtraMessage extra = new ExtraMessage();
			extra.enemy = this;
			extra.enemyAttributeType = this.attributeType;
			extra.enemyExp = this.exp;
			// 経験値倍率
			extra.enemyExpPerAttack = this.expPerAttack;
			extra.playerChara = playerChara;


			//エネミー死亡判定
			if (currentHp <= 0)
			{
				// Unlike DeadCheck, a critical alone does not show the bonus here; only the stun
				// counts.
				extra.enemyAlive = EnemySendAliveStatus.DEAD;
				
				//相手側がスタン状態で倒されたら = のけぞりから倒された場合
				if (this.StatusMgr.IsAilStatusExist(AilmentType.STAN))
				{
					if (this.currentGameX <= 10)
					{
							var critEffect = (GameObject)Instantiate(ResourceController.ResourcesLoad("Animations/BattleTemp/CriticalBonus/CriticalBonus"), BattleMainSceneController.GameController.battleUI.BossHpBarCtr.transform.parent.FindChild("BossPopInfo"));
							critEffect.transform.localScale = Vector3.one;
							critEffect.transform.localPosition = new Vector3(30, -130);

							critEffect.GetComponent<CriticalBonusController>().Initialize(-2);
							BattleMainSceneController.GameController.GlobalState.BossSpawnCount--;

					}
				}
				
				this.LastAttackChara = playerChara;
				DeadSet(playerChara, () => {
					MessageDispatcher.SendMessage(this, playerChara.Pair, TelegramType.PlayerPairExpGet, extra, 0);
				});
				
			}
			else
			{
				extra.enemyAlive = EnemySendAliveStatus.ALIVE;
				
				// Delayed by EXP_GET_DELAY so the exp arrives after the damage display.
				MessageDispatcher.SendMessage(this, playerChara.Pair, TelegramType.PlayerPairExpGet, extra, EXP_GET_DELAY);
			}
			
		}
				
		/// <summary>
		/// Shows a skill point drop flying to the pair; the points are added only in the drop's
		/// completion callback.
		/// </summary>
		public void AddSkillPoint(float diff, int pairId)
		{
			view.ViewDropExpPoint(diff, DropExpType.SP, pairId, this.transform.position,
				()=> {
					var expPer = 1f;
					BattleUtil.AddSkillPoint(this, diff * expPer);
				}
			);
		}

		/// <summary>
		/// Lines the change.
		/// </summary>
		/// <returns>The change.</returns>
		public bool LineChange()
		{
			// Changes only currentGameY; movement to the new row is left to the states. Returns
			// false once lineChangeMaxCount changes have happened.
			if (this.lineChangeCount >= this.lineChangeMaxCount)
			{
				return false;
			}
			
			// line change move type. 
			switch (this.lineChangeMoveType)
			{
				case EnemyLineChangeMoveType.NONE:
					return false;
					
				case EnemyLineChangeMoveType.BLANK:
					// Collects rows with no player pair, inserting each at a random index so the
					// list is shuffled: with pairs only in row 0 of 3, it is [1,2] or [2,1].
					var blanks = new List<int>();
					
					for (int i = 0; i < BattleGridManager.Instance.LineCount; i++)
					{
						var isBlank = true;
						
						foreach (var pair in PlayerManager.Instance.Pairs)
						{
							if (pair.Value.currentGameY == i)
							{
								isBlank = false;
								break;
							}
						}
						
						if (isBlank)
						{
							blanks.Insert(UnityEngine.Random.Range(0,blanks.Count+1), i);
						}						
					}
					
					if (blanks.Count <= 0)
					{
						return false;
					}
					
					// No change when the enemy already stands in an empty row.
					if (blanks.Contains(this.currentGameY))
					{
						return false;
					}
					
					// The first entry of the shuffled list is a uniformly random empty row.
					var targetY = blanks.ToArray()[0];
					
					this.currentGameY = targetY;
					this.lineChangeCount ++;
					
					return true;
					
				case EnemyLineChangeMoveType.LOW_HP:
					// Picks the row of the pair with the lowest CurrentHp; on ties the first pair
					// found wins.
					var lowHp = float.MaxValue;
					PlayerPair lowPlayerPair = null;
					
					foreach (var pair in PlayerManager.Instance.Pairs)
					{
						if (pair.Value.CurrentHp < lowHp)
						{
							lowHp = pair.Value.CurrentHp;
							lowPlayerPair = pair.Value;
						}
					}
					
					if (lowPlayerPair == null)
					{
						return false;
					}
					
					this.currentGameY = lowPlayerPair.currentGameY;
					this.lineChangeCount ++;
					
					return true;
					
				case EnemyLineChangeMoveType.RANDOM:
					// Any row, possibly the current one, still counts as a change.
					this.currentGameY = UnityEngine.Random.Range(0, BattleGridManager.Instance.LineCount);
					this.lineChangeCount ++;
					
					return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// Calculates the damage.
		/// </summary>
		/// <returns>The damage.</returns>
		/// <param name="playerAttack">Player attack.</param>
		private int CalcDamage(int playerAttack, AttackCompatibitityType compati, float plusPar = 0)
		{
      // (int)(attack * rate) - defense, at least 1: attack 500, rate 1.2, defense 100 gives 500;
      // attack 50 against defense 100 gives 1.
      var par = BattleUtil.GetDamageRate(compati) + plusPar;
			var def = this.CalDefense;

			var dmg = ((int)(playerAttack * par)) - def;

			if (dmg < 1)
			{
				dmg = 1;
			}

			// HP_PAR triggers are checked here before the caller subtracts, and again afterwards
			// by the caller.
			this.AbilityCheck(PassiveSkillInfo.PassiveTrigerType.HP_PAR);
			
			return dmg;
		}

		/// <summary>
		/// Attack.
		/// </summary>
		/// <returns>The attack interval.</returns>
		public float Attack(PlayerChara chara = null)
		{
			// Remaining wait: lastAttackTime 10, interval 3, now 12 gives 1, so nothing happens
			// and 1 is returned.
			var checkInterval = this.lastAttackTime + this.attackInterval - GameTime.BattleTime;
			
			if (checkInterval <= 0)
			{
				// Without a given character, the pair from SearchPlayer is attacked; if none is
				// found the method returns without attacking.
				if (chara == null)
				{
					PlayerPair targetPair = this.SearchPlayer();

					if (targetPair == null)
					{
						return checkInterval;
					}

					chara = targetPair.CharaFront;
	
					if (targetPair.CharaBack != null)
					{
						// A pair with a back character is hit front or back with equal chance.
						if (UnityEngine.Random.Range(0, 1f) >= 0.5f)
						{
							chara = targetPair.CharaBack;
						}
					}
				}

				// The attack itself is a counter sent from every enemy in the target cell, and
				// that call also pushes lastAttackTime forward.
				CounterAttack(chara);	
			}
			
			// A value of 0 or below means an attack was attempted this call.
			return checkInterval;
		}
		
		/// <summary>
		/// Counters only a pair's front character. It first walks up the parent chain, then down
		/// the child chain from where it stopped, with at most three senders in all: 0.8, 1.6 and
		/// 2.4 seconds.
		/// </summary>
		private void AttackWait(PlayerChara target)
		{
			if (target != target.Pair.CharaFront)
				return ;

			// カウンター
			var delay = ENEMY_COUNTER_DEFAULT_DELAY;

			SendCounterTo(target, delay);

			// 攻撃してるエネミーはターゲットの枠内のすべてのコンポーネント
			var self = this;
			var count = 1;
			while (self.chainParent != null)
			{
				if (count >= 3)
				{
					break;
				}
				delay = delay + ENEMY_COUNTER_ADDITIONAL_DELAY;
				++count;

				self = self.chainParent;
				self.SendCounterTo(target, delay);
			}

			while (self.chainChild != null)
			{
				if (count >= 3)
				{
				    break;
				}
				delay = delay + ENEMY_COUNTER_ADDITIONAL_DELAY;
				++count;

				self = self.chainChild;
				self.SendCounterTo(target, delay);
			}
		}

		public bool ActiveSkill()
		{
			// An enemy left of column 3 never starts or advances a skill.
			if (currentGameX < 3)
			{
				return false;
			}

			// The first call records the start time (firstActiveSkillTime at 0 or below means
			// unset); skills wait until firstActiveSkillInterval has fully passed.
			if (this.firstActiveSkillInterval > 0)
			{
				if (this.firstActiveSkillTime <= 0)
				{
					this.firstActiveSkillTime = GameTime.BattleTime;
				}
				
				if (this.firstActiveSkillInterval + this.firstActiveSkillTime >= GameTime.BattleTime)
				{
					return false;
				}
			}

			// A pending skill whose use is forbidden keeps its timer but hides its notice.
			if (this.activeSkill != null)
			{
				if (!this.EnableActiveSkill)
				{
					this.view.HideActiveSkillNotice(this);
				}
			}

			bool activeSkillReady = false;
			// Weighted pick: weights 1 and 3 sum to 4, a target up to 1 picks the first, above 1
			// the second; the first part's area is shown in white.
			if( this.activeSkill == null && this.activeSkills.Count > 0)
			{
				var total = 0f;
				var targetWeight = UnityEngine.Random.Range(0, activeSkills.Select(e => e.Weight).Sum()); 
				for(int i = 0; i < this.activeSkills.Count; i++)
				{
					var e = this.activeSkills[i];
					total += e.Weight;
					
					if (total >= targetWeight)
					{
						this.activeSkill = e;	
						var part = this.activeSkill.info.parts.First();
						var col = Color.white;
						skillSearchAreaCtr.AreaColorChange(part.id, col);
						
						break;
					}
				}
			}
		   
			if (this.activeSkill != null && this.EnableActiveSkill)	
			{	
				// The interval loads only when unset, so after a skill fires the next pick waits
				// the previous skill's Interval.
				if (activeSkillInterval <= 0)	
				{	
					this.activeSkillInterval = this.activeSkill.Interval;	
					this.lastActiveSkillTime = GameTime.BattleTime;	
				}	
			
				var interval = (this.lastActiveSkillTime + this.activeSkillInterval) - GameTime.BattleTime;	

	        	// Under 3 seconds left the notice and charge effect show and the method reports
	        	// ready.
	        	if (interval < ENEMY_ACTIVE_SKILL_REMINE_TIME)
	        	{
                    this.view.ShowActiveSkillNotice(this);	
                    this.ShowActiveSkillChargeEffect();	
                    activeSkillReady = true;	
				}	
						
				if (interval <= 0)
				{
					// Cut-in type 3 stops GameTime and fires when the view's animation ends; if
					// GameTime is already stopped it waits for a later call.
					if(this.activeSkill.info.cutinType == 3)
					{
						if(!GameTime.IsStopped) {
							GameTime.IsStopped = true;	
							this.view.ActiveSkill (this, () => {
								ActiveSkillEnd();
								GameTime.IsStopped = false;
							});
						}
					}
					else
					{
						// Other types fire immediately.
						ActiveSkillEnd();
					}
				}			
			}
					
			return activeSkillReady;
		}
		
		/// <summary>
		/// Fires the pending skill, restarts its timer, removes the notice and charge effect,
		/// clears the area highlight and drops the skill so the next call picks again.
		/// </summary>
		private void ActiveSkillEnd()
		{
			this.activeSkill.Activate(this);
			
			this.lastActiveSkillTime = GameTime.BattleTime;	
			this.view.HideActiveSkillNotice(this);	
			Destroy(this.activeSkillChargeObject);	
							
			// Kept above 0, so ActiveSkill does not reload it for the next pick.
			this.activeSkillInterval = this.activeSkill.Interval;
						
			var part = this.activeSkill.info.parts.First();	
			var col = Color.clear;
			skillSearchAreaCtr.AreaColorChange(part.id, col);

			this.activeSkill = null;
		}

		/// <summary>
		/// The charge effect is created once per pending skill, lasts 3 seconds and follows the
		/// enemy as a child.
		/// </summary>
		private void ShowActiveSkillChargeEffect()
				{
					if (this.activeSkillChargeObject == null)
					{
						var obj = (GameObject)ResourceController.ResourcesLoad("Effects/Prefabs/Battle_Common_Unit_007");
						
						this.activeSkillChargeObject = (GameObject)GameObject.Instantiate(obj, Position, Quaternion.identity);
						
						var sc = this.activeSkillChargeObject.GetComponent<EffectTransitionManager>();
						sc.totalDuration = 3.0f;
						
						this.activeSkillChargeObject.transform.SetParent(this.transform);
					}

				}
				
		/// <summary>
		/// Destroyed whenever a skill fires, is cancelled or a boss changes phase.
		/// </summary>
		private GameObject activeSkillChargeObject;

		/// <summary>
		/// Under stun or FORBID_ACTIVE_SKILL, drops the pending skill and its visuals, and sets the
		/// interval to 0 so the next pick loads its own interval.
		/// </summary>
		public void ActiveSkillCancell()
		{
			if ( StatusMgr.IsAilStatusExist(AilmentType.STAN) || !this.EnableActiveSkill)
			{
				if (this.activeSkill != null)
				{
					this.lastActiveSkillTime = GameTime.BattleTime;	
					this.view.HideActiveSkillNotice(this);
					Destroy(this.activeSkillChargeObject);	
					var part = this.activeSkill.info.parts.First();	
					var col = Color.clear;
					skillSearchAreaCtr.AreaColorChange(part.id, col);
					
					this.activeSkill = null;
				}
				
				// Reset even with nothing pending, so any later pick loads a fresh interval.
				this.activeSkillInterval = 0;
			}
		}
				
		public void Heal(int heal)
		{
			//MAXは上がらない
			if (this.currentHp == this.CalHpMax)
			{
				return ;
			}
			// No cap here: max 1000, current 950, heal 100 gives 1050 until the next CalHpMax read
			// trims it to 1000.
			this.currentHp += heal;

			this.view.Heal(heal); 
		}
		
		//アクティブスキル範囲変更
		public void InitSkillSearcheArea()
		{
			// Registers areas for the pending skill (first part white, rest clear), every active
			// skill part (clear) and every passive part (magenta).
			if (this.activeSkill != null)
			{
				var color = Color.white;
				
				for (int i = 0; i < this.activeSkill.info.parts.Count; i++)
				{
					var part = this.activeSkill.info.parts[i];
					
					this.skillSearchAreaCtr.Add(SkillSearchAreaBase.SkillType.ACTIVE, part, this.GetInstanceID(), color, true);
					
					color = Color.clear;
				}				
			}

			//アクティブスキル
			if (this.activeSkills != null && this.activeSkills.Count > 0)
			{
				// Parts of the pending skill are registered a second time here, since it is also
				// in activeSkills.
				for(int s = 0; s < this.activeSkills.Count; s++)
				{
					var skill = activeSkills [s];
					
					var color = Color.clear;
					
					for(int p = 0; p < skill.info.parts.Count; p++) {
						var part = skill.info.parts [p];
						
						this.skillSearchAreaCtr.Add(SkillSearchAreaBase.SkillType.ACTIVE, part, this.GetInstanceID(), color, true);
					}					
				}				
		   }
			//パッシブスキル
			if (this.PassiveSkills != null)
			{
				// Passives without info are skipped.
				for (int i = 0; i < this.PassiveSkills.Count; i++)
				{
					var skill = this.PassiveSkills [i];
					
					if (skill.info == null)
						continue;
					
					var color = Color.white;
					
					for (int p = 0; p < skill.info.parts.Count; p++)
					{
						var part = skill.info.parts [p];

						this.skillSearchAreaCtr.Add(SkillSearchAreaBase.SkillType.PASSIVE, part, this.GetInstanceID(), Color.magenta, true);
						
						color = Color.clear;
					}
				}				
			}
		}
		
		public void ResetSkillSearcheArea()
		{
			// Removes every registered skill area; BossChangeStatus calls this before
			// InitSkillSearcheArea.
			this.skillSearchAreaCtr.RemoveAll();
		}
		
		/// <summary>
		/// Targets currently inside the area registered for that part id.
		/// </summary>
		public List<BattleObject> GetSkillPartTarget(long partId)
		{
			return skillSearchAreaCtr.GetTarget(partId);
		}
		
		/// <summary>
		/// HP_PAR triggers go to the threshold tracker; others fire every matching passive. A
		/// triggerPar below 1 is a chance per check (0.3 fires 30% of the time); 1 or above always
		/// fires.
		/// </summary>
		public void AbilityCheck(PassiveSkillInfo.PassiveTrigerType triggerType)
		{
			if (this.PassiveSkills == null)
				return ;

            if (triggerType == PassiveSkillInfo.PassiveTrigerType.HP_PAR)
			{
				AbilityHpParCheck();
				return ;
			}
			
			var targetSkills = this.PassiveSkills.Where(e => e.info != null && e.info.triggerType == triggerType).ToList();
			
			for (int i = 0; i < targetSkills.Count; i++)
			{
				var peek = targetSkills [i];

				if (peek.info.triggerPar < 1 && peek.info.triggerPar < UnityEngine.Random.Range(0, 1.0f))
				{
					continue;
				}
				
				Debug.Log("<color=red>skill</color> id:" + peek.info.passiveSkillId + " skillLevel:" + peek.info.skillLevel + " insId:" + this.GetInstanceID());
				
				peek.Activate(this);
			}
		}
		
		public void InitHpParSet()
		{
			this.hpParActiveSkills.Clear();
			// Where never returns null, so the null check is always passed; an enemy without
			// HP_PAR passives gets an empty list.
			var peekSkills = this.PassiveSkills.Where(e => e.info != null && e.info.triggerType == PassiveSkillInfo.PassiveTrigerType.HP_PAR);
			
			if (peekSkills == null)
				return ;
			
			var list = peekSkills.ToList();
			for (int i = 0; i < list.Count; i++)
			{
				var peek = list [i];
				
				Enemy.PassiveSkillHpParSet set = new Enemy.PassiveSkillHpParSet();
				set.skill = peek;
				this.hpParActiveSkills.Add(set);
			}
		}
		
		private void AbilityHpParCheck()
		{
			// HP ratio against the buffed maximum; reading CalHpMax may also trim currentHp.
			var nowPar = (float)this.currentHp / this.CalHpMax;
			
			for (int i = 0; i < this.hpParActiveSkills.Count; i++)
			{
				var peek = this.hpParActiveSkills [i];
				
				if ( !peek.Enable )
				{
					// Fires once when the ratio falls to triggerValue or below: 0.5 fires at
					// 400/1000. A failed chance roll retries on the next HP change.
					if (peek.skill.info.triggerValue >= nowPar)
					{
						var check = true;
						
						if (peek.skill.info.triggerPar < 1 && peek.skill.info.triggerPar < UnityEngine.Random.Range(0, 1.0f))
						{
							check = false;
						}
				
						if (check)
						{
							peek.skill.Activate(this);
							peek.Enable = true;
						}
					}
				}
				
				// Healing back above the threshold, e.g. to 600/1000, removes the buff parts so
				// the skill can fire again later.
				if (peek.Enable && peek.skill.info.triggerValue < nowPar)
				{
					peek.skill.info.parts.ForEach(e => {
						this.StatusMgr.RemoveBuffPart(e);
					});
						
					peek.Enable = false;
				}
			}
		}
		
    /// <summary>
    /// Adds a zone skill to this enemy's zone controller.
    /// </summary>
    public void SetZoonSkill(ZoonSkillInfo zoon)
    {
      this.zoonCtr.Add(this, zoon);
    }
    
    /// <summary>
    /// Shows only passive skill areas and zones; active skill areas keep their own highlight
    /// colors.
    /// </summary>
    public void ShowAreaRender()
    {
		     skillSearchAreaCtr.ShowRender(SkillSearchAreaBase.SkillType.PASSIVE);
		     
		     this.zoonCtr.ShowRender();
    }
    
    
    /// <summary>
    /// Hides the same two kinds of area that ShowAreaRender shows.
    /// </summary>
    public void HideAreaRender()
    {
		     skillSearchAreaCtr.HideRender(SkillSearchAreaBase.SkillType.PASSIVE);
		     
		     this.zoonCtr.HideRender();
    }
    
    
    /// <summary>
    /// The target icon is shown or hidden and always tinted grey.
    /// </summary>
    public void ShowTargetIcon(bool flg)
    {
        this.StatusCanvas.transform.FindChild("TargetIcon").gameObject.SetActive(flg); 
        this.StatusCanvas.transform.FindChild("TargetIcon").GetComponent<Image>().color = new Color(0.5f, 0.5f, 0.5f, 1f);
    }
    
    /// <summary>
    /// Runs the target animation as a coroutine on this enemy, so it stops if the enemy is
    /// destroyed.
    /// </summary>
    public void TargetDecided()
    {
        StartCoroutine(this.TargetDecidedAnim());
    }

    public IEnumerator TargetDecidedAnim()
    {
        var anim = this.StatusCanvas.transform.FindChild("TargetIcon").GetComponent<Animator>();
        anim.Play("EnemyTarget");
        // One frame is waited so the animator reports the EnemyTarget state before its length is
        // read; the icon hides when it ends.
        yield return null;
        yield return new WaitForSeconds(anim.GetCurrentAnimatorStateInfo(0).length);
        this.StatusCanvas.transform.FindChild("TargetIcon").gameObject.SetActive(false); 
    }


    /// <summary>
    /// Enable is true while the HP_PAR skill's buffs are applied, which stops it from firing twice
    /// before HP rises above the threshold.
    /// </summary>
    [Serializable]
		public class PassiveSkillHpParSet
		{
			public PassiveSkill skill;
			public bool Enable;
		}

	}
}
