/*
 * Defines the shared vocabulary of the battle code: enums for ailments, attack and attribute
 * kinds, buffs, enemy behaviour, player characters, sides, skill areas and parts, and message
 * kinds, plus the BattleObjectTelegram struct that carries one message from a sender object to a
 * receiver. Most enums give explicit numbers, so their values can be matched to stored or received
 * integer codes, while a few rely on implicit numbering, where position decides the value. Nothing
 * here has behaviour; it only fixes names and values.
 */
using UnityEngine;

namespace Battle.BattleMain
{
    // 状態異常タイプ
    public enum AilmentType
    {
        /// <summary>
        /// After NONE the codes start at 101 and run without gaps to 136, so a stored integer
        /// converts by value; casting an unlisted number such as 137 gives an unnamed value rather
        /// than an error.
        /// </summary>
        NONE = 0,
        FORBID_ACTIVE_SKILL = 101, // アクティブスキルを使用できない
        EXP_BOOST = 102, // レベルアップ時に取得するスキルのexpに倍率がかかる
        HEAL_AT_CONSTAN_PACE = 103, // 一定ペースでHPが回復する
        FORBID_ATTACK = 104, // 攻撃できない
        FORBID_MOVE = 105, // 移動できない
        COOL_TIME_UP = 106, // アクティブスキルを使用した時のクールタイムに倍率がかかる
        LEVEL_UP_EXP_DOWN = 107, // レベルアップ時に取得する経験値に倍率がかかる
        ACTIVE_SKILL_EXP_DOWN = 108, // アクティブスキルを使用した時に増加する経験値に倍率がかかる
        POISON = 109, // 持続ダメージを受ける
        STAN = 110, // スタン
        ANGER = 111, // 攻撃力が高い敵を優先的に狙う
        DARK = 112, // 射程範囲が短くなる
        DOWN_TIME_UP = 113, // ダウン時間に倍率がかかる
        ACTIVE_SKILL_PLUS_KNOCKBACK = 114, // アクティブスキルを使用した時に相手をノックバックさせる
        ACTIVE_SKILL_PLUS_STAN = 115, // アクティブスキルを使用した時に相手をスタンさせる
        CRITICAL_PLUS_KNOCKBACK = 116, // 攻撃をヒットさせた時に相手をノックバックさせる
        CRITICAL_PLUS_STAN = 117, // 攻撃をヒットさせた時に相手をスタンさせる
        COMPATI_ATTRIBUTE_PLUS_DAMAGE_PAR = 118, // 敵の属性との相性によって与えるダメージに倍率がかかる
        SPECIFC_ATTACK_CRITICAL_SKILL_EXP_GET = 119, // 特定の攻撃範囲の相手に攻撃をヒットした時アクティブスキルの経験値を得る
        SPECIALTY_ATTACK_CRITICAL_SKILL_EXP_GET = 120, // 専門攻撃タイプの相手に攻撃をヒットした時アクティブスキルの経験値を得る
        SPECIALTY_ATTACK_CRITICAL_RATE_UP = 121, // 専門攻撃タイプの相手に攻撃をヒットさせた時与えるダメージに倍率がかかる
        SPECIFC_DEFENSE_DAMAGE_CUT = 122, // 特定の防御タイプの相手からダメージを受けた時ダメージ量が減る
        SPECIFC_DEFENSE_TARGET_CRITICAL_RATE_DOWN = 123, // 特定の防御タイプの相手に敵の攻撃がヒットした時与えるダメージに倍率がかかる
        SPECIFC_DESTROY_HEAL = 124,
        SPECIFC_DESTROY_EXP_GET = 125,
        RESISTANCE_MOVE_SPEED_DOWN = 126, // 状態異常耐性
        RESISTANCE_FORBID_MOVE = 127, // 状態異常耐性
        RESISTANCE_ATTACK_PACE_DOWN = 128, // 状態異常耐性
        RESISTANCE_FORBID_ATTACK = 129, // 状態異常耐性
        RESISTANCE_POISON = 130, // 状態異常耐性
        RESISTANCE_DARK = 131, // 状態異常耐性
        RESISTANCE_ANGER = 132, // 状態異常耐性
        RESISTANCE_FORBID_ACTIVE_SKILL = 133, // 状態異常耐性
        RESISTANCE_LEVEL_UP_EXP_DOWN = 134, // 状態異常耐性
        RESISTANCE_ACTIVE_SKILL_EXP_DOWN = 135, // 状態異常耐性
        RESISTANCE_STAN = 136, // 状態異常耐性
    }

