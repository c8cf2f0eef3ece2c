using UnityEngine;

namespace Battle.BattleMain {
	/// <summary>
	/// Battleuに書いてある内容を実装.
	/// </summary>
	public class EnemyNoActionState : BattleObjectState<Enemy>{

//========================================
//
//  コンストラクタ.

		/// <summary>
		/// Initializes a new instance of the <see cref="Battle.BattleMain.EnemyNoActionState"/> class.
		/// </summary>
		public EnemyNoActionState() {


		}

//========================================
//
//  BattleObjectState<Enemy>から継承したメソッド.

		/// <summary>
		/// On enter.
		/// </summary>
		public override void Enter (Enemy entity) {
        }

		/// <summary>
		/// Execute this instance.
		/// </summary>
		public override void Execute(Enemy entity) {
        }

		/// <summary>
		/// On message.
		/// </summary>
		public override bool OnMessage(Enemy entity, BattleObjectTelegram telegram) {
			//持っておくだけ
			return true;
		}
	}
}
