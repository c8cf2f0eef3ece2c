/*
 * Builds a battle passive skill from master data, looked up by id. Create copies the skill's
 * display, cutin and trigger fields, then scales each part's value by skill level before adding
 * the part. If the lookup fails, it shows an error dialog, logs a warning and returns null, so
 * callers must handle null.
 */
using System.Collections.Generic;
namespace Battle.BattleMain
{
	public class PassiveSkillInfo
	{
		private const int SKILL_MAX_LEVEL = 20;
		public PassiveSkillInfo.PassiveTrigerType triggerType;
		public float triggerPar;
		public float triggerValue;
		public int passiveSkillId
		{
			get;
			private set;
		}
		public int skillLevel
		{
			get;
			private set;
		}
		public bool isLeaderSkill
		{
			get;
			private set;
		}
		public string name
		{
			get;
			private set;
		}
		public List<SkillPartInfo> parts
		{
			get;
			private set;
		}
		public string prefabName
		{
			get;
			private set;
		}
		public int cutinType
		{
			get;
			private set;
		}
		public long masterId
		{
			get;
			private set;
		}
		public PassiveSkillInfo()
		{
			this.name = null;
			this.parts = new List<SkillPartInfo>();
		}
		public static PassiveSkillInfo Create(int passiveSkillId, int skillLevel, bool isLeader = false, long mId = 0L)
		{
			return PassiveSkillInfo.CreatePassiveSkillInfo(passiveSkillId, skillLevel, isLeader, mId);
		}
		private static PassiveSkillInfo CreatePassiveSkillInfo(int skillId, int skillLevel, bool isLeader, long mId)
		{
			Y3.Data.MasterPassiveSkillData passiveSkillData = Y3.Data.MasterDataStore.GetPassiveSkillData((long)skillId);
			if (passiveSkillData == null)
			{
				BattleMainSceneController.GameController.battleUI.errorDialog.Show("ERROR", "Get Master PassiveSkill Error. SkillId:" + skillId);
				UnityEngine.Debug.LogWarning("Get Master PassiveSkill Error. SkillId:" + skillId);
				return null;
			}
			PassiveSkillInfo passiveSkillInfo = new PassiveSkillInfo();
			passiveSkillInfo.masterId = mId;
			passiveSkillInfo.passiveSkillId = skillId;
			passiveSkillInfo.skillLevel = skillLevel;
			passiveSkillInfo.isLeaderSkill = isLeader;
			passiveSkillInfo.name = passiveSkillData.ReplaceInfo(passiveSkillData.name, skillLevel);
			passiveSkillInfo.prefabName = passiveSkillData.prefab_name;
			passiveSkillInfo.cutinType = passiveSkillData.cutin_type;
            // Enum.ToObject does not check the value, so a trigger number with no listed member
            // becomes an undefined enum value instead of throwing.
            passiveSkillInfo.triggerType = (PassiveSkillInfo.PassiveTrigerType)(System.Enum.ToObject(typeof(PassiveSkillInfo.PassiveTrigerType), passiveSkillData.triger_type));
			passiveSkillInfo.triggerPar = passiveSkillData.triger_par;
			passiveSkillInfo.triggerValue = passiveSkillData.triger_value;
			using (List<Y3.Data.SkillPartSet>.Enumerator enumerator = passiveSkillData.partIds.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					Y3.Data.SkillPartSet current = enumerator.Current;
					// Linear step from min at level 1 to max at level 20 (19 is the level span).
					// For example, min 10, max 30 and level 11 give 10 + 20 * 10/19 ≈ 20.53.
					// Levels outside 1–20 are not clamped, so they go past the range.
					float num = current.min + (current.max - current.min) * ((float)(skillLevel - 1) / 19f);
					SkillPartInfo skillPartInfo = SkillPartInfo.CreateSkillPartInfo(current.part, num);
					// Parts that fail to build are skipped, so parts can hold fewer entries than
					// partIds.
					if (skillPartInfo != null)
					{
						passiveSkillInfo.parts.Add(skillPartInfo);
					}
				}
			}
			return passiveSkillInfo;
		}
		/// <summary>
		/// Member order fixes the numeric values that master data is cast into, starting with NONE
		/// = 0.
		/// </summary>
		public enum PassiveTrigerType
		{
			NONE,
			ALWAYS,
			CRITICAL,
			ZONE,
			ATTACK,
			DEFFENS,
			DESTROY,
			LEVELUP,
			BATTLE_AREA,
			HP_PAR,
			STATUS_CHANGE,
			ACTIVE_SKILL,
			CRITICAL_DAMAGE,
			REACH_TARGET_LEVEL
		}
	}
}