    // 攻撃相性タイプ
    public enum AttackCompatibitityType
    {
        /// <summary>
        /// GOOD is 0, so an unset field of this type reads as GOOD rather than NORMAL.
        /// </summary>
        GOOD = 0,
        NORMAL = 1,
        BAD = 2,
    }

    // 攻撃タイプ
    public enum AttackType
    {
        /// <summary>
        /// NONE is 0 and the three ranges follow as 1 to 3.
        /// </summary>
        NONE = 0,
        SHORT = 1,
        MIDLE = 2,
        LONG = 3,
    }

    // 属性タイプ
    public enum AttributeType
    {
        /// <summary>
        /// NONE is 0 and the five colours take 1 to 5.
        /// </summary>
        NONE = 0,
        RED = 1,
        BLUE = 2,
        GREEN = 3,
        YELLOW = 4,
        PURPLE = 5,

    }

    // バトルオブジェクト間電文構造体
    public struct BattleObjectTelegram
    {
        /// <summary>
        /// Being a struct, a telegram is copied on assignment or when passed by value, so editing
        /// one copy's fields leaves the others unchanged.
        /// </summary>
        public BattleObject sender; // メッセージ送信者
        public BattleObject receiver; // メッセージ受信者
        public Battle.BattleMain.TelegramType msgType; // メッセージ種類
        public ExtraMessage extraMsg; // 追加情報
        public float dispatchTime; // ディスパッチ時間
    }

    // フィールド背景エフェクトID
    public enum BGEffectID
    {
        /// <summary>
        /// Numbering starts at 1, so the default 0 of a field of this type matches no named member.
        /// </summary>
        SoundWave = 1,
        Quake = 2,
    }

    // バフステータスタイプ
    public enum BuffStatus
    {
        /// <summary>
        /// None is 0, so an unset BuffStatus reads as None.
        /// </summary>
        None = 0,
        Attack = 1,
        Defense = 2,
        MoveSpeed = 3,
        Critical = 4,
        Footing = 5,
        AttackPace = 6,
        MaxHp = 7,
    }

    // バフタイプ
    public enum BuffType
    {
        /// <summary>
        /// None is 0 and the four kinds take 1 to 4.
        /// </summary>
        None = 0,
        AddBuff = 1,
        MulBuff = 2,
        CoefBuff = 3,
        AilmentBuff = 4,
    }

    /// <summary>
    /// 経験値タイプ
    /// </summary>
    public enum DropExpType
    {
        /// <summary>
        /// NONE is 0, so an unset DropExpType reads as having no experience.
        /// </summary>
        NONE = 0, //経験値を持たない
        EXP = 1, //経験値
        SP = 2, //スキルポイント
    }

    /// <summary>
    /// Gauge kinds numbered 0 to 3, with NONE as the default.
    /// </summary>
    public enum EnemyHpGaugeType
    {
        NONE = 0,
        SHORT = 1,
        NOMAL = 2,
        BOSS = 3,
    }

    /// <summary>
    /// 敵ラインチェンジ移動タイプ
    /// </summary>
    public enum EnemyLineChangeMoveType
    {
        /// <summary>
        /// No explicit numbers here, so values follow order: NONE 0, BLANK 1, LOW_HP 2, RANDOM 3;
        /// inserting a member shifts every later value.
        /// </summary>
        NONE,
        BLANK, //ブランク
        LOW_HP,  //HPが低い方
        RANDOM, // 乱数
    }

    /// <summary>
    /// 敵ラインチェンジトリガータイプ
    /// </summary>
    public enum EnemyLineChangeTriggerType
    {
        /// <summary>
        /// Only NONE is numbered; TIME and ATTACK take 1 and 2 by position.
        /// </summary>
        NONE = 0,
        TIME,  //時間による変更
        ATTACK,  //攻撃を受けた時
    }

