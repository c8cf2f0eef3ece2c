/*
 * Holds string constants for the battle scene: scene names, paths to prefabs and effect prefabs, a
 * hierarchy object name, and sound and voice cue names. Most prefab paths join a folder prefix
 * constant with a file name at compile time, so editing a prefix moves every path built from it.
 * Because these are const, their values are copied into any code that reads them when that code is
 * compiled. BattleUtil passes the skill area and attack area prefab paths to
 * ResourceController.ResourcesLoad. The private constructor means the class is used only through
 * its constants.
 */
using UnityEngine;

namespace Battle.BattleMain
{
    // リソースファイル
    public class BattleResource
    {
        /// <summary>
        /// Scene names are kept as plain strings. The win and lose outcomes use two different scene
        /// names, so they can be changed independently.
        /// </summary>
        public const string SCENE_BATTLE_RESULT_WIN = "BattleResult";
        public const string SCENE_BATTLE_RESULT_LOSE = "BattleResultLoseDummyScene";
        public const string SCENE_BATTLE = "BattleMainScene";
        public const string SCENE_HOME = "HomeScene";
        /// <summary>
        /// Folder prefixes that the path constants below start with. Each one ends in a slash, so a
        /// file name can be appended directly without adding a separator.
        /// </summary>
        public const string RESOURCES_COMMON_PREFIX = "Battle/BattleMain/";
        public const string RESOURCES_PREFABS_PREFIX = "Prefabs/Battle/BattleMain/";
        public const string RESOURCES_PREFABS_EFFECT_PREFIX = "Effects/Prefabs/";
        /// <summary>
        /// Joined at compile time, so this value is "Prefabs/Battle/BattleMain/PlayerChara". Like
        /// the other paths here, it has no file extension.
        /// </summary>
        public const string PREFAB_PLAYER_CHARA = RESOURCES_PREFABS_PREFIX + "PlayerChara";
        public const string PREFAB_PLAYER_PAIR = RESOURCES_PREFABS_PREFIX + "PlayerPair";
        public const string PREFAB_PLAYER_MOVE_TARGET = RESOURCES_PREFABS_PREFIX + "MoveTarget";
        /// <summary>
        /// Written out in full rather than built from a prefix. It stays the same when
        /// RESOURCES_PREFABS_PREFIX changes.
        /// </summary>
        public const string PREFAB_PLAYER_CHARA_FOCUS = "Animations/BattleTemp/CharaFocus/CharaFocus";
        /// <summary>
        /// Normal and boss enemies use two separate prefab paths, so the choice between them is
        /// made by whichever code reads one of these two constants.
        /// </summary>
        public const string PREFAB_ENEMY_NORMAL = RESOURCES_PREFABS_PREFIX + "Enemy";
        public const string PREFAB_ENEMY_BOSS = RESOURCES_PREFABS_PREFIX + "EnemyBoss";
        public const string PREFAB_BATTLE_ITEM = RESOURCES_PREFABS_PREFIX + "BattleItem";
        public const string PREFAB_DAMAGE = RESOURCES_PREFABS_PREFIX + "DamageCount";
        public const string PREFAB_LONG_ATTACK_PLAYER = RESOURCES_PREFABS_PREFIX + "LongAttackPlayer";
        public const string PREFAB_LONG_ATTACK_ENEMY = RESOURCES_PREFABS_PREFIX + "LongAttackEnemy";
        public const string PREFAB_DRAG_CHARA = RESOURCES_PREFABS_PREFIX + "DragChara";
        /// <summary>
        /// CreateSkillAreaView instantiates this circle prefab and then overwrites its
        /// RectTransform.sizeDelta from the skill part's width. The prefab's own size is therefore
        /// replaced on every use.
        /// </summary>
        public const string PREFAB_SKILL_AREA_CIRCLE = RESOURCES_PREFABS_PREFIX + "SkillAreaCircle";
        /// <summary>
        /// A single rect prefab serves three cases: centred, left and right rectangle skill areas.
        /// CreateSkillAreaView gives each case its own pivot and size after instantiation.
        /// </summary>
        public const string PREFAB_SKILL_AREA_RECT = RESOURCES_PREFABS_PREFIX + "SkillAreaRect";
        /// <summary>
        /// Attack area previews are sized through transform.localScale rather than sizeDelta, and
        /// are parented to the dragged character by CreateAttackAreaView.
        /// </summary>
        public const string PREFAB_ATTACK_AREA_CIRCLE = RESOURCES_PREFABS_PREFIX + "AttackAreaCircle";
        public const string PREFAB_ATTACK_AREA_RECT = RESOURCES_PREFABS_PREFIX + "AttackAreaRect";
        public const string PREFAB_FIELD_LINE = RESOURCES_PREFABS_PREFIX + "FieldLine";
        public const string PREFAB_FIELD_LINE_MARK = RESOURCES_PREFABS_PREFIX + "FieldLineMark";
        //各種パーティクル
        public const string PREFAB_CRITICAL_DEAD = "Animations/BattleTemp/CriticalBonus/CriticalBonus";
        /// <summary>
        /// Effect prefab paths all start with "Effects/Prefabs/". For example, this one resolves to
        /// "Effects/Prefabs/Battle_Common_Death_002".
        /// </summary>
        public const string PREFAB_EFFECT_DEATH_NORMAL = RESOURCES_PREFABS_EFFECT_PREFIX + "Battle_Common_Death_002";
        public const string PREFAB_EFFECT_DEATH_BOSS = RESOURCES_PREFABS_EFFECT_PREFIX + "Battle_Common_Death_003";
        public const string PREFAB_EFFECT_DEATH_NORMAL2 = RESOURCES_PREFABS_EFFECT_PREFIX + "Battle_Common_Death_004";
        /// <summary>
        /// Level up, stage skill and experience effects share the Battle_Common_Unit file series
        /// with the buff, debuff and status effects further down. The file number alone doesn't
        /// show which group a file belongs to.
        /// </summary>
        public const string PREFAB_EFFECT_LEVELUP = RESOURCES_PREFABS_EFFECT_PREFIX + "Battle_Common_Unit_001";
        public const string PREFAB_EFFECT_STAGE_SKILL = RESOURCES_PREFABS_EFFECT_PREFIX + "Battle_Common_Unit_003";
        public const string PREFAB_EFFECT_EXP_GET = RESOURCES_PREFABS_EFFECT_PREFIX + "Battle_Common_Unit_005";
        public const string PREFAB_EFFECT_SKILL1 = RESOURCES_PREFABS_EFFECT_PREFIX + "BATTLE_SKILL_UNIT_001";
        /// <summary>
        /// Hit effects use the Battle_Common_Hit series: single hit 001, double hit 002, good hit
        /// 003 and knockback 004.
        /// </summary>
        public const string PREFAB_EFFECT_SINGLE_HIT = RESOURCES_PREFABS_EFFECT_PREFIX + "Battle_Common_Hit_001";
        public const string PREFAB_EFFECT_DOUBLE_HIT = RESOURCES_PREFABS_EFFECT_PREFIX + "Battle_Common_Hit_002";
        public const string PREFAB_EFFECT_GOOD_HIT = RESOURCES_PREFABS_EFFECT_PREFIX + "Battle_Common_Hit_003";
        public const string PREFAB_EFFECT_KNOCKBACK = RESOURCES_PREFABS_EFFECT_PREFIX + "Battle_Common_Hit_004";
        // 通常スキルエフェクト
        //通常
        public const string PREFAB_EFFECT_NORMAL_ATTACK_YUUNA_YUUKI = RESOURCES_PREFABS_EFFECT_PREFIX + "Battle_Attack_Common_001"; // 結城友奈
        /// <summary>
        /// Each playable character has one normal attack effect path. The file number at the end is
        /// the only thing that ties a character to its effect.
        /// </summary>
        public const string PREFAB_EFFECT_NORMAL_ATTACK_MIMORI_TOUGOU = RESOURCES_PREFABS_EFFECT_PREFIX + "Battle_Attack_Common_002";
        public const string PREFAB_EFFECT_NORMAL_ATTACK_FUU_INUBOUSAKI = RESOURCES_PREFABS_EFFECT_PREFIX + "Battle_Attack_Common_003"; // 犬吠埼風
        public const string PREFAB_EFFECT_NORMAL_ATTACK_ITSUKI_INUBOUSAKI = RESOURCES_PREFABS_EFFECT_PREFIX + "Battle_Attack_Common_004"; // 犬吠埼樹
        public const string PREFAB_EFFECT_NORMAL_ATTACK_KARIN_MIYOSHI = RESOURCES_PREFABS_EFFECT_PREFIX + "Battle_Attack_Common_005"; // 三好夏凜
        public const string PREFAB_EFFECT_NORMAL_ATTACK_SUMI_WASIO = RESOURCES_PREFABS_EFFECT_PREFIX + "Battle_Attack_Common_006"; // 鷲尾須美
        public const string PREFAB_EFFECT_NORMAL_ATTACK_GIN_MINOWA = RESOURCES_PREFABS_EFFECT_PREFIX + "Battle_Attack_Common_007";
        public const string PREFAB_EFFECT_NORMAL_ATTACK_SONOKO_NOGI = RESOURCES_PREFABS_EFFECT_PREFIX + "Battle_Attack_Common_008"; // 乃木園子
        public const string PREFAB_EFFECT_NORMAL_ATTACK_WAKABA_NOGI = RESOURCES_PREFABS_EFFECT_PREFIX + "Battle_Attack_Common_009"; // 乃木若葉
        public const string PREFAB_EFFECT_NORMAL_ATTACK_TAMAKO_DOI = RESOURCES_PREFABS_EFFECT_PREFIX + "Battle_Attack_Common_010"; // 土居球子
        public const string PREFAB_EFFECT_NORMAL_ATTACK_ANZU_IYOJIMA = RESOURCES_PREFABS_EFFECT_PREFIX + "Battle_Attack_Common_011"; // 伊予島杏
        public const string PREFAB_EFFECT_NORMAL_ATTACK_CHIKAGE_KOORI = RESOURCES_PREFABS_EFFECT_PREFIX + "Battle_Attack_Common_012"; // 郡千景
        public const string PREFAB_EFFECT_NORMAL_ATTACK_YUUNA_TAKASHIMA = RESOURCES_PREFABS_EFFECT_PREFIX + "Battle_Attack_Common_013"; // 高嶋友奈
        public const string PREFAB_EFFECT_NORMAL_ATTACK_UTANO_SHIRATORI = RESOURCES_PREFABS_EFFECT_PREFIX + "Battle_Attack_Common_014"; // 白鳥歌野
        public const string PREFAB_EFFECT_NORMAL_ATTACK_NOGI_SONOKO_JC = RESOURCES_PREFABS_EFFECT_PREFIX + "";// 乃木園子jc
        public const string PREFAB_EFFECT_NORMAL_ATTACK_SEKKA_AKIHARA = RESOURCES_PREFABS_EFFECT_PREFIX + "Battle_Attack_Common_015"; // 秋原雪花
        public const string PREFAB_EFFECT_NORMAL_ATTACK_NATSUME_KOHAGURA = RESOURCES_PREFABS_EFFECT_PREFIX + "Battle_Attack_Common_016"; // 古波蔵棗
        public const string PREFAB_EFFECT_NORMAL_ATTACK_HINATA_KAMISATO = RESOURCES_PREFABS_EFFECT_PREFIX + "";// 上里ひなた
        public const string PREFAB_EFFECT_NORMAL_ATTACK_MITO_FUJIMORI = RESOURCES_PREFABS_EFFECT_PREFIX + "";// 藤森水都
        //レア
        public const string PREFAB_EFFECT_NORMAL_ATTACK_YUUNA_YUUKI_R = RESOURCES_PREFABS_EFFECT_PREFIX + "Battle_Attack_Common_017"; // 結城友奈_レア
        /// <summary>
        /// The rare variants follow the same character order as the list above, and their file
        /// numbers continue the Battle_Attack_Common series from 017.
        /// </summary>
        public const string PREFAB_EFFECT_NORMAL_ATTACK_MIMORI_TOUGOU_R = RESOURCES_PREFABS_EFFECT_PREFIX + "Battle_Attack_Common_018";
        public const string PREFAB_EFFECT_NORMAL_ATTACK_FUU_INUBOUSAKI_R = RESOURCES_PREFABS_EFFECT_PREFIX + "Battle_Attack_Common_019"; // 犬吠埼風_レア
        public const string PREFAB_EFFECT_NORMAL_ATTACK_ITSUKI_INUBOUSAKI_R = RESOURCES_PREFABS_EFFECT_PREFIX + "Battle_Attack_Common_020"; // 犬吠埼樹_レア
        public const string PREFAB_EFFECT_NORMAL_ATTACK_KARIN_MIYOSHI_R = RESOURCES_PREFABS_EFFECT_PREFIX + "Battle_Attack_Common_021"; // 三好夏凜_レア
        public const string PREFAB_EFFECT_NORMAL_ATTACK_SUMI_WASIO_R = RESOURCES_PREFABS_EFFECT_PREFIX + "Battle_Attack_Common_022"; // 鷲尾須美_レア
        public const string PREFAB_EFFECT_NORMAL_ATTACK_GIN_MINOWA_R = RESOURCES_PREFABS_EFFECT_PREFIX + "Battle_Attack_Common_023";
        public const string PREFAB_EFFECT_NORMAL_ATTACK_SONOKO_NOGI_R = RESOURCES_PREFABS_EFFECT_PREFIX + "Battle_Attack_Common_024"; // 乃木園子_レア
        public const string PREFAB_EFFECT_NORMAL_ATTACK_WAKABA_NOGI_R = RESOURCES_PREFABS_EFFECT_PREFIX + "Battle_Attack_Common_025"; // 乃木若葉_レア
        public const string PREFAB_EFFECT_NORMAL_ATTACK_TAMAKO_DOI_R = RESOURCES_PREFABS_EFFECT_PREFIX + "Battle_Attack_Common_026"; // 土居球子_レア
        public const string PREFAB_EFFECT_NORMAL_ATTACK_ANZU_IYOJIMA_R = RESOURCES_PREFABS_EFFECT_PREFIX + "Battle_Attack_Common_027"; // 伊予島杏_レア
        public const string PREFAB_EFFECT_NORMAL_ATTACK_CHIKAGE_KOORI_R = RESOURCES_PREFABS_EFFECT_PREFIX + "Battle_Attack_Common_028"; // 郡千景_レア
        public const string PREFAB_EFFECT_NORMAL_ATTACK_YUUNA_TAKASHIMA_R = RESOURCES_PREFABS_EFFECT_PREFIX + "Battle_Attack_Common_029"; // 高嶋友奈_レア
        public const string PREFAB_EFFECT_NORMAL_ATTACK_UTANO_SHIRATORI_R = RESOURCES_PREFABS_EFFECT_PREFIX + "Battle_Attack_Common_030"; // 白鳥歌野_レア
        public const string PREFAB_EFFECT_NORMAL_ATTACK_NOGI_SONOKO_JC_R = RESOURCES_PREFABS_EFFECT_PREFIX + "";// 乃木園子jc_レア
        public const string PREFAB_EFFECT_NORMAL_ATTACK_SEKKA_AKIHARA_R = RESOURCES_PREFABS_EFFECT_PREFIX + "Battle_Attack_Common_031"; // 秋原雪花_レア
        public const string PREFAB_EFFECT_NORMAL_ATTACK_NATSUME_KOHAGURA_R = RESOURCES_PREFABS_EFFECT_PREFIX + "Battle_Attack_Common_032"; // 古波蔵棗_レア
        public const string PREFAB_EFFECT_NORMAL_ATTACK_HINATA_KAMISATO_R = RESOURCES_PREFABS_EFFECT_PREFIX + "";// 上里ひなた_レア
        public const string PREFAB_EFFECT_NORMAL_ATTACK_MITO_FUJIMORI_R = RESOURCES_PREFABS_EFFECT_PREFIX + "";// 藤森水都_レア

