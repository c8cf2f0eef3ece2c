/*
 * Drives an enemy that strikes back at one player pair. Each Execute checks, in order, stun,
 * whether the target is alive, whether it is on the same line, whether it is within either search
 * area, and whether a counter remains. If any check fails, the enemy returns to EnemyThinkState.
 * Otherwise it uses up one counter, attacks the pair's front character and fires its active skill.
 */
using UnityEngine;

namespace Battle.BattleMain {
	/// <summary>
	/// Battleuに書いてある内容を実装.
	/// </summary>
	public class EnemyCounterState : BattleObjectState<Enemy>{
	//========================================
	//
	//  プロパティ.

		private PlayerPair Target {get;set;} //攻撃するPair
		/// <summary>
		/// Starting at 1, the first Execute that passes every check drops this to 0 and attacks,
		/// and the next one switches to EnemyThinkState, so each instance counters once.
		/// </summary>
		private int counterCount = 1;//反撃回数.攻撃→アクティブスキル発動→Think

	//========================================
	//
	//  コンストラクタ.

		/// <summary>
		/// Initializes a new instance of the <see cref="Battle.BattleMain.EnemyCounterState"/> class.
		/// </summary>
		public EnemyCounterState(PlayerPair target) {
			Target = target;
		}

	//========================================
	//
	//  BattleObjectState<Enemy>から継承したメソッド.

		/// <summary>
		/// Execute this instance.
		/// </summary>
		public override void Execute(Enemy entity) {
            // A stunned enemy only cancels its skill and stays here without using up the counter,
            // so it can still counter once the stun ends if the target remains valid.
            if (entity.StatusMgr.IsAilStatusExist(AilmentType.STAN)) {
                entity.ActiveSkillCancell();
                return;
            }
            if (Target == null || Target.CurrentHp <= 0) {
				//ペアが死んでいる
                entity.Fsm.ChangeState(new EnemyThinkState());
				return;
			}
			if (!entity.isInSameLine(Target)) {
				//別ラインに移動している
                entity.Fsm.ChangeState(new EnemyThinkState());
				return;
			}
			// The target is dropped only when it is outside both the search area and the attack
			// area; being inside either one is enough to keep countering.
			if (!entity.IsSearchArea(Target) && !entity.IsSearchAttackArea(Target)) {
				//索敵範囲外
                entity.Fsm.ChangeState(new EnemyThinkState());
				return;
			}
			if (counterCount <= 0) {
				//反撃処理は終了
                entity.Fsm.ChangeState(new EnemyThinkState());
				return;
			}
			// The counter is decremented before attacking, so the limit still holds if the attack
			// or skill changes state.
			counterCount--;
            entity.Attack(Target.CharaFront);
            entity.ActiveSkill();
		}
	}
}
