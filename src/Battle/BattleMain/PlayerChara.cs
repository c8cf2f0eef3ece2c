/*
 * Models one player character that sits in the front or back slot of a pair and shares HP, level,
 * attribute and buff state through Pair. Its combat stats are derived from base values plus the
 * pair's StatusMgr buffs. A state machine created in Awake and started in Start drives its
 * behaviour, and GameUpdate and HandleMessage forward to it. Attack sends itself a delayed
 * PlayerAttackAnime telegram, AttackAnime plays the view attack, and the view's callback sends
 * EnemyWasAttacked to the target. Incoming enemy hits go through WasCountered, which rolls hit,
 * critical, damage and knockback and writes HP into Pair. Passive skills are fired by trigger
 * type, with HP-ratio skills switched on and off as HP crosses their threshold.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using System.Linq;

namespace  Battle.BattleMain{

/// <summary>
/// プレイヤーのキャラクタ
/// </summary>
public class PlayerChara : PlayerCharaStatus
{
	/// <summary>
	/// プレイヤー側アタック後ノックバック時(SmallKnockback)の補正最大条件
	/// </summary>
	private const float PLAYER_MAX_KNOCKBACK_RATE = 1.0f;
	/// <summary>
	/// プレイヤー側アタック後ノックバック時(SmallKnockback)の補正最小条件
	/// </summary>
	private const float PLAYER_MIN_KNOCKBACK_RATE = 0.2f;
	/// <summary>
	/// プレイヤー側アタック後ノックバック時(BigKnockback)の時間
	/// </summary>
	private const float PLAYER_KNOCKBACK_DURATION = 0.2f;

	/// <summary>
	/// 我が軍設定関数
	/// </summary>
	/// <value>我が軍設定値.</value>
	public PlayerPair Pair { get; set; }

	/// <summary>
	/// プレイヤーの状態
	/// </summary>
	/// <value>プレイヤーの状態.</value>
	public BattleObjectStateMachine<PlayerChara> Fsm { get; set; }

	public GameObject CharaSpriteRenderRoot;
	public PlayerCharaView view;

	public GameObject ShadowObj;

	/// <summary>
	/// Serialized so it can be assigned in the Inspector; ChangeSercheArea, ShowAttackArea and
	/// HideAttackArea all act on it.
	/// </summary>
	[SerializeField]
	PlayerCharaSearchAreaController playerSercheAreaCtr;
	public SkillSearchAreaController skillSearchAreaCtr;
	public AbilityZoneController zoonCtr;

	/// <summary>
	/// Created in Start and installed as the state machine's global state.
	/// </summary>
	public PlayerCharaGlobalState GlobalState{ get; set; }

	public float LastAttackedTime { get; set; }

	/// <summary>
	/// Set true when AbilityCheck begins and cleared at the end of a full pass through it.
	/// </summary>
	public bool AbilityChecking;

	//!HP計算
	public int CalMaxHP {
		// Computes (base + flat add + base × coef) × mul, truncates it and keeps it at least 1;
		// e.g. base 1000, add 100, coef 0.2, mul 1.5 gives (1000 + 100 + 200) × 1.5 = 1950.
		get {
			var status = BuffStatus.MaxHp;
			var baseHp = (float)maxHp;
			var calHp = baseHp + Pair.StatusMgr.GetAddStatus (status);
			calHp += baseHp * Pair.StatusMgr.GetCoefAddStatus (status);
			calHp *= Pair.StatusMgr.GetMulStatus (status);
			return Mathf.Clamp ((int)calHp, 1, int.MaxValue);
		}
	}

	//!攻撃力
	public int CalAttack {
		// Uses the same buff formula as CalMaxHP, but the floor is 0 rather than 1.
		get {
			var status = BuffStatus.Attack;
			var baseAttack = (float)attack;
			var calAttack = baseAttack + Pair.StatusMgr.GetAddStatus (status);
			calAttack += baseAttack * Pair.StatusMgr.GetCoefAddStatus (status);
			calAttack *= Pair.StatusMgr.GetMulStatus (status);
			return Mathf.Clamp ((int)calAttack, 0, int.MaxValue);
		}
	}

	//!防御力
	public int CalDefense {
		// Both characters of a pair use the pair's combined defense: front 30 and back 20 give
		// each of them a base of 50 before buffs; a front character with no back partner uses only
		// its own value.
		get {
			var baseDeffense = (float)defense;
			if (Pair.CharaFront == this) {
				if(Pair.CharaBack != null) baseDeffense += Pair.CharaBack.defense;
			} else {
				baseDeffense += Pair.CharaFront.defense;
			}

			var status = BuffStatus.Defense;
			var calDeffense = baseDeffense + Pair.StatusMgr.GetAddStatus (status);
			calDeffense += baseDeffense * Pair.StatusMgr.GetCoefAddStatus (status);
			calDeffense *= Pair.StatusMgr.GetMulStatus (status);
			// The result never drops below BattleConstants.MIN_DEFENCE, so CalcDamage always
			// subtracts at least that much.
			return Mathf.Clamp ((int)calDeffense, BattleConstants.MIN_DEFENCE, int.MaxValue);
		}
	}

	//!攻撃スピード計算
	public float CalAttackPace {
		// Only the coefficient buff applies, as a divisor; e.g. base 2.0 with coef 0.25 gives 2.0
		// / 1.25 = 1.6. Flat and multiplier buffs are not read here.
		get {
			var status = BuffStatus.AttackPace;
			var basePace = (float)attackPace;
			var calPace = basePace / (1f + Pair.StatusMgr.GetCoefAddStatus (status));
			return Mathf.Clamp (calPace, 0f, float.MaxValue);
		}
	}

	//!クリティカル確率計算
	public float CalCritical {
		// Uses the same add/coef/mul formula as the integer stats, but stays a float and is only
		// floored at 0.
		get {
			var status = BuffStatus.Critical;
			var baseCritical = (float)criticalRate;
			var calCritical = baseCritical + Pair.StatusMgr.GetAddStatus (status);
			calCritical += baseCritical * Pair.StatusMgr.GetCoefAddStatus (status);
			calCritical *= Pair.StatusMgr.GetMulStatus (status);
			return Mathf.Clamp (calCritical, 0f, float.MaxValue);
		}
	}

	//!移動スピード計算
	public float CalMoovSpeed {
		// Same float buff formula and zero floor as CalCritical.
		get {
			var status = BuffStatus.MoveSpeed;
			var baseSpeed = (float)moveSpeed;
			var calSpeed = baseSpeed + Pair.StatusMgr.GetAddStatus (status);
			calSpeed += baseSpeed * Pair.StatusMgr.GetCoefAddStatus (status);
			calSpeed *= Pair.StatusMgr.GetMulStatus (status);
			return Mathf.Clamp (calSpeed, 0f, float.MaxValue);
		}
	}

	/// <summary>
	/// Same float buff formula applied to footing.
	/// </summary>
	public float CalFooting {
		get {
			var status = BuffStatus.Footing;
			var baseSpeed = (float)footing;
			var calSpeed = baseSpeed + Pair.StatusMgr.GetAddStatus (status);
			calSpeed += baseSpeed * Pair.StatusMgr.GetCoefAddStatus (status);
			calSpeed *= Pair.StatusMgr.GetMulStatus (status);
			return Mathf.Clamp (calSpeed, 0f, float.MaxValue);
		}
	}


	/// <summary>
	/// 戦闘時レベル;
	/// </summary>
	/// <value>戦闘時レベル;.</value>
	public int battleLevel {
		get {
			// Level and attribute come from Pair, so both characters in a pair always report the
			// same values.
			return Pair.BattleLevel;
		}
	}

	/// <summary>
	/// 属性取得関数
	/// </summary>
	/// <value>属性取得値.</value>
	public AttributeType attributeType {
		get {
			return Pair.AttributeType;
		}
	}

	/// <summary>
	/// 攻撃先リスト
	/// </summary>
	public List<int> AttackTargetEnemys = new List<int>();
	/// <summary>
	/// 移動先リスト
	/// </summary>
	public List<int> MoveTargetEnemys = new List<int>();

	/// <summary>
	/// Handed to ALWAYS-trigger passives in AbilityCheck, refilled with every current pair id after
	/// each ALWAYS pass, and pruned through RemovePassiveAlwaysTargets.
	/// </summary>
	private List<int> passiveSkillAlwaysTargets = new List<int>();

	/// <summary>
	/// 死亡状態
	/// </summary>
	/// <value><c>true</c> if this instance is dead; otherwise, <c>false</c>.</value>
	public bool IsDead {
		get {
			// Death is judged only by the state machine's current state type, not by HP.
			if (Fsm.CurrentState is PlayerCharaDeadState)
				return true;
			
			return false;
		}
	}

	/// <summary>
	/// アクティブスキル使用可能状態
	/// </summary>
	/// <value><c>true</c> if [enable active skill]; otherwise, <c>false</c>.</value>
	public bool EnableActiveSkill {
		get {
			// Checked in order: forbid-skill ailment, then cooldown, then skill point cost; e.g.
			// with ActiveSkillCoolEndTime 12 and BattleTime 10 it is false whatever the points.
			if (Pair.StatusMgr.IsAilStatusExist (AilmentType.FORBID_ACTIVE_SKILL))
				return false;
			if (GameTime.BattleTime < ActiveSkillCoolEndTime)
				return false;

			return activeSkill.info.cost <= BattleMainSceneController.GameController.SkillPoint;
		}
	}

	/// <summary>
	/// Starts at -1, so the cooldown check passes for any battle time of -1 or more until a real
	/// end time is stored.
	/// </summary>
	public float ActiveSkillCoolEndTime = -1f;

	public bool isShortAttack{ get{ return attackType == AttackType.SHORT; } }
	public bool isMiddleAttack{ get{ return attackType == AttackType.MIDLE; } }
	public bool isLongAttack{ get{ return attackType == AttackType.LONG; } }
	/// <summary>
	/// Compares references, so a character is front only while it is the pair's CharaFront object.
	/// </summary>
	public bool isFront{ get{ return this == Pair.CharaFront; } }


	/// <summary>
	/// Awake this instance.
	/// </summary>
	void Awake()
	{
		// Created in Awake so Fsm exists by the time Start changes its state.
		Fsm = new BattleObjectStateMachine<PlayerChara> (this);

	}

	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start ()
	{
		// Start enters the stay state first and then attaches the global state.
		Fsm.ChangeState (new PlayerCharaStayState ());
		GlobalState = new PlayerCharaGlobalState ();
		Fsm.GlobalState = GlobalState;
	}

	/// <summary>
	/// キャラ毎にアニメーション切り替え処理
	/// </summary>
	public void Setup ()
	{
		view.SetAttackAnimation (this);
	}

	/// <summary>
	/// プレイヤーの状態を更新
	/// </summary>
	public override void GameUpdate ()
	{
		this.Fsm.UpdateState ();
	}

	/// <summary>
	/// メッセージ処理
	/// </summary>
	/// <returns><c>true</c>, if message was handled, <c>false</c> otherwise.</returns>
	/// <param name="msg">Message.</param>
	public override bool HandleMessage (BattleObjectTelegram msg)
	{
		// The return value is whatever the state machine reports for the telegram.
		return Fsm.HandleMessage (msg);
	}

	/// <summary>
	/// 攻撃範囲更新"近距離", "中距離", "遠距離"
	/// </summary>
	public void ChangeSercheArea()
	{
		// Maps SHORT, MIDLE and LONG to 0, 1 and 2. Any other type logs a warning and falls back
		// to index 0.
		int index = 0;
		if (isShortAttack) index = 0;
		else if (isMiddleAttack) index = 1;
		else if (isLongAttack) index = 2;
		else
		{
			Debug.LogWarning ("No Range");
		}

		playerSercheAreaCtr.Init (index, this, attributeType);
	}

	/// <summary>
	/// 攻撃範囲表示
	/// </summary>
	public void ShowAttackArea()
	{
		playerSercheAreaCtr.ShowSercheArea ();
	}

	/// <summary>
	/// 攻撃範囲消去
	/// </summary>
	public void HideAttackArea()
	{
		playerSercheAreaCtr.HideSercheArea ();
	}
 
	//!プレイヤーの移動先となるターゲットを決定する処理
	public Enemy SearchMoveTargetEnemy()
	{
		// Keeps move ids still present in EnemyManager, drops those already in AttackTargetEnemys
		// and returns the first left. E.g. with [5, 7, 9], where 5 is gone and 7 is an attack
		// target, it returns enemy 9. MoveTargetEnemys itself is not modified.
		List<int> removeIds = new List<int>();
		List<int> targetIds = new List<int> ();
		foreach (var targetId in MoveTargetEnemys)
		{
			if (!EnemyManager.Instance.Enemys.ContainsKey (targetId)) {
				removeIds.Add (targetId);
			}else {
				targetIds.Add (targetId);
			}
		}

		AttackTargetEnemys.ForEach ((int e) => {
			targetIds.Remove(e);
		});

		// Returns null when every move target is gone or already being attacked.
		if (targetIds.Count <= 0) return null;
		int atId = targetIds[0];
		if (!EnemyManager.Instance.Enemys.ContainsKey (atId)) {
			return null;
		}

		return EnemyManager.Instance.Enemys [atId];
	}

	/// <summary>
	/// 攻撃先を選択する処理
	/// </summary>
	/// <returns>The attack target enemy.</returns>
	public Enemy SearchAttackTargetEnemy() {
		// Scores each live target: 4 when it lies mainly sideways and at or to the right of this
		// character, 3 when mainly sideways and to the left, 2 when the vertical gap is at least
		// the horizontal one. The highest score wins, and ties go to the nearer enemy. E.g. A at
		// (+3, +1) scores 4 and beats B at (+1, +2), which scores 2, although B is nearer.
		Enemy closestEnemy = null;
		float closestDistance = float.MaxValue;

		// Every live enemy scores at least 2, so the first live enemy is always taken and
		// closestDistance is set from it.
		int closestScore = 0;

		List<int> removeIds = new List<int> ();
		foreach (int eId in AttackTargetEnemys)
		{
			if(!EnemyManager.Instance.Enemys.ContainsKey(eId))
			{
				// Stale and dead ids are collected and removed after the loop, because removing
				// from AttackTargetEnemys inside the foreach would throw
				// InvalidOperationException.
				removeIds.Add(eId);
				continue;
			}

			Enemy enemy = EnemyManager.Instance.Enemys[eId];
			if (enemy.IsDead) {
				removeIds.Add(eId);
				continue;
			}
			int score = 0;


			// 縦横比較
			var diffX = Mathf.Abs(this.Position.x - enemy.Position.x);
			var diffY = Mathf.Abs(this.Position.y - enemy.Position.y);
			if (diffY < diffX)
			{
				if(this.Position.x <= enemy.Position.x)
				{
					score = 4;
				}
				else
				{
					score = 3;
				}
			}
			else
			{
				if(this.Position.y <= enemy.Position.y)
				{
					score = 2;
				}
				else
				{
					score = 2;
				}
			}


			//距離が近い順にソート
			if (score > closestScore) {
				// A higher score resets closestDistance to this enemy's distance, so later ties
				// are compared against the new leader.
				closestDistance = Vector2.Distance (this.Position, enemy.Position);
				closestScore = score;
				closestEnemy = enemy;						
			} else if (score == closestScore) {
				// 最新位置が同点数場合
				var distance = Vector2.Distance (this.Position, enemy.Position);
				if (distance < closestDistance) {
					closestDistance = distance;
					closestScore = score;
					closestEnemy = enemy;
				}
			}
		}

		removeIds.ForEach ((int e) => {
			AttackTargetEnemys.Remove(e);
		});

		// Returns null when no live attack target remains.
		return closestEnemy;
	}

	/// <summary>
	/// スキル最大数対応
	/// </summary>
	/// <returns>The attack target enemies.</returns>
	public List<Enemy> SearchAttackTargetEnemies()
	{
		// Returns every live attack target in list order and prunes stale or dead ids the same way
		// as SearchAttackTargetEnemy.
		List<Enemy> resultList = new List<Enemy> ();

		List<int> removeIds = new List<int> ();
		foreach (int eId in AttackTargetEnemys)
		{
			if(!EnemyManager.Instance.Enemys.ContainsKey(eId))
			{
				removeIds.Add(eId);
				Debug.LogWarning ("eId:" + eId, this.gameObject);
				continue;
			}

			Enemy enemy = EnemyManager.Instance.Enemys[eId];
			if (enemy.IsDead) {
				removeIds.Add(eId);
				continue;
			}

			resultList.Add (EnemyManager.Instance.Enemys [eId]);
		}

		removeIds.ForEach ((int e) => {
			AttackTargetEnemys.Remove(e);
		});
		return resultList;
	}

	//!キャラレベルアップ処理
	public void LevelUp()
	{
		// Each call compounds: attack 95 becomes (int)104.5 = 104, moveSpeed is multiplied by 1.1
		// and attackPace is divided by 1.08.
		attack = (int)((float)attack * 1.1f);
		moveSpeed = (float)moveSpeed * 1.1f;
		attackPace = (float)attackPace * (1f / 1.08f);

		// The character type is formatted to two digits, e.g. type 3 plays voice "rising_03".
		BattleUtil.PlayVoiceRx (string.Format ("rising_{0:00}", (int)charaType));
	}

	//!攻撃処理
	public void Attack(Enemy target)
	{		
		Debug.Log ("<color=green>Attack!!!</color>: PairId=" + Pair.PairId);

		var extra = new ExtraMessage ();
		extra.enemy = target;
		float attackDelay = 0.3f;
		// The back character's attack animation telegram is delayed 0.8 rather than 0.3.
		if (!isFront) attackDelay = 0.8f;
		MessageDispatcher.SendMessage (this, this, TelegramType.PlayerAttackAnime, extra, attackDelay);

		// Written through the class name, so this sets a value on PlayerCharaGlobalState itself,
		// not this instance's LastAttackedTime property.
		PlayerCharaGlobalState.LastAttackedTime = GameTime.BattleTime;

		BattleUtil.PlayVoiceRx (string.Format ("attack_{0:00}", (int)charaType));
	}

	//!攻撃アニメーション
	public void AttackAnime(Enemy target)
	{
		// Dead and forbid-attack are checked again here because the telegram that leads to this
		// method arrives after a delay, and the state can change in between.
		if (IsDead) {
			return;
		}

		if (this.Pair.StatusMgr.IsAilStatusExist (AilmentType.FORBID_ATTACK)) return;
		
		// Damage is not applied here; EnemyWasAttacked is sent with no delay only when the view
		// invokes this callback.
		view.Attack(this, target, () => {
			var extra = new ExtraMessage();
			extra.playerChara = this;
			MessageDispatcher.SendMessage(this, target, TelegramType.EnemyWasAttacked, extra, 0);
		});
	}

	//!キャラの削除
	public void Destroy()
	{
		// The GameObject is destroyed only when PlayerManager reports the character was removed.
		// The one-argument call resolves to Unity's Object.Destroy, not to this parameterless
		// method.
		if (PlayerManager.Instance.RemoveChara (this))
		{
			Destroy (this.gameObject);
		}
	}

	/// <summary>
	/// 敵からアタックされた際のアクション
	/// 反撃可能
	/// </summary>
	/// <param name="enemy">Enemy.</param>
	public void WasCountered(Enemy enemy) {
		if (enemy.IsDead) {
			return;
		}

		// While the pair's knockback is still running, enemy counters are ignored.
		if (this.Pair.KnockbackEndTime > GameTime.BattleTime) {
			return;
		}

		if (enemy.StatusMgr.IsAilStatusExist (AilmentType.FORBID_ATTACK)) return;
		if (enemy.StatusMgr.IsAilStatusExist (AilmentType.STAN)) return;
		if (enemy.Knockbacking)	{
			return;
		}

		// The enemy's attack animation gets an empty callback, and damage is applied immediately
		// by WasCounteredCallback rather than when the animation ends.
		enemy.view.Attack (() => {return;});
		if (enemy.isBoss) BattleUtil.PlaySound (DRAVILOR.Sound.SEList.battle_se_017);
		else
			BattleUtil.PlaySound (DRAVILOR.Sound.SEList.battle_se_016);
		WasCounteredCallback (enemy);

	}

	/// <summary>
	/// プレイヤー側ダメージ反映用の開放関数(即死非対応)
	/// </summary>
	/// <param name="enemy">Enemy.</param>
	private void WasCounteredCallback(Enemy enemy) {
		// Stun is checked again here because WasCounteredCallback is private and can also be
		// reached on its own path in this class.
		if (enemy.StatusMgr.GetAilmentStatusCount (AilmentType.STAN) > 0) {
			return;
		}

		var checkCritical = false;
		var compati = AttackCompatibitityType.NORMAL;
		var damage = 0;

		// 命中判定
		var checkHit = BattleUtil.DrawLots (enemy.hitRate, 100);
		// Under DARK, a hit that passed the first roll survives a second roll with a 2 in 3
		// chance. Only a miss from this second roll plays the miss animation.
		if (checkHit == true && enemy.StatusMgr.IsAilStatusExist (AilmentType.DARK)) {
			checkHit = Random.Range (0f, 3f) < 2f ? true : false;
			if (!checkHit)
			{
				//！ミスアニメーション
				view.Miss ();
			}
		}

		if (checkHit) {
			var checkCriticalRate = enemy.criticalRate;

			// レベル差適正
			var checkRate = 1.0f;
			// Enemy level above ours uses CRITICAL_POW_BATTLE_LEVEL_ABOVE raised to the gap; equal
			// or lower uses CRITICAL_POW_BATTLE_LEVEL_BELOW raised to the absolute gap, so a gap
			// of 0 gives 1.
			var battleLevelDiff = enemy.battleLevel - this.battleLevel;
			if (battleLevelDiff > 0) {
				checkRate = Mathf.Pow (BattleConstants.CRITICAL_POW_BATTLE_LEVEL_ABOVE, (float)Mathf.Abs (battleLevelDiff));
			} else if (battleLevelDiff <= 0) {
				checkRate = Mathf.Pow (BattleConstants.CRITICAL_POW_BATTLE_LEVEL_BELOW, (float)Mathf.Abs (battleLevelDiff));
			}

			// 結集条件
			var checkFooting = 1;
			// The grid line count is used only while the pair is stationary. A moving pair, a
			// missing position set or a count of 0 or less all leave the divisor at 1.
			if (!this.Pair.IsMove ()) {
				var checkLine = this.CheckPosToLine (enemy);
				var ownerPS = BattleGridManager.Instance.GetPairPositionSet (this.Pair.PairId);
				if (ownerPS == null) {
					Debug.LogWarning ("Position is null => Move State Change", this.gameObject);
					checkFooting = 1;
				} else {
					checkFooting = BattleGridManager.Instance.GetLineExistCount (true, checkLine, ownerPS.PosX, ownerPS.PosY);
					if (checkFooting <= 0) {
						Debug.LogError ("Not Join Count... => Move State Change Count", this.gameObject);
						checkFooting = 1;
					}
				}
			}

			// クリティカル率ダウン
			float downRate = 0.0f;
			// Sums the attack value of each critical-down part whose attribute is NONE or matches
			// the enemy's attribute.
			if (this.Pair.StatusMgr.IsAilStatusExist (AilmentType.SPECIFC_DEFENSE_TARGET_CRITICAL_RATE_DOWN)) {
				var skillList = this.Pair.StatusMgr.GetAilmentStatusSkillPartInfo(AilmentType.SPECIFC_DEFENSE_TARGET_CRITICAL_RATE_DOWN);
				foreach (var sk in skillList) {
					if (sk.attributeType == AttributeType.NONE) {
						downRate += sk.attack;
					} else if (sk.attributeType == enemy.attributeType) {
						downRate += sk.attack;
					}
				}
			}

			// Avoiderスキルボーナス
			float skillPlusPar = 0;
			// compati is still NORMAL here, so this adds the enemy's critical-up ailment value.
			if (compati == AttackCompatibitityType.NORMAL) {
				if (enemy.StatusMgr.IsAilStatusExist (AilmentType.SPECIALTY_ATTACK_CRITICAL_RATE_UP)) {
					skillPlusPar = enemy.StatusMgr.GetAilmentStatus (AilmentType.SPECIALTY_ATTACK_CRITICAL_RATE_UP);
				}
			}

			//!クリティカル判定の取得
			var checkVaridValue = (this.Pair.Footing * checkFooting);
			Debug.Log (
				"this.Pair.Footing:" + this.Pair.Footing + 
				" joinCount:" + checkFooting);
			if (checkVaridValue <= 0) {
				// 倍率が０の場合、100%クリティカル
				Debug.Log ("checkFooting is 0 to 100% Critical!");
				checkCritical = true;
			} else {
				// E.g. rate 0.3 + bonus 0.1 − down 0.05 = 0.35, divided by footing 2 × count 1
				// gives 0.175, so a uniform roll of 0.175 or less (about 17.5%) is critical.
				var criticalPar = (checkCriticalRate + skillPlusPar - downRate) / (checkVaridValue * 1f);
				var subValue = (float)Random.Range (0f, 1f);
				Debug.Log (
					"(enemy.criticalRate:" + enemy.criticalRate + 
					"+ skillPlusPar:" + skillPlusPar +
					"- downRate:" + downRate +
					") / (checkFooting:" + checkVaridValue +
					" * 1.0f) = criticalPar:" + criticalPar + "| checkPar:" + subValue
					, this.gameObject);
				checkCritical = subValue <= criticalPar;
				Debug.Log ("<color=magenta>EnemyAttack isCritical</color>:" + checkCritical 
					+ " criticalPar:" + criticalPar
					, this.gameObject);
			}

			// E.g. enemy attack 120 against defense 50 at rate 1 gives 70, and a critical raises
			// it to (int)105.0 = 105.
			damage = CalcDamage (enemy.CalAttack, compati);
			if (checkCritical)
			{
				damage = (int)(damage * 1.5f);
			}

			// Avoiderスキルボーナス
			float skillDamPar = 0;
			// The damage cut sums the parts' attack values with the same attribute rule as the
			// critical-down sum; e.g. a 0.3 cut on 105 removes (int)31.5 = 31, leaving 74.
			if (this.Pair.StatusMgr.IsAilStatusExist (AilmentType.SPECIFC_DEFENSE_DAMAGE_CUT)) {
				var skillList = this.Pair.StatusMgr.GetAilmentStatusSkillPartInfo(AilmentType.SPECIFC_DEFENSE_DAMAGE_CUT);
				foreach (var sk in skillList) {
					if (sk.attributeType == AttributeType.NONE) {
						skillDamPar += sk.attack;
					} else if (sk.attributeType == enemy.attributeType) {
						skillDamPar += sk.attack;
					}
				}
			}
			// ダメージ減少
			damage -= (int)(damage * skillDamPar);

			if (damage < 0) {
				damage = 0;
			}
	
			//! チュートリアル中はHPを1残す
			if (Y3.Tutorial.TutorialRootController.Tutee && Pair.CurrentHp - damage < 1) {
				damage = Pair.CurrentHp - 1;
			}
			this.Pair.CurrentHp -= damage;
			// HP-ratio passives are rechecked right after HP changes, so threshold skills see the
			// new value.
			this.Pair.PairAbilityCheck(PassiveSkillInfo.PassiveTrigerType.HP_PAR);
			if (isFront) BattleUtil.PlayVoiceRx (string.Format ("damaged_{0:00}", (int)charaType));
			this.Pair.PairAbilityCheck(PassiveSkillInfo.PassiveTrigerType.HP_PAR);
		}

		// 移動操作、ターン処理改善の為、座標取得方法を失敗時も通す様に処理移動
		var isTarget = true;
		// This runs even on a miss, with damage 0. An enemy that is not first in its grid cell's
		// stack is shown as not the target.
		var myStackIndex = BattleGridManager.Instance.GetStackIndex(enemy.GetInstanceID(), enemy.currentGameX, enemy.currentGameY);
		if (myStackIndex > 0) {
			isTarget = false;
		}
		view.Damage (damage, compati, (float)Pair.CurrentHp / (float)maxHp, isTarget, checkCritical);

		var nockerad = 0;
		bool isNockerad = (damage > 0 || nockerad > 0);
		// Any positive damage fires DEFFENS passives. A critical also fires CRITICAL_DAMAGE
		// passives and knocks the pair back one step along the line from CheckPosToLine.
		if (isNockerad) {
			this.Pair.PairAbilityCheck(PassiveSkillInfo.PassiveTrigerType.DEFFENS);
			if (checkCritical) {
				this.Pair.PairAbilityCheck(PassiveSkillInfo.PassiveTrigerType.CRITICAL_DAMAGE);
				Debug.Log ("<color=red>Enemy Attack Critical Nockback !!!!!!</color>", this.gameObject);
				var checkLine = CheckPosToLine (enemy);
				var num = 1;
				this.Pair.Knockback (checkLine, num, enemy);
			}
		}
	}
		
	//!敵の場所をプレイヤーがどの方向に位置取りしているかのチェック
	private BattleGridManager.CHECK_LINE CheckPosToLine(Enemy enemy)
	{
		// A stationary pair with a grid position compares grid rows: the same row gives RIGHT, a
		// higher pair row gives UP and a lower one gives DOWN. Otherwise world positions decide;
		// e.g. pair (0,0) and enemy (1,3) gives DOWN, because the vertical gap of 3 is at least
		// the horizontal gap of 1 and the pair is lower.
		var checkLine = BattleGridManager.CHECK_LINE.RIGHT;
		var isMove = this.Pair.IsMove ();

		var pset = BattleGridManager.Instance.GetPlayerPairPositionSet (this.Pair.PairId);


		Debug.Log ("WasCounter CheckPosToLine: isMove="+isMove);
		if (!isMove && pset != null) {
			Debug.Log ("pset.Y:" + pset.PosY + " == enemy.currentGameY:" + enemy.currentGameY);
			if (pset.PosY == enemy.currentGameY) {
				checkLine = BattleGridManager.CHECK_LINE.RIGHT;
			} else if (pset.PosY > enemy.currentGameY) {
				checkLine = BattleGridManager.CHECK_LINE.UP;
			} else {
				checkLine = BattleGridManager.CHECK_LINE.DOWN;
			}
		} else {
			var diffY = this.Pair.Position.y - enemy.Position.y;
			var diffX = this.Pair.Position.x - enemy.Position.x;
			if (Mathf.Abs (diffY) >= Mathf.Abs (diffX)) {
				if (this.Pair.Position.y > enemy.Position.y)
					checkLine = BattleGridManager.CHECK_LINE.UP;
				else
					checkLine = BattleGridManager.CHECK_LINE.DOWN;
			} else {
				checkLine = BattleGridManager.CHECK_LINE.RIGHT;
			}
		}

		Debug.Log ("checkLine:" + checkLine);
		return checkLine;
	}

	/// <summary>
	/// スキル設定に設置、範囲、状態異常を登録
	/// </summary>
	public void InitSkillSearcheArea()
	{
		// 通常スキル
		if (activeSkill != null && activeSkill.info != null) {
			// Only the first part of each skill is registered white; later parts get clear, e.g.
			// three parts give white, clear, clear.
			Color cl = Color.white;
			foreach (var skillPart in activeSkill.info.parts)
			{
				skillSearchAreaCtr.Add (SkillSearchAreaBase.SkillType.ACTIVE, skillPart, Pair.PairId, cl);
				cl = Color.clear;
			}
		}

		// パッシブ
		if (PassiveSkills != null) {
			foreach (var ps in PassiveSkills) {
				// Passive skills without info are skipped, so they get no search area.
				if (ps.info == null) {
					continue;
				}

				Color cl = Color.white;
				foreach (var skillPart in ps.info.parts)
				{
					skillSearchAreaCtr.Add (SkillSearchAreaBase.SkillType.PASSIVE, skillPart, Pair.PairId, cl);
					cl = Color.clear;
				}
			}
		}
	}

	public List<BattleObject> GetSkillPartTarget(long partId) {
		return skillSearchAreaCtr.GetTarget(partId);
	}

	public void SetZoonSkill(ZoonSkillInfo zoon) {
		zoonCtr.Add (this, zoon);
	}
		
	public void ShowAreaRender() {
		// Shows only passive-skill areas plus the zone renders; active-skill areas stay as they
		// are.
		skillSearchAreaCtr.ShowRender (SkillSearchAreaBase.SkillType.PASSIVE);
		zoonCtr.ShowRender ();
	}
	public void HideAreaRender() {
		skillSearchAreaCtr.HideRender (SkillSearchAreaBase.SkillType.PASSIVE);
		zoonCtr.HideRender ();
	}

	/// <summary>
	/// パッシブスキル発動チェック処理
	/// </summary>
	/// <param name="triggerType">Trigger type.</param>
	public void AbilityCheck(PassiveSkillInfo.PassiveTrigerType triggerType) {
		AbilityChecking = true;
		if (PassiveSkills == null) {
			return;
		}

		// HP_PAR is routed to AbilityHpParCheck, which uses hpParActiveSkills filled by
		// InitHpParSet. Other triggers filter PassiveSkills by trigger type.
		if (triggerType == PassiveSkillInfo.PassiveTrigerType.HP_PAR) {
			AbilityHpParCheck ();
		} else {
			var list = PassiveSkills.Where ((PassiveSkill e) => {
				return e.info != null && e.info.triggerType == triggerType;
			}).ToList ();

			foreach (var passSkill in list) {
				if (triggerType == PassiveSkillInfo.PassiveTrigerType.REACH_TARGET_LEVEL) {
					// Level-reach passives fire only when the pair's battle level exactly equals
					// triggerValue.
					if (this.battleLevel != (int)passSkill.info.triggerValue) {
						continue;
					}
				}

				// A triggerPar below 1 is a chance: 0.25 skips whenever the roll exceeds 0.25, so
				// the skill fires about a quarter of the time. A value of 1 or more always fires.
				if (passSkill.info.triggerPar < 1f) {
					if (passSkill.info.triggerPar < Random.Range (0f, 1f)) {
						continue;
					}
				}
				UnityEngine.Debug.Log ("<color=red>skill</color> id:" + passSkill.info.passiveSkillId + " skillLevel:" + passSkill.info.skillLevel + " insId:" + GetInstanceID ());
				if (triggerType == PassiveSkillInfo.PassiveTrigerType.ALWAYS) {
					passSkill.Activate (this, this.passiveSkillAlwaysTargets);
				} else {
					passSkill.Activate (this, null);
				}
			}
		}

		// The list is refilled with all pair ids only after the ALWAYS pass, so each ALWAYS
		// activation receives the list as it stood before this call, which is empty at first.
		if (triggerType == PassiveSkillInfo.PassiveTrigerType.ALWAYS) {
			// For対象Targetチェック
			passiveSkillAlwaysTargets = PlayerManager.Instance.Pairs.Keys.ToList ();
		}
		AbilityChecking = false;
	}
	/// <summary>
	/// ターゲットから削除対象
	/// </summary>
	/// <param name="pairId"></param>
	public void RemovePassiveAlwaysTargets(int pairId){
		// Removes one occurrence of pairId, if it is present.
		if (passiveSkillAlwaysTargets.Contains (pairId)) {
			passiveSkillAlwaysTargets.Remove (pairId);
		}
	}

	[System.Serializable]
	public class PassiveSkillHpParSet {
		public PassiveSkill skill;
		public bool Enable;
	}
	public List<PassiveSkillHpParSet> hpParActiveSkills = new List<PassiveSkillHpParSet>();
	/// <summary>
	/// Each call appends entries without clearing the list. Skills are tracked by AbilityHpParCheck
	/// only after this has run.
	/// </summary>
	public void InitHpParSet() {
		var list = PassiveSkills.Where ((PassiveSkill e) => {
			return e.info != null && e.info.triggerType == PassiveSkillInfo.PassiveTrigerType.HP_PAR;
		}).ToList ();
		foreach (var skill in list) {
			var hpPar = new PassiveSkillHpParSet();
			hpPar.skill = skill;
			hpParActiveSkills.Add (hpPar);
		}
	}
	//! パッシブスキル発動処理(HP割合で発動)
	private void AbilityHpParCheck() {
		// The ratio uses Pair.MaxHp. E.g. threshold 0.5 activates at 400/1000 = 0.4 and is removed
		// at 600/1000 = 0.6; exactly 0.5 keeps it active.
		float hp = (float)Pair.CurrentHp / (float)Pair.MaxHp;

		foreach (var hpSkill in hpParActiveSkills) {
			// 通常スキル発動
			if (!hpSkill.Enable && hpSkill.skill.info.triggerValue >= hp)
			{
				Debug.Log ("AbilityHpParCheck:Enable", this.gameObject);
				bool skillActive = true;
				if (hpSkill.skill.info.triggerPar < 1f)
				{
					if (hpSkill.skill.info.triggerPar < Random.Range (0f, 1f))
					{
						// A failed roll leaves Enable false, so the skill rolls again on every
						// later HP_PAR check while HP stays at or below the threshold.
						skillActive = false;
					}
				}

				// パッシブ発動
				if (skillActive)
				{
					hpSkill.skill.Activate (this, null);
					hpSkill.Enable = true;
				}
			}

			// 通常スキル解除
			if (hpSkill.Enable && hpSkill.skill.info.triggerValue < hp)
			{
				Debug.Log ("AbilityHpParCheck:False", this.gameObject);
				// Deactivation removes each of the skill's buff parts from the pair's StatusMgr.
				hpSkill.skill.info.parts.ForEach ((SkillPartInfo e)=>{Pair.StatusMgr.RemoveBuffPart(e);});
				hpSkill.Enable = false;
			}
		}
	}

	/// <summary>
	/// EXP増減効果状態異常計算
	/// </summary>
	public float GetExpAbilityCheck(){
		Debug.Log ("GetExpAbilityCheck");
		float exp = 0f;
		// Returns the ailment's value, or 0 when the ailment is absent.
		if (Pair.StatusMgr.IsAilStatusExist (AilmentType.LEVEL_UP_EXP_DOWN)) {
			exp = Pair.StatusMgr.GetAilmentStatus (AilmentType.LEVEL_UP_EXP_DOWN);
		}
		return exp;
	}

	/// <summary>
	/// EXP獲得量増加の状態異常計算
	/// </summary>
	public float GetExpBoostAbilityCheck(){
		float exp = 0f;
		// Returns the boost ailment's value, or 0 when the ailment is absent.
		if (Pair.StatusMgr.IsAilStatusExist (AilmentType.EXP_BOOST)) {
			exp = Pair.StatusMgr.GetAilmentStatus (AilmentType.EXP_BOOST);
		}
		return exp;
	}

	/// <summary>
	/// アタックされた際
	/// HP関係反映するが、ノックバック、状態異常処理は
	/// </summary>
	/// <param name="enemy">Enemy.</param>
	/// <param name="damage">Damage.</param>
	public void WasAttackedActiveSkill(Enemy enemy, int damage, AttackCompatibitityType compati)
	{
		Debug.Log ("WasAttackedActiveSkill:damage = " + damage, this.gameObject);
		// A null enemy shows an error dialog and returns before any HP changes.
		if (enemy == null) {
			BattleMainSceneController.GameController.battleUI.errorDialog.Show ("ERROR", "WasAttackedActiveSkill: Attack Enemy Sender is Salfe");
			return;
		}

		// The damage is applied as given, with no defense, critical or cut, and is only capped by
		// the tutorial 1-HP floor.
		if (Y3.Tutorial.TutorialRootController.Tutee && Pair.CurrentHp - damage < 1) {
			damage = Pair.CurrentHp - 1;
		}
		this.Pair.CurrentHp -= damage;
		this.Pair.PairAbilityCheck(PassiveSkillInfo.PassiveTrigerType.HP_PAR);

		// The displayed HP ratio is CurrentHp divided by the base maxHp field.
		view.Damage (damage, compati, (float)Pair.CurrentHp / (float)maxHp);
	}

	/// <summary>
	/// キャラの攻撃計算処理
	/// </summary>
	/// <returns>The damage.</returns>
	/// <param name="enemyAttack">Enemy attack.</param>
	/// <param name="compati">Compati.</param>
	public int CalcDamage(int enemyAttack, AttackCompatibitityType compati) {
		// compatiは通常でNormal倍率
		// 即死は他のループで処理
		float rate = BattleUtil.GetDamageRate (compati);

		// Truncates attack × rate and then subtracts CalDefense. E.g. 120 × 1.2 = 144 minus 50
		// gives 94. A defense at or above the scaled attack still yields 1.
		int dam = (int)(((float)enemyAttack) * rate) - this.CalDefense;
		if (dam < 1) dam = 1;
		return dam;
	}

	/// <summary>
	/// キャラ回復処理
	/// </summary>
	/// <param name="amount">Amount.</param>
	public void Heal( int amount)
	{
		// Skipped only when CurrentHp exactly equals the base maxHp. Otherwise the full amount is
		// added, HP-ratio passives are rechecked and the heal is shown.
		if (this.Pair.CurrentHp == this.maxHp) {
			return;
		}

		this.Pair.CurrentHp += amount;

		this.Pair.PairAbilityCheck(PassiveSkillInfo.PassiveTrigerType.HP_PAR);
		view.Heal (amount);
	}
}
}
