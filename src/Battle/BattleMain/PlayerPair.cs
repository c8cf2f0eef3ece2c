/*
 * Manages one battle pair made of a required front character and an optional back character. It
 * attaches both characters, derives the pair's HP, footing and move speed from them, and drives
 * behaviour through a state machine that has a global state. OnInstantiate must run after Awake:
 * it reads the creation arguments, registers the pair with the grid and PlayerManager, builds the
 * characters and their passive skills, and picks the first state. GameUpdate then runs once per
 * tick. Grid cells are tracked through trigger hits on objects named "pos_Y_X". Movement and
 * knockback methods share the target fields and the grid occupancy held by BattleGridManager.
 */
using UnityEngine;
using System.Collections.Generic;
using Y3;
using DG.Tweening;
using Y3.Data;
using Y3.Tutorial;

namespace Battle.BattleMain
{
	/// <summary>
	/// OWNER or FRIEND 1組を管理する
	/// </summary>
    public class PlayerPair : PlayerPairStatus
    {
		// 通し番号
		public long id;

		public PlayerPairView view;

		/// <summary>
		/// UIの移動が入っている場合
		/// </summary>
		public bool isTouching = false;

		/// <summary>
		/// 起動時の動きの場合
		/// </summary>
		public bool isRespawnMove = false;

		/// <summary>
		/// 索敵が入っている場合
		/// </summary>
		public bool	isSercheTargetEnemy = false;

		/// <summary>
		/// 索敵 敵 ID
		/// </summary>
		public int	sercheTargetEnemyId = 0;

		/// <summary>
		/// 移動が入っている場合
		/// </summary>
		public bool	isTargetEnemy = false;

		/// <summary>
		/// 移動 敵 ID
		/// </summary>
		public int	targetEnemyId = 0;

		/// <summary>
		/// プレイヤーか友達の差
		/// </summary>
		public FriendType friendType;

		/// <summary>
		/// 移動範囲
		/// </summary>
		public PlayerPairMoveSearchArea MoveSearcheArea;

		/// <summary>
		/// 移動範囲（非表示にしてかち合ったときの誤差吸収）
		/// </summary>
		public PlayerPairMoveSearchArea MoveSearcheAreaFront;

		/// <summary>
		/// 状態管理マネージャ
		/// </summary>
		public StatusManager StatusMgr;

		/// <summary>
		/// 状態UIのcanvas
		/// </summary>
		public Canvas StatusCanvas;

		/// <summary>
		/// オートマトン
		/// </summary>
		/// <value>The fsm.</value>
		public BattleObjectStateMachine<global::Battle.BattleMain.PlayerPair> Fsm{ get; set;}

		/// <summary>
		/// 継続して常に受け持つようなステート.
		/// </summary>
		public PlayerPairGlobalState GlobalState {get; set;}

		private PlayerChara charaFront;
		/// <summary>
		/// Reparents the character under this pair, places it at the solo front offset and links it
		/// back to this pair. OnInstantiate later moves it to the paired front offset when a back
		/// character exists. Assigning null throws, because the transform is used at once.
		/// </summary>
		public PlayerChara CharaFront {
			set	{
				this.charaFront = value;
				charaFront.transform.SetParent(this.transform);
				charaFront.transform.localPosition = PlayerPairView.frontSoloPos;
                this.charaFront.Pair = this;
			}
			get {
				return this.charaFront;
			}
		}

        private PlayerChara charaBack;
        /// <summary>
        /// Same as CharaFront, but the character goes to the back offset. Only OnInstantiate
        /// assigns it, and only when two character infos are present.
        /// </summary>
        public PlayerChara CharaBack {
			set{ 
				this.charaBack = value;
				charaBack.transform.SetParent(this.transform);
				charaBack.transform.localPosition = PlayerPairView.backPos;
                this.charaBack.Pair = this;
			}
			get {
				return this.charaBack;
			}
		}

		/// <summary>
		/// The front character counts fully and the back character counts half. For example, front
		/// 10 and back 6 give 10 + 3 = 13. A missing character adds 0.
		/// </summary>
		public float Footing {
			get {
				float footing = (charaFront == null)?0f:charaFront.CalFooting;
				footing += (charaBack == null)?0f:charaBack.CalFooting/2f;

				return footing;
			}
		}

		/// <summary>
		/// Grid cell the pair currently stands on, with -1 until set. OnInstantiate writes it, and
		/// the trigger callbacks update it as the pair crosses cells.
		/// </summary>
		public int currentGameX { set; get; }
		public int currentGameY { set; get; }

		public int touchTargetGameX = -1;
		public int touchTargetGameY = -1;
		/// <summary>
		/// A value of -1 on both axes means there is no move target. IsMove, Knockback,
		/// ActiveKnockback and GoAheadPerFrame treat either axis being other than -1 as moving.
		/// Reaching the target resets both to -1.
		/// </summary>
		public int targetGameX = -1;
		public int targetGameY = -1;

		/// <summary>
		/// Read by the lane check in GoAheadPerFrame. The check only applies when the old row
		/// equals the target row.
		/// </summary>
		public int oldGameX = -1;
		public int oldGameY = -1;

		public bool IsOwner {
			get { return this.friendType == FriendType.OWNER; }
		}

		/// <summary>
		/// True either once the state machine is in the dead state or as soon as HP is 0 or below.
		/// The second case lets it report death before GameUpdate has switched state.
		/// </summary>
		public bool IsDead {
			get {
				if( Fsm.CurrentState is PlayerPairDeadState) return true;
				if( this.CurrentHp <= 0) return true;
				return false;
			}
		}

		/// <summary>
		/// 移動速度.
		/// </summary>
		public float MoveSpeed {
			get
			{
				// Speed comes from the front character only, and the back character is ignored.
				return this.CharaFront.CalMoovSpeed;
			}
		}	
		
