/*
 * Keeps an enemy firing its active skill at a nearby player pair. Each Execute waits out stun, and
 * goes back to EnemyThinkState when the stored target is null or on another line, or when
 * SearchPlayer finds no pair. Otherwise the nearest pair found becomes the new target and the
 * skill is triggered; this state does not call Attack.
 */
using UnityEngine;

namespace Battle.BattleMain {
	/// <summary>
	/// Battleuに書いてある内容を実装.
	/// </summary>
	public class EnemyWithinRangeState : BattleObjectState<Enemy>{
	//========================================
	//
	//  プロパティ.

		private PlayerPair Target {get;set;} //攻撃するPair

	//========================================
	//
	//  コンストラクタ.

		/// <summary>
		/// Initializes a new instance of the <see cref="Battle.BattleMain.EnemyWithinRangeState"/> class.
		/// </summary>
        public EnemyWithinRangeState(PlayerPair target) {
			Target = target;
		}

	//========================================
	//
	//  BattleObjectState<Enemy>から継承したメソッド.

		/// <summary>
		/// Execute this instance.
		/// </summary>
		public override void Execute(Enemy entity) {
            if (entity.StatusMgr.IsAilStatusExist(AilmentType.STAN)) {
                entity.ActiveSkillCancell();
                return;
            }
            if (Target == null) {
                entity.Fsm.ChangeState(new EnemyThinkState());
				return;
			}
			if (!entity.isInSameLine(Target)) {
				//別ラインに移動している
                entity.Fsm.ChangeState(new EnemyThinkState());
				return;
			}

			//自分の近くのペア
			PlayerPair pair = entity.SearchPlayer();
			if (pair == null) {
                entity.Fsm.ChangeState(new EnemyThinkState());
				return;
			}
			// The newest pair replaces Target, so the next frame's same-line check applies to it.
			Target = pair;
            entity.ActiveSkill();
		}
	}
}