        public const string PREFAB_EFFECT_ACTIVE_SKILL_CUTIN = RESOURCES_PREFABS_EFFECT_PREFIX + "Battle_Screen_Common_001"; // アクティブスキルカットイン
        public const string PREFAB_EFFECT_LEVELUP_CUTIN = RESOURCES_PREFABS_EFFECT_PREFIX + "Battle_Screen_Common_002"; // レベルアップカットイン
        public const string PREFAB_EFFECT_ENEMY_ACTIVE_SKILL_CUTIN = RESOURCES_PREFABS_EFFECT_PREFIX + "Battle_Screen_Common_003"; // 敵アクティブスキルカットイン
        public const string PREFAB_EFFECT_ENEMY_SKILL_CHARGE = RESOURCES_PREFABS_EFFECT_PREFIX + "Battle_Common_Unit_007"; // 敵スキル溜めモーション

        /// <summary>
        /// Buff and debuff effects come as one pair for one side and in three strengths for
        /// enemies. Choosing an enemy effect by strength means picking between the _S, _M and _L
        /// constants.
        /// </summary>
        public const string PREFAB_EFFECT_BUFF = RESOURCES_PREFABS_EFFECT_PREFIX + "Battle_Common_Unit_008"; // 強化（女神）
        public const string PREFAB_EFFECT_DEBUFF = RESOURCES_PREFABS_EFFECT_PREFIX + "Battle_Common_Unit_009"; // 弱体（女神）
        public const string PREFAB_EFFECT_ENEMY_BUFF_S = RESOURCES_PREFABS_EFFECT_PREFIX + "Battle_Common_Unit_010"; // 敵強化小
        public const string PREFAB_EFFECT_ENEMY_BUFF_M = RESOURCES_PREFABS_EFFECT_PREFIX + "Battle_Common_Unit_011"; // 敵強化中
        public const string PREFAB_EFFECT_ENEMY_BUFF_L = RESOURCES_PREFABS_EFFECT_PREFIX + "Battle_Common_Unit_012"; // 敵強化大
        public const string PREFAB_EFFECT_ENEMY_DEBUFF_S = RESOURCES_PREFABS_EFFECT_PREFIX + "Battle_Common_Unit_013"; // 敵弱体小
        public const string PREFAB_EFFECT_ENEMY_DEBUFF_M = RESOURCES_PREFABS_EFFECT_PREFIX + "Battle_Common_Unit_014"; // 敵弱体中
        public const string PREFAB_EFFECT_ENEMY_DEBUFF_L = RESOURCES_PREFABS_EFFECT_PREFIX + "Battle_Common_Unit_015"; // 敵弱体大