		public override Vector2 Position 
		{
			get
			{
				// Reading drops the transform's z. Writing converts the Vector2 to a Vector3 with
				// z set to 0.
				return this.transform.position;
			}
			set 
			{
				this.transform.position = value;
			}
		}
		/// <summary>
		/// HP getter . setter
		/// </summary>
		public override int CurrentHp 
		{
			get{
				return base.CurrentHp;
			}
			set 
			{ 
				// While the player is invincible, the stored HP is not changed, but the pinch
				// visuals below are still refreshed. Values are capped at MaxHp but not floored,
				// so HP can be stored as negative.
				if( !BattleMainSceneController.GameController.IsPlayerInvincible)
				{
					int maxValue = Mathf.Min( value, this.MaxHp);
					base.CurrentHp = maxValue;
				}
				// The rate stays 0 when HP is 0 or below, so a downed pair also shows the pinch
				// state. For example, 29 of 100 gives 0.29, which is below 0.3: both characters
				// blink and the front one shows its pinch bubble. At 30 or more both stop
				// blinking. Nothing changes once the battle is cleared.
				float hpRate = 0f;
				if( this.CurrentHp > 0)
				{
					hpRate  = (float)base.CurrentHp/(float)this.MaxHp;
				}
				if(!BattleMainSceneController.GameController.IsCleared())
				{
					if( hpRate < 0.3f)
					{
						if( CharaFront!=null)
						{
							CharaFront.view.StartPinchBlink();
							CharaFront.view.ShowPinchFukidashi();
						}
						if( CharaBack!=null)
						{
							CharaBack.view.StartPinchBlink();
						}
					}
					else
					{
						if( CharaFront!=null)
						{
							CharaFront.view.StopPinchBlink();
						}
						if( CharaBack!=null)
						{
							CharaBack.view.StopPinchBlink();
						}
					}
				}
			}
		}

		/// <summary>
		/// ペアが持つ最大HP.
		/// </summary>
		public int MaxHp
		{
			get
				{
					// Falls back to 1 without a front character, so the hpRate division in the
					// CurrentHp setter never divides by zero.
					int result = (this.CharaFront!=null)? (this.CharaFront.CalMaxHP): 1;

					return result;
				}
		}

		public override int CurrentKnockbackDamage {
			get {
				return base.CurrentKnockbackDamage;
			}
			set {
				base.CurrentKnockbackDamage = value;
			}
		}

		public override int BattleLevel {
			get {
				return base.BattleLevel;
			}
			set {
				base.BattleLevel = value;
			}
		}

		public override AttributeType AttributeType {
			get {
				return base.AttributeType;
			}
			set {
				base.AttributeType = value;
			}
		}

		/// <summary>
		/// Battle time until which MoveKnockback ignores new knockbacks. MoveKnockback sets it to
		/// the tween duration plus 0.8 s.
		/// </summary>
		public float KnockbackEndTime = 0f;
		/// <summary>
		/// Guards MoveKnockback against re-entry while it is computing a move. It is cleared before
		/// the tween starts.
		/// </summary>
		private	bool isKnockbackNaw = false;

		public int OwnerId = -1;		// ペア作成時に持つオーナーのID
		public int PairId = -1;		    // ペアのID
        
		// 移動場所をアピールするオブジェクト
		MoveTargetMagicCircle			targetMagicCircle;
		/// <summary>
		/// focus ID back to chara 
		/// </summary>
		public CharaFocusManager        FocusMsg;

        void Awake()
		{
			// A small trigger collider plus a kinematic Rigidbody2D lets the pair receive trigger
			// callbacks from the grid cell objects without being pushed by physics.
			var h = gameObject.AddComponent<CircleCollider2D>();
			h.isTrigger = true;
			h.radius = 0.1f;

			var rb = gameObject.AddComponent<Rigidbody2D>();
			rb.isKinematic = true;

			// The pair starts in the stay state with the global state attached. OnInstantiate
			// later replaces the first state with ready or respawn.
			this.Fsm = new BattleObjectStateMachine<PlayerPair>( this);
			Fsm.ChangeState( new PlayerPairStayState());
			this.GlobalState = new PlayerPairGlobalState();
			this.Fsm.GlobalState = this.GlobalState;//GlobalStateをStateMachineに入れちゃう

			currentGameX = -1;
			currentGameY = -1;

			// StatusManager must sit on the same GameObject. GoAheadPerFrame dereferences it to
			// check the move-forbid ailment.
			this.StatusMgr = this.gameObject.GetComponent<StatusManager>();
		}

		void Start()
		{

		}

		void OnTriggerEnter2D(Collider2D other){
			// Names containing "pos_" are parsed as pos_<Y>_<X>, so "pos_1_5" gives row 1, column
			// 5. A part that is not numeric makes int.Parse throw.
			if (other.name.IndexOf("pos_") >= 0) {
				string[] sp = other.name.Split('_');
				int gameY = int.Parse(sp[1]);
				int gameX = int.Parse(sp[2]);

				// Entering the target cell claims it on the grid. A result of -2 from the grid
				// asks it to search for a target again. Any other cell only updates the current
				// position.
				if(gameY == targetGameY && gameX == targetGameX){
					currentGameX = targetGameX;
					currentGameY = targetGameY ;
					int error = BattleGridManager.Instance.SetPositionSetPairExist(PairId, gameX, gameY);
					if(error == -2){
						Debug.Log("Target ReSerche");
						BattleGridManager.Instance.ReSerche(PairId,gameX, gameY);
					}
				}else{
					currentGameX = gameX;
					currentGameY = gameY;
				}
			}
		}

		void OnTriggerStay2D(Collider2D other){
			if (other.name.IndexOf("pos_") >= 0) {
				string[] sp = other.name.Split('_');
				int gameY = int.Parse(sp[1]);
				int gameX = int.Parse(sp[2]);
				// The current cell is refreshed only while a move target exists. A standing pair
				// keeps the cell it last entered.
				if(targetGameY != -1 || targetGameX != -1){
					currentGameX = gameX;
					currentGameY = gameY;
				}
			}
		}

		public void SetTarget(int x,int y)
		{
			if(targetGameX == -1 && targetGameY == -1){

			}
		}
        
		public override void GameUpdate()
		{
			int layer = 10000;
			// Lower sprites get a higher sorting order, so pairs further down the screen draw in
			// front. For example, y = 1.5 gives 10000 + (10000 - 1500) + 400 = 18900, and y = -1
			// gives 21400.
			this.StatusCanvas.sortingOrder = layer + ( layer - Mathf.FloorToInt(this.transform.position.y * 1000f))+400 ;

			UpdateActiveSkillCoolTime();

			// The state machine runs before the death check, so a state that lowers HP this tick
			// is caught in the same call.
			Fsm.UpdateState();

			if ((CurrentHp <= 0) && !(Fsm.CurrentState is PlayerPairDeadState))
            {
                Debug.LogWarning("this.CharaFront.AbilityChecking:" + this.CharaFront.AbilityChecking);
				// Death is held back while either character is still resolving an ability check,
				// which a missing back character never blocks. The dead state is entered on a
				// later tick once the checks finish.
				if(CharaFront.AbilityChecking == false)
				{
					if(CharaBack == null || CharaBack.AbilityChecking == false)
					{
						Fsm.ChangeState(new PlayerPairDeadState());
                    }
				}
            }
		}

