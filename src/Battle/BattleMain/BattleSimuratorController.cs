/*
 * Runs a skill playback tool on top of the battle scene controller. On the first GameUpdate it
 * loads master data and fills the dropdown with every active skill's prefab name. After that, each
 * frame it runs the state machine's current state, or the stopped handler while game time is
 * stopped, and then the global state. OnChangeSkill gives the first pair's front character the
 * selected skill, and OnSkillUse sends a ready message followed by a use request.
 */
using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using Y3.Data;

namespace Battle.BattleMain
{
	/// <summary>
	/// バトル シミュレータコントローラ
	/// dev-002 スキル再生機
	/// </summary>
	public class BattleSimuratorController : BattleMainSceneController
	{
		/// <summary>
		/// スキルドロップボックス
		/// </summary>
		public Dropdown activeSkillList;

		/// <summary>
		/// 初期化フラグ
		/// </summary>
		private bool init = false;

		/// <summary>
		/// 更新
		/// </summary>
		public override void GameUpdate()
		{
			if (init == false)
			{
				// 初期化一回目の処理
				activeSkillList.ClearOptions ();

				MasterDataStore.Init ();
				// Options are added in GetActiveSkillData order, so the dropdown value is also an
				// index into that list, which OnChangeSkill relies on.
				activeSkillList.AddOptions(MasterDataStore.GetActiveSkillData().Select(s => s.prefab_name).ToList());
				init = true;
			}

			if (GameTime.IsStopped)
			{
				Fsm.CurrentState.ExecuteInStopped(Fsm.Owner);
				// Returning here also skips the global state for as long as game time is stopped.
				return;
			}
			else
			{
				if (Fsm.CurrentState != null)
				{
					// 何故かこのステートは実行するとおかしなことになるので、実行しないようにした
					if (Fsm.CurrentState.GetType () != typeof(GameControllerOnWaveState)) {
						Fsm.CurrentState.Execute (Fsm.Owner);
					}
					DebugButtonSPMax ();
				}
			}

			if (Fsm.GlobalState != null)
			{
				Fsm.GlobalState.Execute(Fsm.Owner);
			}
		}

		/// <summary>
		/// スキル切り替え
		/// </summary>
		public void OnChangeSkill()
		{
			Debug.LogError ("OnChangeSkill 使われてた？");
			PlayerPair pair = playerManager.Pairs[0];
			MasterActiveSkillData activeSKill = MasterDataStore.GetActiveSkillData () [activeSkillList.value];
			pair.CharaFront.activeSkill = new ActiveSkill (ActiveSkillInfo.Create ((int)activeSKill.id, 1));
		}

		/// <summary>
		/// スキル発動
		/// </summary>
		public void OnSkillUse()
		{
			MessageDispatcher.SendMessage(playerManager.Pairs[0].CharaFront, BattleMainSceneController.GameController, TelegramType.GameControllerSkillReady); // キャラがスキル発動準備完了であることを伝える
			MessageDispatcher.SendMessage(this, this, TelegramType.GameControllerSkillUse); // スキル発動依頼をゲームコントローラに出す
		}
	}
}
