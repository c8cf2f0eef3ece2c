/*
 * Builds the battle copy of an active skill from master data at a given level. Create looks up the
 * master record and copies its display, cost and cool-time fields. It scales each part's attack
 * value between that part's min and max by level and copies the sound-effect list. If the master
 * record is missing, it shows an error dialog, logs an error and returns null.
 */
using System.Collections.Generic;
using UniRx;
using Y3.Data;	// master data

#region スキルデータ管理クラス
//********************************************************************************
// スキルデータ管理クラス
//********************************************************************************

namespace Battle.BattleMain
{
	public class ActiveSkillInfo
	{
		private const int SKILL_MAX_LEVEL	= 20;

		public ActiveSkillInfo()
		{
			// Cost stays at float.MaxValue unless Create fills it from master data.
			this.cost = float.MaxValue;
			this.name = null;
			this.parts = new List<SkillPartInfo>();

			this.skillSe = new List<Y3.Data.SkillSeSet>();
		}

		#region プロパティ
		//********************************************************************************
		// プロパティ
		//********************************************************************************
		public int skillId { get; private set; }
		public int skillLevel { get; private set; }
		public string prefabName { get; private set; }
		public float prefabScall { get; private set; }
		public int cutinType { get; private set; }
		public float prefabMoveX { get; private set; }
		public int skillType { get; private set; }
		public float cost { get; private set; }	
		public string name { get; private set; }
		public string detail { get; private set; }
		public int type { get; private set; }
		public float coolTime { get; private set; }
		public string iconName { get; private set; }

		public List<SkillPartInfo> parts { get; private set; }
		public List<Y3.Data.SkillSeSet> skillSe { get; private set; }
		#endregion プロパティ

		#region インスタンス生成
		//********************************************************************************
		// インスタンス生成
		//********************************************************************************
		public static ActiveSkillInfo Create(int skillId, int skillLevel)
		{
			return CreateActiveSkillInfo(skillId, skillLevel);
		}

		private static ActiveSkillInfo CreateActiveSkillInfo(int skillId, int skillLevel)
		{
			//スキルマスターの取得
			var masterActiveSkillData = MasterDataStore.GetActiveSkillData(skillId);
			if (masterActiveSkillData == null) 
			{
				BattleMainSceneController.GameController.battleUI.errorDialog.Show("ERROR", "Error Get Skill Active Master:=" + skillId);
				UnityEngine.Debug.LogError("Get Master Active Skill is null:" + skillId);
				return null;
			}

			//スキルリストの作成
			var skill = new ActiveSkillInfo();
			skill.skillId = skillId;
			skill.skillLevel = skillLevel;
			skill.cost = masterActiveSkillData.cost;
			// Name and detail are the master text after ReplaceInfo with the skill level.
			skill.name = masterActiveSkillData.ReplaceInfo (masterActiveSkillData.name, skillLevel);
			skill.detail = masterActiveSkillData.ReplaceInfo (masterActiveSkillData.detail, skillLevel);
			skill.iconName = masterActiveSkillData.icon_name;
			skill.prefabName = masterActiveSkillData.prefab_name;
			skill.prefabScall = masterActiveSkillData.prefab_scall;
			skill.cutinType = masterActiveSkillData.cutin_type;
			skill.prefabMoveX = masterActiveSkillData.prefab_move_x;
			skill.skillType = masterActiveSkillData.skill_type;
			skill.coolTime = masterActiveSkillData.cool_time;

			//アクティブスキルのスキルパート
			foreach (var partSet in masterActiveSkillData.partIds)
			{
				// Linear interpolation over levels 1 to 20. Example: min 10 and max 48 at level 11
				// give 10 + 38 × 10 / 19 = 30. Level 1 gives min, level 20 gives max, and higher
				// levels go past max.
				float attackoOne = partSet.min + (partSet.max - partSet.min) * ((skillLevel - 1) / ((float)SKILL_MAX_LEVEL - 1.0f));
				//個別にスキルパートを作る
				var partInfo = SkillPartInfo.CreateSkillPartInfo (partSet.part, attackoOne);
				// Parts for which CreateSkillPartInfo returns null are left out, so parts can be
				// shorter than the master part list.
				if (partInfo != null) 
				{
					skill.parts.Add(partInfo);
				} 
			}

			foreach (var skillSe in masterActiveSkillData.skillSe) {
				skill.skillSe.Add (skillSe);
			}
			return skill;
		}
		#endregion インスタンス生成

	}

	#endregion スキルデータ管理クラス
}