		void UpdateActiveSkillCoolTime()
		{
			var gameController = BattleMainSceneController.GameController;
			// Remaining cooldown is the end time minus the current battle time, only when
			// positive. For example, an end of 12 s at 10 s leaves 2 s, which is shown against the
			// skill's full cool time.
			float cooldown = -1f;

			if(charaFront == null)
			{
				return;
			}
			if (charaFront.ActiveSkillCoolEndTime > GameTime.BattleTime) {
				cooldown = charaFront.ActiveSkillCoolEndTime - GameTime.BattleTime;
			}

			if (cooldown > 0) {
				gameController.battleUI.SAButtonCtr.UpdateCoolTimeInfo(this.PairId, cooldown, charaFront.activeSkill.info.coolTime);
			} 
			else if (charaFront.ActiveSkillCoolEndTime > 0)
			{
				if(CharaFront.activeSkill.info.cost <= gameController.SkillPoint )
				{
					gameController.battleUI.SAButtonCtr.OnReady(this.PairId);
				}
				else
				{
					gameController.battleUI.SAButtonCtr.OnIdel(this.PairId);
				}
				charaFront.ActiveSkillCoolEndTime = -1f;
			}
		}

		/// <summary>
		/// 外からメッセージを受け取る
		/// </summary>
		/// <returns><c>true</c>, if message was handled, <c>false</c> otherwise.</returns>
		/// <param name="msg">Esg.</param>
		public override bool HandleMessage(BattleObjectTelegram msg)
		{
			// Every message is forwarded to the state machine, which also consults the global
			// state.
			return Fsm.HandleMessage(msg);
		}

		public void Destroy()
		{
			// Cleanup only happens when PlayerManager actually removed the pair, so a second call
			// does nothing. SetMoveMagicCircle must have been called first, because the magic
			// circle is destroyed here.
			if(PlayerManager.Instance.RemovePair(this))
			{
                BattleGridManager.Instance.DeletePairPos (this.PairId);
				charaFront.HideAttackArea();
				if(charaBack != null)
				{
					charaBack.HideAttackArea();
				}
				GameObject.Destroy(targetMagicCircle.gameObject);

				GameObject.Destroy(this.gameObject);
			}
		}

		public MoveResultType GoAheadPerFrame(Vector2 targetPos, bool ignorePlayer, bool ignoreEnemy, bool isGridOver = false, float oneMoveLimit = 0f)
		{
			// A move-forbid ailment freezes the pair but reports MOVING, so the caller keeps the
			// move alive rather than treating it as finished.
			if (StatusMgr.IsAilStatusExist(AilmentType.FORBID_MOVE))
			{
				return MoveResultType.MOVING;
			}

			if (isTargetEnemy || targetGameX != -1 || targetGameY != -1) 
			{
				// While moving within the same row to a column no greater than the old one, any
				// enemy in that row at or left of the pair and within 0.6 cell widths blocks the
				// step. The method then returns MOVING without moving.
				if (oldGameY == targetGameY) {
					foreach (Enemy enemy in EnemyManager.Instance.Enemys.Values) {
						if (enemy.currentGameY == targetGameY) {
							if (targetGameX <= oldGameX) {
								float distance = Mathf.Abs (enemy.Position.x - this.Position.x);
								if (enemy.Position.x <= this.Position.x && distance <= BattleGridManager.Instance.LineW * 0.6f) {
									return MoveResultType.MOVING;
								}
							}
						}
					}
				}
			}

			// Exact arrival clears the target and the respawn flag before reporting SUCCESS.
			if (targetPos == this.Position) 
			{
				// 接近完了なら、移動方向操作を別途行う
				this.isRespawnMove = false;
				this.targetGameX = -1;
				this.targetGameY = -1;
				return MoveResultType.SUCCESS;
			}

			// The step is speed × frame time, capped by oneMoveLimit when that is nonzero. For
			// example, speed 2 at 0.016 s gives 0.032. If only 0.02 remains, the pair snaps onto
			// the target and SUCCESS is returned.
			float delta = this.MoveSpeed * Time.deltaTime;
			if( oneMoveLimit!=0f && delta>oneMoveLimit)
			{
				delta = oneMoveLimit;
			}
			Vector2 step = ((Vector2)targetPos - this.Position).normalized * delta;

			Vector2 tagetPosForStep = this.Position;
			MoveResultType result = MoveResultType.MOVING;
			if( Vector2.Distance(targetPos, this.Position) < step.magnitude)
			{
				this.isRespawnMove = false;
				// ピッタリ止まるように補正
				tagetPosForStep = targetPos;
				this.targetGameX = -1;
				this.targetGameY = -1;
				result = MoveResultType.SUCCESS;
			}
			else{
				tagetPosForStep += step;
				result = MoveResultType.MOVING;
			}

			// Outside respawn moves, x is clamped between column 3's x and column 9's x + 0.4 in
			// the current row. This requires currentGameY to be a valid row.
			if( !this.isRespawnMove)
			{
				Vector3 tmp= BattleGridManager.Instance.GetPositionSet (3, currentGameY).PosObj.transform.position;
				float x0 = tmp.x;
				float x9 = BattleGridManager.Instance.GetPositionSet(9, currentGameY).PosObj.transform.position.x+0.4f;

					if(tagetPosForStep.x <= x0)
					{
						tagetPosForStep.x = x0;
					}
					if(tagetPosForStep.x >= x9)
					{
						tagetPosForStep.x = x9;
					}
			}
			else{
				BattleGridManager.GridPos gridPos = BattleGridManager.Instance.GetPoint(this.Position);
				BattleGridManager.Instance.GetPositionSet(gridPos.X - 1, gridPos.Y);
			}

			// The position is written once at the end, after snapping and clamping.
			this.Position = tagetPosForStep;
			return result;
		}