        /// <summary>
        /// Each status condition has its own distinct effect path. A new condition therefore needs
        /// a new constant here rather than reusing one.
        /// </summary>
        public const string PREFAB_EFFECT_STATUS_POISON = RESOURCES_PREFABS_EFFECT_PREFIX + "Battle_Common_Unit_016"; // 毒
        public const string PREFAB_EFFECT_STATUS_DARK = RESOURCES_PREFABS_EFFECT_PREFIX + "Battle_Common_Unit_017"; // 暗闇
        public const string PREFAB_EFFECT_STATUS_ANGER = RESOURCES_PREFABS_EFFECT_PREFIX + "Battle_Common_Unit_018"; // 怒り
        public const string PREFAB_EFFECT_STATUS_STAN = RESOURCES_PREFABS_EFFECT_PREFIX + "Battle_Common_Unit_019"; // スタン
        public const string PREFAB_EFFECT_STATUS_AUTO_HP_RECOVER = RESOURCES_PREFABS_EFFECT_PREFIX + "Battle_Common_Unit_020"; // 継続回復
        public const string PREFAB_EFFECT_STATUS_ACTIVE_SKILL_BAN = RESOURCES_PREFABS_EFFECT_PREFIX + "Battle_Common_Unit_021"; // アクティブスキル使用不能
        public const string PREFAB_EFFECT_PASSIVE_SKILL_CUTIN = RESOURCES_PREFABS_EFFECT_PREFIX + "Battle_Common_Unit_022"; // パッシブスキルカットイン
        public const string PREFAB_EFFECT_GUARD = RESOURCES_PREFABS_EFFECT_PREFIX + "Battle_Common_Unit_023"; // ガード

        /// <summary>
        /// This is the name of a GameObject in the scene hierarchy, not a prefab path, which is why
        /// no folder prefix is applied.
        /// </summary>
        public const string HIERARCHY_MAIN_CANVAS = "MainCanvas";

        // サウンド定数
        public const string SOUND_HEAL = "heal";
        /// <summary>
        /// Sound cue names are bare identifiers with no folder. This is the form that the name
        /// argument of BattleUtil's PlaySound and PlaySoundRx takes.
        /// </summary>
        public const string SOUND_DAMAGE = "damage";
        public const string SOUND_DEATH = "death";
        public const string SOUND_LEVELUP = "levelup";
        public const string SOUND_SKILLATTACK = "skillattack";

        // ボイス定数 女神
        public const string SOUND_KARIN_SKILL_VOICE = "karinskill";

        /// <summary>
        /// The constructor is private and empty, so no instance can be created. Every member is
        /// const and is reached through the type name.
        /// </summary>
        private BattleResource()
        {
        }
    }
}
