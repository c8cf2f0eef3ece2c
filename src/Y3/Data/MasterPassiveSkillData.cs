/*
 * Maps passive skill rows from skills.db and turns their templated detail text into display
 * strings. Each skill has four parts, each made of a part id, a min and a max. partIds returns
 * only parts with a positive id. ReplaceInfo scales all four parts by skill level through
 * LogicUtil.CalcValuePassiveSkill, using a level cap of 20. ReplaceParamedPlacement then fills
 * each bracketed tag. The pipe-separated words in a tag pick a value and apply operations from
 * left to right.
 */
using System.Collections.Generic;
using System.Linq;
using DRAVILOR.Data;

namespace Y3.Data
{
    using SQLite4Unity3d;
    using System.Text.RegularExpressions;
    using Y3.Utils;

    /// <summary>
    /// Plain holder for one part id with its min and max values.
    /// </summary>
    public class SkillPartSet
    {
        public long part;
        public float min;
        public float max;

        public SkillPartSet(long p, float val1, float val2)
        {
            this.part = p;
            this.min = val1;
            this.max = val2;
        }
    }

    [SQLRegistery("skills.db"), SQLite4Unity3d.Table ("passive_skill")]
    public class MasterPassiveSkillData : BaseMasterData
    {
        /// <summary>
        /// This is the fixed level cap that level_max returns and that ReplaceInfo passes to
        /// CalcValuePassiveSkill.
        /// </summary>
        private int _level_max = 20;
        private const string Part1 = "[part_1_value]";
        private const string Part2 = "[part_2_value]";
        private const string Part3 = "[part_3_value]";
        private const string Part4 = "[part_4_value]";

        public string name { get; set; }

        public string detail { get; set; }

        public int triger_type { get; set; }
        public float triger_par { get; set; }
        public float triger_value { get; set; }
        public string prefab_name { get; set; }
        public int cutin_type { get; set; }

        public long part_1 { get; set; }
        public float part_1_min { get; set; }
        public float part_1_max { get; set; }
        public long part_2 { get; set; }
        public float part_2_min { get; set; }
        public float part_2_max { get; set; }
        public long part_3 { get; set; }
        public float part_3_min { get; set; }
        public float part_3_max { get; set; }
        public long part_4 { get; set; }
        public float part_4_min { get; set; }
        public float part_4_max { get; set; }

        public int level_max { get { return this._level_max; } }

        /// <summary>
        /// Builds a new list on every read and drops parts whose id is zero or negative. For
        /// example, part ids 12, 0, 7, 0 yield two entries, 12 then 7.
        /// </summary>
        public List<SkillPartSet> partIds
        {
            get
            {
                List<SkillPartSet> allParts = new List<SkillPartSet>();
                allParts.Add(new SkillPartSet(part_1, part_1_min, part_1_max));
                allParts.Add(new SkillPartSet(part_2, part_2_min, part_2_max));
                allParts.Add(new SkillPartSet(part_3, part_3_min, part_3_max));
                allParts.Add(new SkillPartSet(part_4, part_4_min, part_4_max));

                return (from x in allParts where x.part > 0 select x).ToList<SkillPartSet>();
            }
        }

        public override string ToString()
        {
            return string.Format("id:{0},name:{1},detail{2}", id, name, detail);
        }

        /// <summary>
        /// Unlike partIds, this keeps all four parts, so values 0–3 always line up with part_1 to
        /// part_4 even when some parts are empty.
        /// </summary>
        public string ReplaceInfo(string info, int skillLevel = 1)
        {
            List<SkillPartSet> allParts = new List<SkillPartSet>();
            allParts.Add(new SkillPartSet(part_1, part_1_min, part_1_max));
            allParts.Add(new SkillPartSet(part_2, part_2_min, part_2_max));
            allParts.Add(new SkillPartSet(part_3, part_3_min, part_3_max));
            allParts.Add(new SkillPartSet(part_4, part_4_min, part_4_max));
            List<SkillPartSet> pList = allParts;
            // Only indices 0–3 are filled. Text passed to ReplaceInfo may use only part_1_value to
            // part_4_value; part_5_value, cost or cool_time would index past this array and throw.
            float[] varList = new float[] { LogicUtil.CalcValuePassiveSkill(skillLevel, level_max, pList[0].min, pList[0].max),
                                            LogicUtil.CalcValuePassiveSkill(skillLevel, level_max, pList[1].min, pList[1].max),
                                            LogicUtil.CalcValuePassiveSkill(skillLevel, level_max, pList[2].min, pList[2].max),
                                            LogicUtil.CalcValuePassiveSkill(skillLevel, level_max, pList[3].min, pList[3].max) };
            info = ReplaceParamedPlacement(info, varList);
            return info;
        }