		/// <summary>
		/// Calculates the player move result.
		/// 移動してるどうかの結果をもらう
		/// </summary>
		/// <returns>The player move result.</returns>
		/// <param name="stepX">Step x.</param>
		public MoveResultType CalcPlayerMoveResult(float stepX = 0f)
		{
			// ぶつかる可能性があるか
			foreach( var p in PlayerManager.Instance.Pairs)
			{
				PlayerPair pair = p.Value;
				if( pair == this) continue;

				// Another pair blocks when it is in the same row, the same or an adjacent column,
				// and stepX has the same sign as this column minus its column. For example, this
				// at 5, other at 4 and stepX 1 gives 1 > 0, so STOP_ONLY. A stepX of 0 or the same
				// column never blocks.
				int deltaX = Mathf.Abs( currentGameX - p.Value.currentGameX );
				if( currentGameY==p.Value.currentGameY && deltaX<2 && (stepX*(float)(currentGameX - p.Value.currentGameX))>0)
				{
					// 移動できない（ペアでかち合ってれば移動不可って意味（0.4の長さ分マップ算出してないから））
					return MoveResultType.STOP_ONLY;
				}

			}

			return MoveResultType.SUCCESS;
		}

		/// <summary>
		/// SPポイントを「表示」で入手する
		/// </summary>
		/// <param name="diff">Diff.</param>
		public void AddSkillPointAndAnime(float diff)
		{
			// The points are added only when the view's drop animation calls back, so the total
			// changes after the animation rather than now.
			this.view.ViewDropExpPoint(diff, 2, this.PairId, () => this.AddSkillPoint(diff));
		}
		/// <summary>
		/// SPポイントを入手する
		/// </summary>
		/// <param name="diff">Diff.</param>
		public void AddSkillPoint(float diff)
		{
			BattleUtil.AddSkillPoint(this, diff);
		}

		/// <summary>
		/// レベルアップするかどうかチェックして、レベルを上げる
		/// </summary>
		public void LevelUpCheck()
		{
			// Levels are capped at 10. Each call checks one level: it subtracts the cost and sends
			// PlayerPairLevelUp to this pair after 0.5 s. The level itself is not raised here.
			if( this.BattleLevel >= 10)
			{
				return;
			}

			if( this.Exp >= this.LevelUpCost)
			{
				this.Exp -= this.LevelUpCost;
				MessageDispatcher.SendMessage(this, this, TelegramType.PlayerPairLevelUp, null, 0.5f);
			}
		}

		/// <summary>
		/// レベルアップ処理
		/// </summary>
		/// <param name="showEffect">If set to <c>true</c> show effect.</param>
		public void LevelUp(bool showEffect, bool checkLevelUpSkill=true)
		{
			// The cost grows by half and is truncated each level, for example 100 → 150 → 225.
			LevelUpCost = (int)(LevelUpCost*1.5f);

			// MaxHp is read before and after both characters' maxHp grow by 10%, and any increase,
			// never negative, is added to current HP. For example, if MaxHp goes from 200 to 220,
			// current HP rises by 20, and the setter caps the result.
			int modifyHpSpace = this.MaxHp ;
			if( CharaFront!=null)
			{
				CharaFront.maxHp = (int)(CharaFront.maxHp*1.1f);	//10%大きく
			}
			if( CharaBack!=null)
			{
				CharaBack.maxHp = (int)(CharaBack.maxHp*1.1f);	//10%大きく
			}

			modifyHpSpace = (this.MaxHp - modifyHpSpace) >= 0 ? this.MaxHp - modifyHpSpace : 0;//最大HPが小さくなることがないように
			this.CurrentHp += modifyHpSpace;

			BattleLevel +=1;

			// Passing false skips the LEVELUP and REACH_TARGET_LEVEL passive triggers on both
			// characters.
			if( checkLevelUpSkill)
			{
				UnityEngine.Debug.Log("LevelUp: Check Ability:" + checkLevelUpSkill);

				if( CharaFront!=null)
				{
					CharaFront.AbilityCheck(PassiveSkillInfo.PassiveTrigerType.LEVELUP);
					CharaFront.AbilityCheck(PassiveSkillInfo.PassiveTrigerType.REACH_TARGET_LEVEL);
				}
				if( CharaBack!=null)
				{
					CharaBack.AbilityCheck(PassiveSkillInfo.PassiveTrigerType.LEVELUP);
					CharaBack.AbilityCheck(PassiveSkillInfo.PassiveTrigerType.REACH_TARGET_LEVEL);
				}
			}

			// 特殊効果見た目
			if( showEffect)
			{
                // The sound, the pair effect and the level-up telegrams to both characters play
                // only when an effect is requested. The telegrams are sent with no delay.
                BattleUtil.PlaySound("battle_se_033");
				this.view.LevelUp(this);
				
				// 本人たちへ体力回復合図
				MessageDispatcher.SendMessage(this, CharaFront, TelegramType.PlayerCharaLevelUp, null, 0f);
				MessageDispatcher.SendMessage(this, CharaBack, TelegramType.PlayerCharaLevelUp, null, 0f);
            }
            
		}

		/// <summary>
		/// 一番奥の敵を探す
		/// </summary>
		/// <returns>The attack target enemy.</returns>
		public Enemy SearchAttackTargetEnemy(float attackRadius, bool differentLineAttack)
		{
			Enemy attackTarget = null;
			// Enemies within attackRadius by horizontal gap minus their radius are candidates, and
			// the one with the largest x + radius wins. For example, with the pair at x 0 and
			// radius 3, an enemy at x 2 with r 0.5 (gap 1.5, edge 2.5) qualifies, but one at x 4
			// (gap 3.5) does not. Returns null when none qualify.
			float currentDistance = float.MinValue;
			foreach( var e in EnemyManager.Instance.Enemys)
			{
				//他レーンを攻撃してはいけない
				if(!differentLineAttack && !(e.Value.isInSameLine(this)))
				{
					continue;
				}

				float distance = Mathf.Abs(this.Position.x - e.Value.Position.x) - (e.Value.radius);
				float distanceFront = e.Value.Position.x + (e.Value.radius);

				if( distance < attackRadius)
				{
					if( distanceFront > currentDistance)
					{
						attackTarget = e.Value;
						currentDistance = distanceFront;
					}
				}
			}
			return attackTarget;
		}

		/// <summary>
		/// 一番奥の敵を探す
		/// </summary>
		/// <returns>The attack target enemy.</returns>
		public List<Enemy> SearchAttackTargetEnemies(float attackRadius, bool differentLineAttack)
		{
			List<Enemy> attackTargets = new List<Enemy>();
			foreach( var e in EnemyManager.Instance.Enemys)
			{
				//他レーンを攻撃してはいけない
				if(!differentLineAttack && !(e.Value.isInSameLine(this)))
				{
					continue;
				}

				// Unlike the single-target search, this uses full 2D distance and returns every
				// enemy in range. The list is empty rather than null when none qualify.
				float distance = Vector2.Distance(this.Position, e.Value.Position) - (e.Value.radius);
				if( distance < attackRadius)
				{
					attackTargets.Add(e.Value);
				}
			}
			return attackTargets;
		}

