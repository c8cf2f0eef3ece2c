/*
 * Base combat stats of a player card: element, character type, size, attack, hp, reach, pace,
 * speed, defence, evasion, hit and critical rates, knockback, a cross-line attack flag, master id
 * and attack motion. BattleCardData and SupporterCardData both hold it through their base_info
 * field.
 */
using UnityEngine;
using Battle.BattleMain;
using Y3;
using Y3.Utils;

namespace Y3.Data
{
    public class CardBaseInfo
    {
        /*属性*/
        public AttributeType element;

        /*キャラタイプ*/
        public PlayerCharaType character_type;

        /*サイズ*/
        public float radius;

        /*攻撃力*/
        public int attack;

        /*体力*/
        public int hp;

        /*攻撃範囲*/
        public float attack_radius;

        /*攻撃するペース（攻撃速度）小さい方が殴る*/
        public float attack_pace;

        /*移動速度*/
        public float move_speed;

        /*防御力*/
        public int defense;

        /*回避率*/
        public float avoid_rate;

        /*命中率*/
        public float hit_rate;

        /*クリティカル率*/
        public float critical_point;

        /*ノックバック*/
        public float footing_point;

        /*異なる列にいる敵にも攻撃する*/
        public bool different_line_attack;

        /*master_id*/
        public long master_id;

        /*攻撃モーション*/
        public AttackType attack_type;

        public override string ToString()
        {
            return ConvertUtil.DumpObject(this);
        }
    }
}
