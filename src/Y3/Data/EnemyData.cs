/*
 * Serializable description of one enemy: identity and image scale, experience rewards, movement
 * and lc_ control settings, combat stats matching those in CardBaseInfo, item drop, boss flag,
 * display options, and its active and passive skills. The integer codes for movement and lc_
 * behaviour are listed in their own field comments.
 */
using UnityEngine;
using System;
using Battle.BattleMain;
using Y3;
using Y3.Utils;

namespace Y3.Data
{
    [Serializable]
    public class EnemyData
    {
        /**ユニークID*/
        public string id;

        /**敵タイプ*/
        public int enemy_type;

        /**画像倍率*/
        public float image_scale;

        /**付与経験値*/
        public int exp;

        /**一撃付与経験値*/
        public int exp_per_attack;

        /**敵体格Type*/
        public int size_type;

        /**MoveType. 0:移動無し 1:移動して停止 2:歩き続けて攻撃*/
        public int move_type;

        /**MoveTypeがNoneの場合に出現位置を変更する時のX座標*/
        public float move_to_x;

        /**Waveの出現時に制御されているDeckCardとバーガールに対するアクション開始までの待ち時間*/
        public float wait_time;

        /**Wave出現時からの制御時間*/
        public float move_time;

        /**0:無効 1:移動先の座標に達するまで移動を行う 2:移動先の座標までの距離を保ち続ける 3:1と同じだが、到達時に1秒間移動する速度が半分になる 4:攻撃後は復帰しない*/
        public int lc_move_type;

        /**0:登場時 1:画面中央まで突破したとき (動的なWaveで登場させる時を想定)*/
        public int lc_trigger_type;

        /**発動回数*/
        public int lc_max_count;

        /**複数行動不能にした場合の発動間隔*/
        public float lc_interval;

        /*サイズ*/
        public float radius;

        /*攻撃力*/
        public int attack;

        /*HP*/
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

        /*ノックバック*/
        public float footing_point;

        /*クリティカル*/
        public float critical_point;

        /*バトルアイテムドロップ率*/
	public float battle_item_drop_rate;

        /**ドロップBattleItemId*/
        public int battle_item_id;

	/**ボスかどうか*/
	public bool notice;

        public string name;

        public bool vertex;

        public int attack_effect_size;

        /// <summary>
        /// A plain integer here, whereas CardBaseInfo uses the AttackType enum.
        /// </summary>
        public int attack_type;

        public int hp_gauge_type;

        /**被弾エフェクトの高さ*/
        public float hit_effect_height;

        /// <summary>
        /// Uses the same ActiveSkill type as cards, so each entry carries its own selection weight
        /// and cooldown.
        /// </summary>
        public ActiveSkill[] active_skills;

        /**スキル使用開始からの待ち時間 (0の時は何も考えない)*/
        public float as_first_interval;

        /// <summary>
        /// The same id-and-level PassiveSkill entries that cards carry.
        /// </summary>
        public PassiveSkill[] passive_skills;

        public override string ToString()
        {
            return ConvertUtil.DumpObject(this);
        }
    }
}