		/// <summary>
		/// 一番手前の敵を探す（方向探索用）
		/// </summary>
		/// <returns>The attack target enemy.</returns>
		public Enemy SearchMoveTargetEnemy(float searchRadius)
		{
			Enemy attackTarget = null;
			// Measures from HomePosition rather than the current position and keeps the smallest
			// gap below searchRadius. Only the pair's own lane is considered.
			float currentDistance = searchRadius;
			foreach( var e in EnemyManager.Instance.Enemys)
			{
				//他レーンを攻撃してはいけない
				if(!e.Value.isInSameLine(this))
				{
					continue;
				}

				float distance = Mathf.Abs(this.HomePosition.x - e.Value.Position.x) - (e.Value.radius);

				if( distance < currentDistance)
				{
					attackTarget = e.Value;
					currentDistance = distance;
				}
			}
			return attackTarget;
		}
		/// <summary>
		/// 一番奥の敵を探す（危機察知用）
		/// </summary>
		/// <returns>The attack target enemy.</returns>
		public Enemy SearchDangerEnemy()
		{
			Enemy attackTarget = null;
			// The threshold starts at the pair's own x, so only same-lane enemies whose right edge
			// lies beyond the pair count. The furthest such edge wins.
			float currentDistance = this.Position.x;
			foreach( var e in EnemyManager.Instance.Enemys)
			{
				//他レーンを攻撃してはいけない
				if(!e.Value.isInSameLine(this))
				{
					continue;
				}

				float distance = e.Value.Position.x + (e.Value.radius);

				if( distance > currentDistance)
				{
					attackTarget = e.Value;
					currentDistance = distance;

				}
			}
			return attackTarget;
		}

		/// <summary>
		/// ノックバック
		/// </summary>
		public void Knockback(BattleGridManager.CHECK_LINE checkLine, int rate, Enemy enemy)
		{
			bool isMoving = false;

			// A pair that is already moving is only pushed itself, one step. Otherwise every pair
			// in the line of checkLine from its grid cell is pushed, and the grid cell replaces
			// currentGame coordinates when the grid knows the pair.
			if( isTargetEnemy || targetGameX != -1 || targetGameY != -1)
			{
				isMoving = true;
			}

			BattleGridManager.PositionSet posSet = BattleGridManager.Instance.GetPairPositionSet (this.PairId);
			int checkX = this.currentGameX;
			int checkY = this.currentGameY;
			if (posSet != null) {
				checkX = posSet.PosX;
				checkY = posSet.PosY;
			}

			// Number of occupied cells along checkLine starting from the pair's cell, used as the
			// walk length below.
			int count = BattleGridManager.Instance.GetLineExistCount(true, checkLine, checkX, checkY);
			int moveX = 0;
			int moveY = 0;
			bool viewLeft = false;
			switch(checkLine){
				case BattleGridManager.CHECK_LINE.DOWN:moveY = -1;viewLeft = true;		break;
				case BattleGridManager.CHECK_LINE.UP:moveY = 1;viewLeft = true;			break;
				case BattleGridManager.CHECK_LINE.LEFT:moveX = -1;viewLeft = true;		break;
				case BattleGridManager.CHECK_LINE.RIGHT:moveX = 1;viewLeft = false;		break;
			}

			if( isMoving)
			{
				MoveKnockback(checkLine, 1, 0.2f, isMoving);
			}
			else{
				bool isRangeOut = false;
				// Walks from the farthest occupied cell (range count-1) back to the pair's own
				// cell (range 0). A horizontal end cell lies range + rate columns out, and a
				// vertical one lies range + 1 rows out.
				for(int i = count; i > 0; i--)// 当たり判定
				{
					int range = i - 1;
					checkX = posSet.PosX + moveX * range;
					checkY = posSet.PosY + moveY * range;

					int endX = posSet.PosX + moveX * (range + 1 * rate);
					int endY = posSet.PosY + moveY * (range + 1);


					// An end column below 3 stops the walk.
					if( endX < 3)
					{
						// 0の時点は見る必要ない
						break;
					}
					// When the push would leave the grid, rate is reduced by 1 and the same cell
					// is retried. For example, rate 3 is retried with 2. At rate 1 the pair there
					// cannot move, and its front character's view shows 1.5× the enemy's damage
					// without changing HP here. Every nearer pair then only gets a visual
					// knockback.
					if( endX > 9 || endY < 0 || endY > 2)
					{
						if( rate > 1)
						{
							i++;
							rate--;
						}
						else{
							isRangeOut = true;
							BattleGridManager.PositionSet posSetAdd = BattleGridManager.Instance.GetPositionSet(checkX, checkY);
							if( PlayerManager.Instance.Pairs.ContainsKey(posSetAdd.ExistPairId))
							{
								var pair = PlayerManager.Instance.Pairs[posSetAdd.ExistPairId];
								if( pair.charaFront != null)
								{
									AttackCompatibitityType attackComp = BattleUtil.GetAttackCompatibility(pair.charaFront.attributeType, enemy.attributeType);
									int damage = (int)((pair.charaFront.CalcDamage(enemy.CalAttack, attackComp))*1.5f);
									pair.charaFront.view.Damage(damage, attackComp, (float)pair.CurrentHp / (float)pair.MaxHp, true, false, true);	// 自身が攻撃を食らったのでカウンター判定になる
								}
								if( pair.charaBack != null)
								{
									pair.charaBack.view.Kockback();
								}
							}
						}
					}
					else{
						BattleGridManager.PositionSet posSetEnd = BattleGridManager.Instance.GetPositionSet(endX, endY);
						// An enemy on the destination cell ends the walk, and nearer pairs stay
						// where they are.
						if( posSetEnd.IsEnemy)
						{
							break;
						}
						BattleGridManager.PositionSet posSetAdd = BattleGridManager.Instance.GetPositionSet(checkX, checkY);
						if( PlayerManager.Instance.Pairs.ContainsKey(posSetAdd.ExistPairId))
						{
							var pair = PlayerManager.Instance.Pairs[posSetAdd.ExistPairId];
							if( isRangeOut==false)
							{
								pair.MoveKnockback(checkLine,rate, 0.2f, isMoving);
							}
							else{
								pair.ViewKnockback(viewLeft);
							}
						}
					}
				}
			}
		}




