/*
 * Maps skill_part rows from skills.db, covering each part's type, attribute, targeting, buff
 * settings, value, hit range, area geometry and effect ids. GetStatusIconNo chooses an icon number
 * from part_type, buff_status and the sign of a passed-in value. SkillSeSet pairs an se_name with
 * an se_delay.
 */
using SQLite4Unity3d;
using Y3.Utils;
using DRAVILOR.Data;
using Battle.BattleMain;

namespace Y3.Data
{
    public class SkillSeSet
    {
        public SkillSeSet(string se_name, float se_delay)
        {
            this.se_name = se_name;
            this.se_delay = se_delay;
        }

        public string se_name { get; set; }
        public float se_delay { get; set; }
    }

    [SQLRegistery("skills.db"), SQLite4Unity3d.Table ("skill_part")]
    public class MasterSkillPartData : BaseMasterData
    {
        public MasterSkillPartData () : base () { }
        public string name { get; set; }
        public int part_type { get; set; }
        public int attribute { get; set; }
        public int add_sp_attribute { get; set; }
        public float add_sp_value { get; set; }
        public int attack_type { get; set; }
        public int area_type { get; set; }
        public int target_side { get; set; }
        public int buff_type { get; set; }
        public int buff_status { get; set; }
        public int value_type { get; set; }
        public float value { get; set; }
        public int hit_min { get; set; }
        public int hit_max { get; set; }
        public float width { get; set; }
        public float height { get; set; }
        public float angle { get; set; }
        public float move_x { get; set; }
        public int bg_effect { get; set; }
        public float effect_time { get; set; }
        public int zoon_id { get; set; }
        public int area_id { get; set; }

        public override string ToString()
        {
            return string.Format("id:{0},name:{1}", id, name);
        }

        /// <summary>
        /// The value parameter shadows the value property, so the caller's number decides the sign.
        /// Non-buff parts and buff_status values other than attack, defense and HP return 0.
        /// Otherwise a positive value gives the odd number and zero or below gives the even one;
        /// for example, a DEFENSE buff with value -5 returns 4.
        /// </summary>
        public int GetStatusIconNo(float value)
        {
            int stateIconNum = 0;

            if(part_type == (int)SkillPartType.BUFF)
            {
                bool isPlus = value > 0f;

                switch(buff_status)
                {
                    case (int)SkillDebuffType.ATTACK:
                        stateIconNum = isPlus ? 1 : 2;
                        break;
                    case (int)SkillDebuffType.DEFENSE:
                        stateIconNum = isPlus ? 3 : 4;
                        break;
                    case (int)SkillDebuffType.HP:
                        stateIconNum = isPlus ? 5 : 6;
                        break;
                }
            }

            return stateIconNum;
        }
    }
}
