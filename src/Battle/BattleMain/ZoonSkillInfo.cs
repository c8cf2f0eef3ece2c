/*
 * Builds a skill from its master record and a level. It copies the name, prefab and area type,
 * then derives a multiplier for the skill's single part by interpolating between the record's
 * part_min and part_max over levels 1 to 20. It creates that part through SkillPartInfo. Create is
 * the only public entry; a missing record returns null after the error is reported through the
 * battle error dialog.
 */
using UnityEngine;
using Y3.Data;

namespace Battle.BattleMain
{
    public class ZoonSkillInfo
    {
        /// <summary>
        /// スキルレベルの最大値
        /// </summary>
        const int SKILL_MAX_LEVEL = 20;

        public enum AreaType : int
        {
            NONE = 0,
		    FORWARD_COL = 1,
		    CENTER_COL = 2,
		    FORWARD_ONE = 3,
		    CENTER_CIRCLE = 4,
		    LINE_FRONT = 5,
		    AREA_BACK = 6,
		    AREA_FRONT = 7,
        }
        
        /** SkillAreaType */
        public AreaType areaType;
        /// <summary>
        /// ゾォンスキルID
        /// </summary>
        /// <value>The identifier.</value>
        public int zoonSkillId { get; private set; }
        /// <summary>
        /// スキルレベル
        /// </summary>
        /// <value>The level of the skill.</value>
        public int skillLevel { get; private set; }
        /// <summary>
        /// ゾォンスキルの名称
        /// </summary>
        /// <value>The name.</value>
        public string name { get; private set; }
        /// <summary>
        /// スキルパート情報一式
        /// </summary>
        /// <value>The parts.</value>
        public SkillPartInfo part { get; private set; }
        public string prefabName{ get; private set; }

        public ZoonSkillInfo()
        {
            this.name = null;
            this.part = new SkillPartInfo();
        }

        public static ZoonSkillInfo Create(int zoonSkillId, int skillLevel)
        {
            return CreateZoonSkillInfo(zoonSkillId, skillLevel);
        }

        #region Private

        private static ZoonSkillInfo CreateZoonSkillInfo(int zoonSkillId, int skillLevel)
        {
            MasterZoonSkillData data = MasterDataStore.GetZoonSkillData(zoonSkillId);
            
            if(null == data)
            {
                BattleMainSceneController.GameController.battleUI.errorDialog.Show("ERROR", "Error Get Master ZoonSkill Error. zoonSkillId:" + zoonSkillId);
                Debug.LogError("Get Master ZoonSkill Error. zoonSkillId:" + zoonSkillId);
                return null;
            }

            var zoonSkill = new ZoonSkillInfo();
            zoonSkill.zoonSkillId = zoonSkillId;
            zoonSkill.skillLevel = skillLevel;

            zoonSkill.name = data.name;
            zoonSkill.prefabName = data.prefab_name;
            zoonSkill.areaType = (AreaType)System.Enum.ToObject(typeof(AreaType), data.area_type);
            // Level 1 gives part_min and level 20 gives part_max; for example, min 1, max 2 and
            // level 11 give 1 + 1 × 10/19 ≈ 1.53. The division is done in float, and levels
            // outside 1 to 20 extrapolate beyond the range instead of being clamped.
            float value = (data.part_min + ((data.part_max - data.part_min) * ((skillLevel-1) / (float)(SKILL_MAX_LEVEL - 1))));
            // Replaces the empty part set by the constructor; it becomes null if the part's master
            // record is missing, but the skill itself is still returned.
            zoonSkill.part = SkillPartInfo.CreateSkillPartInfo(data.part, value);

            return zoonSkill;
        }

        #endregion
    }
}