		/// <summary>
		/// 最後尾からの衝突チェックで押し戻しの後半を実施
		/// </summary>
		public int ActiveKnockback(int rate){
			UnityEngine.Debug.LogError("ActiveKnockback:");
			// Pushes the pair rightward by up to rate cells. A pair that is already moving is
			// pushed one step instead.
			BattleGridManager.CHECK_LINE checkLine = BattleGridManager.CHECK_LINE.RIGHT;
			bool isMoving = false;

			if( isTargetEnemy || targetGameX != -1 || targetGameY != -1)
			{
				isMoving = true;
			}

			BattleGridManager.PositionSet posSet = BattleGridManager.Instance.GetPairPositionSet (this.PairId);
			int checkX = this.currentGameX;
			int checkY = this.currentGameY;
			if (posSet != null) {
				checkX = posSet.PosX;
				checkY = posSet.PosY;
			}

			bool viewLeft = false;
			int retRate = 0;
			if( isMoving)
			{
				MoveKnockback(checkLine, 1, 0.2f, isMoving);
			}
			else{
				int num;
				// Each free cell to the right raises the distance by 1, an enemy stops the scan,
				// and column 9 is the limit. A pair found at offset num is asked to move
				// rate+1-num cells recursively. This pair then moves num-1 plus what that pair
				// managed, or num-1 if it could not move. For example, rate 2 with the next cell
				// empty and a pair two cells away that moves 1 gives 2.
				for(num = 1; num <= rate; num++){
					int posX = checkX+num;
					if(posX > 9){
						break;
					}else{
						BattleGridManager.PositionSet besSetAdd = BattleGridManager.Instance.GetPositionSet(posX,checkY);
						if(besSetAdd.ExistPairId >= 0){
							var pair = PlayerManager.Instance.Pairs[besSetAdd.ExistPairId];
							int retNum = rate+1-num;
							int retKnock =pair.ActiveKnockback(retNum);
							if(retKnock != 0){
								retRate = num - 1 + retKnock;
							}
							break;
						}else if(besSetAdd.IsEnemy){
							break;
						}else{
							retRate = num;
						}
					}
				}
				// The pair on the home cell is pushed by the computed distance over 0.2 + 0.1 s
				// per cell, so 2 cells take 0.4 s. A distance of 0 only plays the visual
				// knockback.
				BattleGridManager.PositionSet posSetHome = BattleGridManager.Instance.GetPositionSet(checkX,checkY);
				if( PlayerManager.Instance.Pairs.ContainsKey(posSetHome.ExistPairId))
				{
					var pair = PlayerManager.Instance.Pairs[posSetHome.ExistPairId];
					if(retRate > 0){
						float duration = 0.2f + retRate*0.1f;

						pair.MoveKnockback(checkLine,retRate, duration, isMoving);
					}else{
						pair.ViewKnockback(viewLeft);
					}
				}
		}
		// The distance is returned so that a pushing pair behind can add it to its own.
		return retRate;
	}
		/// <summary>
		/// View Knockback
		/// </summary>
		public void ViewKnockback(bool isLeft)
		{
			// Only plays the pair effect and both characters' knockback animations. Grid and
			// position are untouched, and a front character is required.
			view.KnockbackEffect(isLeft);
			charaFront.view.Kockback();
			if(charaBack != null)
			{
				charaBack.view.Kockback();
			}
		}

		/// <summary>
		/// ノックバック移動
		/// </summary>
		public void MoveKnockback(BattleGridManager.CHECK_LINE line, int rate, float duration, bool isMoveing)
		{
			if( isKnockbackNaw)
			{
				// 移動中...
				return;
			}

			// Knockbacks are refused until the previous tween plus 0.8 s has passed. For example,
			// at 10 s with a duration of 0.3, the next one is allowed from 11.1 s.
			if( KnockbackEndTime > GameTime.BattleTime)
			{
				return;
			}
			isKnockbackNaw = true;
			// The end time is set before the row checks below, so a refused vertical push at the
			// top or bottom row still blocks knockbacks until that time.
			KnockbackEndTime = GameTime.BattleTime + duration + 0.8f;


			BattleGridManager.PositionSet posSet = BattleGridManager.Instance.GetPairPositionSet (this.PairId);
			int checkX = this.currentGameX;
			int checkY = this.currentGameY;
			if (posSet != null) {
				checkX = posSet.PosX;
				checkY = posSet.PosY;
			}

			// Rows run from 0 to 2, so no push goes above row 2 or below row 0.
			if( checkY == 2 && line == BattleGridManager.CHECK_LINE.UP)
			{
				isKnockbackNaw = false;
				return;
			}
			if( checkY == 0 && line == BattleGridManager.CHECK_LINE.DOWN)
			{
				isKnockbackNaw = false;
				return;
			}


			Vector3 pos = Vector3.zero;
			int moveX = 0;
			int moveY = 0;

			// A moving pair is never pushed vertically. Its push becomes rightward so it stays in
			// its row.
			if( isMoveing)
			{
				if( line == BattleGridManager.CHECK_LINE.UP || line == BattleGridManager.CHECK_LINE.DOWN)
				{
					// 移動中は縦の移動を禁止
					line = BattleGridManager.CHECK_LINE.RIGHT;
				}
			}
			bool viewLeft = false;
			// Vertical pushes always move one row. Horizontal pushes move rate columns, both in
			// world units via LineH or LineW and in grid cells via moveX or moveY.
			switch(line){
				case BattleGridManager.CHECK_LINE.UP:
					moveY = 1;
					pos = this.Position + Vector2.up* (BattleGridManager.Instance.LineH);		break;
				case BattleGridManager.CHECK_LINE.DOWN:
					moveY = -1;
					pos = this.Position + Vector2.down* (BattleGridManager.Instance.LineH);		break;
				case BattleGridManager.CHECK_LINE.LEFT:
					moveX = -1 * rate;
					pos = this.Position + Vector2.left* (BattleGridManager.Instance.LineW*rate);	
					viewLeft = true;	break;
				case BattleGridManager.CHECK_LINE.RIGHT:
					moveX = 1 * rate;
					pos = this.Position + Vector2.right* (BattleGridManager.Instance.LineW*rate);	break;
			}

			//９マスのX軸中心×押し戻したマス目分
			Vector2 pos2 = BattleGridManager.Instance.GetPosition(9,checkY);
			if( pos.x >= pos2.x)
			{
				Debug.LogWarning( "EndOverKnockback isMoveing:"+ isMoveing+" checkY:"+checkY, this.gameObject);
				pos.x = pos2.x;
			}

			//移動完了時の判定
			isKnockbackNaw = false;
			// For a pair that is not moving, grid occupancy and HomePosition jump to the
			// destination before the tween starts, and the pair returns to the stay state. A
			// moving pair only gets the tween.
			if( !isMoveing)
			{
				BattleGridManager.Instance.DeletePairPos(this.PairId);
				this.HomePosition = BattleGridManager.Instance.GetPosition(checkX + moveX, checkY + moveY);
				BattleGridManager.Instance.SetPositionSetPairExist(this.PairId, checkX + moveX, checkY + moveY);
				Fsm.ChangeState( new PlayerPairStayState());
			}

			// The DOTween move runs over the given duration without snapping.
			DG.Tweening.ShortcutExtensions.DOMove(this.transform, pos, duration, false);
			ViewKnockback(viewLeft);
        }

