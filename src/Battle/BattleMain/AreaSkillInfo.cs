/*
 * Builds an area skill from master data at a given level: one skill part whose attack value is
 * scaled by level, plus its name, prefab name and area type. If the master record is missing, it
 * logs an error, shows an error dialog and returns null.
 */
using UnityEngine;
using UniRx;
using Y3.Data;	// master data

#region スキルデータ管理クラス
//********************************************************************************
// スキルデータ管理クラス
//********************************************************************************
namespace Battle.BattleMain
{
public class AreaSkillInfo
{
		private const int SKILL_MAX_LEVEL = 20;

		public AreaSkillInfo(){

			this.name = null;
			// A default part keeps part non-null until Create replaces it.
			this.part = new SkillPartInfo();
		}

		#region プロパティ
		//********************************************************************************
		// プロパティ
		//********************************************************************************
		public int areaSkillId		{ get; private set; }
		public int skillLevel		{ get; private set; }
		public string name			{ get; private set; }

		public AreaType areaType	{ get; private set; }
		public SkillPartInfo part	{ get; private set; }
		public string prefabName	{ get; private set; }
		#endregion プロパティ

		#region スキルエリアデータ
		//********************************************************************************
		// スキルエリアデータ
		//********************************************************************************
		public enum AreaType
		{
			NONE,
			LEFT,
			CENTER,
			RIGHT,
		}
		#endregion スキルエリアデータ

		#region インスタンス生成
		//********************************************************************************
		// インスタンス生成
		//********************************************************************************
		public static AreaSkillInfo Create(int areaSkillId, int skillLevel)
		{
			return CreateAreaSkillInfo( areaSkillId, skillLevel );
		}

		private static AreaSkillInfo CreateAreaSkillInfo(int areaSkillId, int skillLevel)
		{
			var areaSkill = MasterDataStore.GetAreaSkillData( areaSkillId );
			if (areaSkill == null)
			{
				UnityEngine.Debug.LogError( "Get Master AreaSkill Error. SkillId:" + areaSkillId );
				BattleMainSceneController.GameController.battleUI.errorDialog.Show ("ERROR", "Get Master AreaSkill Error:" + areaSkillId );
				return null;
			}

			{
				var skill = new AreaSkillInfo( );
				skill.areaSkillId = areaSkillId;
				skill.skillLevel = skillLevel;
				skill.name = areaSkill.name;
				skill.prefabName = areaSkill.prefab_name;
				// Enum.ToObject does not check range, so a master area_type outside 0 to 3 gives
				// an unnamed AreaType value rather than an exception.
				skill.areaType = (AreaType)System.Enum.ToObject(typeof(AreaType),areaSkill.area_type );
				//個別にスキルパートを作る
				float attack = areaSkill.part_min + (areaSkill.part_max - areaSkill.part_min) * ((skillLevel - 1) / ((float)SKILL_MAX_LEVEL - 1.0f));
				skill.part = SkillPartInfo.CreateSkillPartInfo(areaSkill.part, attack);
				return skill;
			}
		}

		#endregion インスタンス生成
}
}
#endregion スキルデータ管理クラス
