/*
 * Base for a state in a state machine over entity type T. Enter stamps the battle clock and
 * Elapsed measures from that stamp. Execute, ExecuteInStopped, Exit and OnMessage are hooks for
 * subclasses.
 */
using UnityEngine;


namespace Battle.BattleMain {
	public abstract class BattleObjectState<T> {

		// 状態に入った時間
		// ステートマシンの状態更新の順序によっては、実際に入った時間からずれるので注意する
		private float enteredTime;
		
		// Enterが呼ばれた時間を取得
		public float Elapsed {
			get {
				// Enter発火のタイミングにより、 Time.timeが状態に入った時間と完全に一致するとは限らない
				// そのため Time.timeから直接計算してしまうと、 負の値になってしまう可能性がある
				return GameTime.BattleTime - this.enteredTime;
			}
		}
		
		// Stateへ入る前の処理
		public virtual void Enter(T entity) {
			// An override that skips base.Enter leaves the stamp from an earlier entry, or 0, so
			// Elapsed grows from the wrong start.
			this.enteredTime = GameTime.BattleTime;
		}
		
		public abstract void Execute (T entity);
		
		// Stateにいながら戦闘停止中に処理されるIF
		public virtual void ExecuteInStopped(T entity){}
		
		// Stateから抜ける前の処理
		public virtual void Exit(T entity) {}


        /// <summary>
        /// Returns false unless a subclass overrides it.
        /// </summary>
        public virtual bool OnMessage(T entity, BattleObjectTelegram telegram) { return false; }
	}
}