		public void PairAbilityCheck(PassiveSkillInfo.PassiveTrigerType triggerType)
		{
			// The front character is required, and the back one is checked only when present.
			charaFront.AbilityCheck(triggerType);
			if( charaBack != null)
			{
				charaBack.AbilityCheck(triggerType);
			}
		}

		public void SkillDirectDamage(int damage, int minHP)
		{
			// A positive minHP keeps HP at least at minHP. For example, HP 50, damage 60 and minHP
			// 10 become damage 40, leaving 10. During the tutorial at least 1 HP remains.
			if (0 < minHP && this.CurrentHp - damage <= minHP)
			{
				damage = this.CurrentHp - minHP;
			}
			
			if( TutorialRootController.Tutee && this.CurrentHp-damage <1)
			{
				damage = this.CurrentHp - 1;
			}

			// Damage of zero or less, which can result from the floors above, returns without
			// touching HP or firing the HP_PAR passives.
			if (damage <= 0)
			{
				return;
			}

			this.CurrentHp -= damage;
			PairAbilityCheck(PassiveSkillInfo.PassiveTrigerType.HP_PAR);
			
			charaFront.view.ShowDamageCounter(damage);
		}

		public void PairDamage(int damage, bool isBothAnime = false, bool isAlive=false)
		{
			// isAlive and the tutorial both leave the pair at 1 HP. This method has no early
			// return, so damage of zero or less still fires the HP_PAR passives, and negative
			// damage raises HP up to MaxHp.
			if( isAlive && (this.CurrentHp - damage) <= 0)
			{
				damage = this.CurrentHp - 1;
			}
			if( TutorialRootController.Tutee && this.CurrentHp-damage <1)
			{
				damage = this.CurrentHp - 1;
			}

			this.CurrentHp -= damage;
			PairAbilityCheck(PassiveSkillInfo.PassiveTrigerType.HP_PAR);

			// The damage number shows on both characters, or with a back character on one chosen
			// at random (about half each), otherwise on the front. The HP ratio passed is the one
			// after the hit.
			if(isBothAnime)
			{
				charaFront.view.Damage(damage, AttackCompatibitityType.NORMAL, (float)CurrentHp / (float)MaxHp, true, false, true);

				if( charaBack != null)
				{
					charaBack.view.Damage(damage, AttackCompatibitityType.NORMAL, (float)CurrentHp / (float)MaxHp, true, false, false);
				}
			}else if(charaBack != null)
			{
				if(Random.Range(0, 1f) > 0.5)
				{
					charaFront.view.Damage(damage, AttackCompatibitityType.NORMAL, (float)CurrentHp / (float)MaxHp, true, false, true);
				}else{
					charaBack.view.Damage(damage, AttackCompatibitityType.NORMAL, (float)CurrentHp / (float)MaxHp, true, false, true);
				}
			}else{
				charaFront.view.Damage(damage, AttackCompatibitityType.NORMAL, (float)CurrentHp / (float)MaxHp, true, false, true);
			}
		}

		public void PairHeal(int amount)
		{
			// A full pair is skipped entirely. Otherwise the setter caps HP at MaxHp, while the
			// views still show the full amount. For example, 90/100 healed by 20 ends at 100 but
			// displays 20.
			if(CurrentHp == MaxHp)
			{
				return;
			}
			this.CurrentHp += amount;
			PairAbilityCheck(PassiveSkillInfo.PassiveTrigerType.HP_PAR);

			charaFront.view.Heal(amount);

			if( charaBack != null)
			{
				charaBack.view.Heal(amount);
			}
		}