    // 敵移動種類
    public enum EnemyMoveType
    {
        /// <summary>
        /// NORMAL is 0, the default for an unset field.
        /// </summary>
        NORMAL = 0,
        ACTIVE_MOVE_STOP = 1, // 自分から移動して停止する
        WAIT_AND_MOVE = 2, //待機してから移動する
    }

    /// <summary>
    /// 「呼び出した敵が生きている」時のnext_check_ids設定欄記述用キーワード
    /// </summary>
    public enum EnemySendAliveStatus
    {
        /// <summary>
        /// NONE is 0, so an unset status is neither DEAD nor ALIVE.
        /// </summary>
        NONE = 0,
        DEAD = 1, //敵が全滅
        ALIVE = 2, //敵が存在
    }

    // 敵サイズタイプ
    public enum EnemySizeType
    {
        /// <summary>
        /// SMALL is 0, so an unset size reads as SMALL.
        /// </summary>
        SMALL = 0,
        MEDIUM = 1,
        LARGE = 2,
    }

    /// <summary>
    /// バトルに参加している対象と自分の関係
    /// </summary>
    public enum FriendType
    {
        /// <summary>
        /// Numbering starts at 1, so the default 0 matches none of OWNER, FRIEND or GUEST.
        /// </summary>
        OWNER = 1,
        FRIEND = 2,
        GUEST = 3,
    }
    /// <summary>
    /// プレイヤー移動実行結果
    /// </summary>
    public enum MoveResultType
    {
        /// <summary>
        /// Implicit numbering gives MOVING 0 through STOP_AND_MOVE_RIGHT 4, so an unset result
        /// reads as MOVING.
        /// </summary>
        MOVING, //移動中
        SUCCESS, //移動成功した
        STOP_ONLY, //その場に止まる
        STOP_AND_MOVE_LEFT, //その場に止まって左に動いてください
        STOP_AND_MOVE_RIGHT, //その場に止まって右に動いてください
    }

    // プレイヤーキャラタイプ
    public enum PlayerCharaType
    {
        /// <summary>
        /// Characters are numbered 1 to 19 without gaps; 0, the default, names no character.
        /// </summary>
        YUUNA_YUUKI = 1,
        MIMORI_TOUGOU = 2,
        FUU_INUBOUSAKI = 3,
        ITSUKI_INUBOUSAKI = 4,
        KARIN_MIYOSHI = 5,
        SUMI_WASIO = 6,
        GIN_MINOWA = 7,
        SONOKO_NOGI = 8,
        WAKABA_NOGI = 9,
        TAMAKO_DOI = 10,
        ANZU_IYOJIMA = 11,
        CHIKAGE_KOORI = 12,
        YUUNA_TAKASHIMA = 13,
        UTANO_SHIRATORI = 14,
        NOGI_SONOKO_JC = 15,
        SEKKA_AKIHARA = 16,
        NATSUME_KOHAGURA = 17,
        HINATA_KAMISATO = 18,
        MITO_FUJIMORI = 19,
    }

    // 陣営
    public enum Side
    {
        /// <summary>
        /// NONE is 0, and NEUTRAL at 3 is a third side besides PLAYER and ENEMY.
        /// </summary>
        NONE = 0,
        PLAYER = 1,
        ENEMY = 2,
        NEUTRAL = 3,
    }

    // スキル効果範囲タイプ
    public enum SkillAreaType
    {
        /// <summary>
        /// Explicit values run 0 to 13 without gaps.
        /// </summary>
        NONE = 0,
        CIRCLE = 1,
        RECTANGLE = 2,
        RECTANGLE_LEFT = 3, //プレイヤーキャラのそれぞれの左範囲
        RECTANGLE_RIGHT = 4, //プレイヤーキャラのそれぞれの右範囲
        SELF_PAIR = 5,
        SELF_CHARA = 6,
        ALL = 7,
        ALL_WITHOUT_SELF_PAIR = 8,
        ALL_WITHOUT_SELF_CHARA = 9,
        RECTANGLE_VERTICAL = 10,
        CROSS_STRAIGHT = 11, // 攻撃範囲が縦横の対象エリア、味方の元来の攻撃範囲内が対象
        CROSS_SLANT = 12, // 攻撃範囲がx字型の対象エリア、味方の元来の攻撃範囲内が対象
        COPY = 13, //それぞれのキャラに設定した攻撃範囲と同じ攻撃範囲
    }

