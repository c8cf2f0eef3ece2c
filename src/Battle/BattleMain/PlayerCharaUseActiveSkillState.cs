/*
 * Active-skill cut-in state. Entering stops battle time, and for cut-in types 1 and 2 it plays the
 * cut-in view and the card's skill voice. Any other type reverts at once to the previous state.
 * The view calls AnimeEnd when the cut-in finishes, and that reverts half a second later. Exit
 * pays the skill cost, activates the skill, checks abilities, sets the cooldown end and restarts
 * battle time.
 */
using UnityEngine;
using DG.Tweening;
using System;
using Y3.Data;
using UniRx;

namespace Battle.BattleMain
{
	public class PlayerCharaUseActiveSkillState : BattleObjectState<PlayerChara>
	{
		private float time
		{
			get;
			set;
		}

		private GameObject effect
		{
			get;
			set;
		}

		PlayerChara chara;


		public override void Enter (PlayerChara entity)
		{
			base.Enter(entity);
			GameTime.IsStopped = true;
			// Stored because AnimeEnd gets no entity argument but needs the character to revert
			// its state machine.
			chara = entity;

			Debug.Log ("Active Skill Enter:skillId=" + entity.activeSkill.info.skillId+" cutinType="+entity.activeSkill.info.cutinType);
			switch (entity.activeSkill.info.cutinType)
			{
				case 1 :
					effect = entity.view.ActiveSkill (entity,AnimeEnd);

					Y3.Data.MasterCardData cardData = Y3.Data.MasterDataStore.GetCardData (entity.cardId);
					// The voice is skipped when the card has no master data or its voice id is
					// empty.
					if (cardData != null && !string.IsNullOrEmpty (cardData.active_skill_voice_id)) {
						BattleUtil.PlayVoice (cardData.active_skill_voice_id, false);
					}
					break;
				case 2 :
					effect = entity.view.ActiveSkill (entity,AnimeEnd);

					Y3.Data.MasterCardData cardData2 = Y3.Data.MasterDataStore.GetCardData (entity.cardId);
					if (cardData2 != null && !string.IsNullOrEmpty (cardData2.active_skill_voice_id)) {
						BattleUtil.PlayVoice (cardData2.active_skill_voice_id, false);
					}
					break;

				default:
					chara.Fsm.RevertToPreviousState();
					break;
			}
		}

		void AnimeEnd ()
		{
			Observable.Timer ( TimeSpan.FromSeconds( 0.5 )  ).Subscribe
			(_ => {
				chara.Fsm.RevertToPreviousState ();
			});
		}



		public override void Execute (PlayerChara entity)
		{
		}

		public override void ExecuteInStopped (PlayerChara entity)
		{
		}


		public override void Exit (PlayerChara entity)
		{
			base.Exit(entity);
			// 行動力を消費
			entity.Pair.AddSkillPoint(-entity.activeSkill.info.cost);

			//スキルを発動する
			entity.activeSkill.Activate( entity );
			//アビリティの条件判定を行う
			entity.AbilityCheck( PassiveSkillInfo.PassiveTrigerType.ACTIVE_SKILL );
			//クールタイム時間算出
			float downCoolTime = 0;
			if(entity.Pair.StatusMgr.IsAilStatusExist(AilmentType.COOL_TIME_UP))
			{
				downCoolTime = entity.Pair.StatusMgr.GetAilmentStatus(AilmentType.COOL_TIME_UP);
			}
			// Cooldown is cut by the COOL_TIME_UP ailment value and floored at zero: cool time 10
			// with a cut of 3 gives 7, and a cut of 12 gives 0.
			float coolTime = (entity.activeSkill.info.coolTime - downCoolTime) >= 0 ? entity.activeSkill.info.coolTime - downCoolTime : 0;
			entity.ActiveSkillCoolEndTime = GameTime.BattleTime + coolTime;
			GameTime.IsStopped = false;
		}


		#region メッセージ処理関数
		public override bool OnMessage (PlayerChara entity, BattleObjectTelegram telegram)
		{
			var msgType = telegram.msgType;
			switch (msgType)
			{
				// 　アクティブスキルの使用を要求
				case TelegramType.PlayerCharaUseActiveSkill:
					// A repeated activation request is consumed and ignored while the skill runs.
					return true;
			}

			return false;
		}
		#endregion
	}
}