		/// <summary>
		/// ペアの生成初期設定.
		/// </summary>
		/// <param name="obj">Object.</param>
		public void OnInstantiate(object[] obj){
			// The arguments are cast by position: level-up cost, grid x, grid y, pair id, owner
			// id, character order index, a PlayerCharaInfo array with front at 0 and back at 1,
			// and the respawn flag. A wrong type throws an InvalidCastException.
			this.transform.SetParent(FieldManager.Instance.battleObjectsParent);

			LevelUpCost = (int)obj[0];

			int posX = (int)obj[1];
			int posY = (int)obj[2];
			this.HomePosition = BattleGridManager.Instance.GetPosition(posX, posY);
			this.currentGameX = posX;
			this.currentGameY = posY;
			BattleLevel = 1;

			this.PairId = (int)obj[3];
			this.OwnerId = (int)obj[4];

			int charaOrderIndex	 = (int)obj[5];
			PlayerCharaInfo[] charaInfos = (PlayerCharaInfo[])obj[6];
			bool respawn = (bool)obj[7];



			// Attribute and friend type come from the first non-null info. If both infos are null,
			// this throws.
			this.AttributeType = (charaInfos[0] ?? charaInfos[1]).base_info.element;
			this.charaInfos = charaInfos;

			this.friendType = (charaInfos[0] ?? charaInfos[1]).friend_type;


			// The pair claims its grid cell and joins PlayerManager before its characters exist.
			BattleGridManager.Instance.SetPositionSetPairExist(this.PairId, posX, posY);
			PlayerManager.Instance.AddPair(this);

			bool isOwner = true;
			var creator = new PlayerCreator();

			bool isFriendSolo = false;
			if( charaInfos[0] != null)
			{
				CharaFront = creator.CreatePlayerChara(charaInfos[0], charaOrderIndex++, true, isOwner);

                // Only pair 0 receives the quest's brave-system skills, the deck leader skill and
                // the stage leader skills as passives. Stage skills with an id of 0 or less are
                // skipped.
                if (PairId == 0)
                {
					var q = BattlePrepareController.quest;
					foreach (var leader_skill in q.brave_systems)
					{
						Debug.Log("brave.id:" + leader_skill.id);
                        CharaFront.PassiveSkills.Add(new PassiveSkill(PassiveSkillInfo.Create(leader_skill.id, leader_skill.level, false, 0)));
					}

                    if (q.deck.leader_skill != null && q.deck.leader_skill.id > 0)
					{
						Debug.Log("leader skill.id:" + q.deck.leader_skill.id);
                        CharaFront.PassiveSkills.Add(new PassiveSkill(PassiveSkillInfo.Create(q.deck.leader_skill.id, 1, true, 0)));
                    }

					if (q.deck.stage_leader_skills != null && q.deck.stage_leader_skills.Length > 0)
                    {
						CharaFront.view.ShowStageSkillEffect();

                        for (int i = 0; i < q.deck.stage_leader_skills.Length; i++)
                        {
                            var stage_skill = q.deck.stage_leader_skills[i];
                            if (stage_skill.id <= 0)
                            {
                                continue;
                            }

                            Debug.Log("Stage leader skill.id:" + stage_skill.id + " , level:" + stage_skill.level);
                            CharaFront.PassiveSkills.Add(new PassiveSkill(PassiveSkillInfo.Create(stage_skill.id, stage_skill.level, true, 0)));
                        }
                    }
                }

				// A FRIEND info at order 4 gets the deck's friend leader skill when one with a
				// positive id is set.
				if( charaInfos[0].order == 4 && charaInfos[0] . friend_type == FriendType.FRIEND)
				{
					var q = BattlePrepareController.quest;
					if (q.deck.friend_leader_skill != null && q.deck.friend_leader_skill.id > 0)
					{
						Debug.Log("friend leader skill.id:" + q.deck.friend_leader_skill.id);
                        CharaFront.PassiveSkills.Add(new PassiveSkill(PassiveSkillInfo.Create(q.deck.friend_leader_skill.id, 1, true, 0)));
                    }
				}
				// Each accessory with a positive passive skill id adds that passive, carrying the
				// accessory's master id.
				if (charaInfos[0].accessories != null)
				{
					foreach (var acc in charaInfos[0].accessories)
					{
						if (acc.passive_skill == null || acc.passive_skill.id <= 0)
						{
							continue;
						}
						Debug.Log("Accessary skill.id:" + acc.passive_skill.id);
						CharaFront.PassiveSkills.Add(new PassiveSkill(PassiveSkillInfo.Create(acc.passive_skill.id, acc.passive_skill.level, false, acc.master_id)));
					}
				}
			}
			else if( charaInfos[1] != null)
			{
				// When only the second info is present, it becomes a solo front character at the
				// solo offset. isFriendSolo stops it being created again as the back character.
				CharaFront = creator.CreatePlayerChara(charaInfos[1], charaOrderIndex++, false, isOwner);
				isFriendSolo = true;
			}
			if( charaInfos[1] != null && !isFriendSolo)
			{
				// With both infos, the back character is added and the front one moves from the
				// solo offset to the paired front offset.
				CharaBack = creator.CreatePlayerChara(charaInfos[1], charaOrderIndex++, false, isOwner);
				CharaFront.transform.localPosition = PlayerPairView.frontPos;
			}
            // The skill button is set up for the front character only, indexed by PairId.
            SetSkillButton(PairId, CharaFront, isOwner);

			charaFront.InitSkillSearcheArea();
			if( charaBack != null)
			{
				charaBack.InitSkillSearcheArea();
			}

			// The first state is chosen after the characters exist, replacing the stay state set
			// in Awake.
			if( respawn)
			{
				Fsm.ChangeState(new PlayerPairRespawnState());
			}
			else
			{
				Fsm.ChangeState(new PlayerPairReadyState());
			}

			// HP is filled only now, because MaxHp depends on the front character. The setter also
			// resets the pinch visuals.
			this.CurrentHp = this.MaxHp;


			if( CharaFront != null)
			{
				CharaFront.ChangeSercheArea();
			}
			if( CharaBack != null)
			{
				CharaBack.ChangeSercheArea();
			}

			// 自ら持っている移動範囲を作成する
			MoveSearcheArea.Init(this);
			// Both move areas must already be assigned on the component before this call.
			MoveSearcheAreaFront.Init(this);

			Debug.Log("Player Pair Create End:" + PairId);
		}

		/// <summary>
		/// 移動中かどうかチェック
		/// </summary>
		/// <returns><c>true</c>, if move was ised, <c>false</c> otherwise.</returns>
		public bool IsMove()
		{
			bool ret = false;
			// Uses the same moving test as Knockback and GoAheadPerFrame: a grid target on either
			// axis or a move toward an enemy.
			if( targetGameX != -1 || targetGameY != -1)//もしくは移動中か判定
			{
				ret = true;
			}
			else if( isTargetEnemy)//敵への移動中
			{
				ret = true;
			}
			else
			{
				ret = false;
			}
			return ret;
		}

		public void SetMoveMagicCircle(MoveTargetMagicCircle circle, CharaFocusManager focus)
		{
			// Must be called before Destroy, which destroys this circle's GameObject.
			targetMagicCircle = circle;
            this.FocusMsg = focus;
        }




		//  Setup skill button.
		private void SetSkillButton(int index, PlayerChara chara, bool isOwner = true)
		{
            // A missing character or active skill logs and leaves the button unconfigured.
            if (chara == null)
            {
                Debug.LogError("chara is null");
                return;
            }

			if (chara.activeSkill == null || chara.activeSkill.info == null)
			{
				Debug.LogWarning("chara.activeSkill or info is null");
				return;
			}
			SAButtonContainer container = BattleMainSceneController.GameController.battleUI.SAButtonCtr;
			// The button icon comes from the card master data's image id. The button starts idle,
			// and UpdateActiveSkillCoolTime later switches it to cooldown or ready.
			MasterCardData cardData = Y3.Data.MasterDataStore.GetCardData(chara.cardId);
			Sprite icon = Y3.GameResourceManager.Instance.GetCardIcon(cardData.image_id);
			container.Setup(index,icon , chara.cardId, chara.attributeType, chara.activeSkill.info.cost, chara.deckOrder);
			container.OnIdel(index);
		}

		public void ShowTeamSwitchIcon(bool flg)
		{
			
			// Toggles the child named "TeamSwitchIcon" under the status canvas. If that child is
			// missing, this throws.
			this.StatusCanvas.transform.FindChild("TeamSwitchIcon").gameObject.SetActive(flg);
			
		}
    }
}