    // スキル攻撃力タイプ
    public enum SkillAttackType
    {
        /// <summary>
        /// NONE is 0, followed by NORMAL, FIX and NOW as 1 to 3.
        /// </summary>
        NONE = 0,
        NORMAL = 1, //攻撃者の攻撃力＋α
        FIX = 2,
        NOW = 3,
    }

    // プレイヤースキルパーツタイプ
    public enum SkillPartType
    {
        /// <summary>
        /// Explicit values run 0 to 13 without gaps, with NONE as 0.
        /// </summary>
        NONE = 0,
        ATTACK = 1,
        HEAL = 2,
        KNOCKBACK = 3,
        BUFF = 4,
        SPUP = 5,
        STAN = 6,
        ZOON = 7,
        AREA = 8,
        RELATIVE_KNOCKBACK = 9, // スキル発動者から相対的に見たノックバック。スキル発動者が左を向いていたら左向きの、右向きなら右向きのノックバックをする
        CHANGE_BGM = 10,
        SP_CHARGE = 11, //SPCHARGE
        HP_COST = 12, //HPコスト
        HEAL_PAR = 13, //割合回復
    }

    // スキル対象の効果対象ターゲットタイプ
    public enum TargetSide
    {
        /// <summary>
        /// Numbering starts at 1, so the default 0 is neither SELF nor UN_SELF.
        /// </summary>
        SELF = 1,
        UN_SELF = 2,
    }

    /// <summary>
    /// 電文の種類(目的)
    /// </summary>
    public enum TelegramType
    {
        /// <summary>
        /// Values are explicit and run 0 to 26 without gaps; PlayerPairExpGet (3) and
        /// PlayerPairGetExp (26) are separate members with separate codes.
        /// </summary>
        PlayerPairCommandMove = 0,  //プレイヤーコマンドが移動可能かをききます。
        PlayerPairStay = 1,
        PlayerPairReady = 2,  //プレイヤーコマンドが最初に作られる時に準備を促すしかけ
        PlayerPairExpGet = 3,  //経験値や戦闘中の報酬処理。expのデータを対象が受け取る
        PlayerPairLevelUp = 4,  //レベルアップすると対象に届ける。
        PlayerCharaGoAhead = 5,
        PlayerCharaStay = 6,  //プレイヤーが待機行動。
        PlayerCharaWasCountered = 7,  //カウンターを食らったメッセージをペアが知る（プレイヤー）
        PlayerCharaHit = 8,
        PlayerCharaLevelUp = 9,  //プレイヤーのレベルアップが通知される
        PlayerCharaUseActiveSkill = 10,  //プレイヤーがスキルを使ったタイミングで、それを受け取れるキャラにメッセージを通知
        PlayerCharaHeal = 11,
        PlayerCharaWasAttackedActiveSkill = 12,
        PlayerCharaKnockbacked = 13,
        PlayerCharaStan = 14,
        PlayerAttackAnime = 15,  //プレイヤー関係の攻撃アニメ
        EnemyWasAttacked = 16,  //敵に攻撃を与えた
        EnemyWasAttackedActiveSkill = 17,  //アクティブスキルを敵が受けた時
        EnemyKnockbacked = 18,
        EnemyStan = 19,
        GameControllerSetWaveClear = 20,
        GameControllerLose = 21, //クエストオーバー分岐に行く命令。
        GameControllerSkillReady = 22,  //スキルの準備が整った
        GameControllerSkillUse = 23,
        GameControllerPairDead = 24,
        GameControllerSkillPoint = 25,
        PlayerPairGetExp = 26, //経験値や戦闘中の報酬処理。expのデータを対象が受け取る（リザルト用）
    }
}