        /// <summary>
        /// 数値を複数埋め込む[part_?_value]
        /// []の中に命令を複数連結でいれるとそれぞれが命令として適用される
        /// </summary>
        /// <param name="paramList"> part_1_value～part_5_value:[0]～[4],cost:[5],cool_time:[6]</param>
        public static string ReplaceParamedPlacement(string sourceString, float[] paramList)
        {
            // Null text returns an empty string instead of throwing.
            if (sourceString == null) return string.Empty;

            string outputString = sourceString;
            // The lazy match makes each tag end at its first ']', so "[a][b]" yields two tags
            // rather than one.
            MatchCollection matches = Regex.Matches(sourceString, @"\[(.+?)\]");
            foreach(Match m in matches)
            {
                // All words act on one running value, so order matters. With 2.5 as part 1,
                // "[part_1_value|mul10|plus1]" gives 26, while "[plus1|part_1_value|mul10]" gives
                // 25 because the value word overwrites the earlier plus1.
                string[] split = m.Groups[1].Value.Split('|');
                bool hit = false;
                // The value starts at 1, so a tag made only of operations still resolves; for
                // example, "[mul10]" becomes 10.
                float val = 1;
                foreach(string elm in split)
                {
                    // Unknown words are skipped; they neither set hit nor change val.
                    switch(elm)
                    {
                        case "part_1_value": 
                            val = paramList[0];
                            hit = true;
                            break;
                        case "part_2_value": 
                            val = paramList[1];
                            hit = true;
                            break;
                        case "part_3_value": 
                            val = paramList[2];
                            hit = true;
                            break;
                        case "part_4_value": 
                            val = paramList[3];
                            hit = true;
                            break;
                        case "part_5_value": 
                            val = paramList[4];
                            hit = true;
                            break;
                        case "cost": 
                            val = paramList[5]; 
                            hit = true;
                            break;
                        case "cool_time": 
                            val = paramList[6];
                            hit = true;
                            break;
                        case "minus1":
                            val--;
                            hit = true;
                            break;
                        case "minus":
                            val *= -1;
                            hit = true;
                            break;
                        case "plus1":
                            val++;
                            hit = true;
                            break;
                        case "div10":
                            val /= 10;
                            hit = true;
                            break;
                        case "div100":
                            val /= 100;
                            hit = true;
                            break;
                        case "mul10":
                            val *= 10;
                            hit = true;
                            break;
                        case "mul100":
                            val *= 100;
                            hit = true;
                            break;
                        case "inv":
                            // Zero or negative values become 1 instead of being divided; for
                            // example, 4 becomes 0.25 and -2 becomes 1.
                            val = val <= 0f ? 1f : (1f / val);
                            hit = true;
                            break;
                        case "round":
                            // Math.Round on a double rounds halves to even by default, so 2.5
                            // becomes 2 and 3.5 becomes 4.
                            val = (float)System.Math.Round((double)val, 0);
                            hit = true;
                            break;
                        case "ceil":
                            val = (float)System.Math.Ceiling((double)val);
                            hit = true;
                            break;
                        case "floor":
                            val = (float)System.Math.Floor((double)val);
                            hit = true;
                            break;
                        case "percent":
                            // percent scales the same way as mul100.
                            val *= 100;
                            hit = true;
                            break;
                        case "abs":
                            val = System.Math.Abs(val);
                            hit = true;
                            break;
                    }
                }

                // A bracket with no recognised word is left in the text as it is.
                if(hit)
                {
                    // A positive fraction keeps one decimal (12.34 shows as 12.3) and a whole
                    // number keeps none. A negative fraction has a negative remainder, so -1.5
                    // takes the zero-decimal branch and shows as -2. ToString uses the current
                    // culture's number format.
                    float decimalVal = val % 1;
                    string status = System.Math.Round(val, (decimalVal > 0f ? 1 : 0)).ToString();
                    // Replace fills every occurrence of identical tag text on the first match, so
                    // later matches of that tag find nothing left to replace.
                    outputString = outputString.Replace(m.Value, status);
                }
            }

            return outputString;
        }
    }
}
