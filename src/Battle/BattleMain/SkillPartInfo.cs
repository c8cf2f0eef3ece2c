/*
 * Runtime description of one skill part: its target area and side, area shape, attack or heal
 * value, attribute, hit range, effect data, and at most one buff payload. The master-data
 * constructor converts raw integer columns into enums and scales the base value by a
 * caller-supplied multiplier into attack. It then builds the buff payload from attack, so the
 * order of steps inside it matters. Static factories cover the normal lookup by id (which reports
 * failures through the battle error dialog and returns null), a stun part built from a hand-filled
 * record, and two parts assembled on the default constructor without master data.
 */
using UnityEngine;
using Y3.Data;
namespace Battle.BattleMain
{
    [System.Serializable]
    public class SkillPartInfo
    {
        public long id{ get; private set;}
        public string name{ get; private set;}
        /** スキルパートタイプ */
        public SkillPartType type{ get; private set;}
        /** スキルパートエリアタイプ */
        public SkillAreaType targetAreaType{ get; private set;}
        /** スキルパート対象レイヤー */
        public bool targetSameSide{ get; private set;}
        /** 範囲攻撃用 幅 */
        public float width{ get; private set;}
        /** 範囲攻撃用 高さ */
        public float height{ get; private set;}
        /** 範囲攻撃用 角度 */
        public float angle{ get; private set;}
        /** 加算値 */
        public float moveX{ get; private set;}
        /// <value>The type of the attack.</value>
        public SkillAttackType attackType{ get; private set;}
        /** 攻撃値であれば倍率 回復なら回復量 スキルのLvや進化などで変動する */
        public float attack{ get; private set;}
        /** 攻撃値であればスキルプラス  */
        public float skillPlusAttack{ get; set;}
        /** マスタデータに定義された魔法Lv 計算済 */
        public float parentValue{ get; private set;}
        /** バフ用バトルステータス */
        public BattleObjectStatus addStatus { get; set; }
        /** バフ用バトルステータス */
        public BattleObjectStatus coefStatus { get; set; }
        /** バフ用バトルステータス */
        public BattleObjectStatus mulStatus {get; set; }
		/** バフ用変動ステータス */
		public StatusAilment ailment {get; set;}
        /// <summary>
        /// バフのタイプ
        /// </summary>
        /// <value>The type of the buff.</value>
        public BuffType buffType{ get; set;}
        /// <summary>
        /// バフのパラメータステータスタイプ
        /// </summary>
        /// <value>The status.</value>
        public BuffStatus buffStatus{ get; set;}
        /// <summary>
        /// バフのパラメータ変動タイプ
        /// </summary>
        /// <value>The type of the buff ailment.</value>
        public AilmentType buffAilmentType{ get; set;}
        /// <summary>
        /// 発動タイミング
        /// </summary>
        /// <value>The activate timing.</value>
        private ActiveSkillActivateTiming activateTiming{ get; set;}
        /// <summary>
        /// Sec単位
        /// </summary>
        /// <value>The delay.</value>
        private float delay{ get; set;}
        /** AttributeType 攻撃属性 */
        public AttributeType attributeType{get; private set;}
        /// <summary>
        /// Copied straight from add_sp_attribute and add_sp_value; the default constructor leaves
        /// them NONE and 0.
        /// </summary>
        public AttributeType addSpAttribute { get; private set; }
		public float addSpValue { get; private set; }
        public AttackType targetAttackType{ get; private set;}
        /** SkillAreaType.FORWARD_COL AreaSkillCol のPrefab名 */
        public string effectPrefabName { get; set; }
        /** areaSkillId */
        public int areaSkillId { get; set; }
        /** zoonSkillId */
        public int zoonSkillId { get; set; }
        /** スキルパート用アニメーター */
        private Animator anim { get; set; }
        /** 背景SEオブジェクトに渡すエフェクトid */
        public int bgEffectId;
        /** hit数最低値 */
        public int hitMin;
        /** hit数最大値 */
        public int hitMax;
        /// <summary>
        /// エフェクトの表示時間
        /// </summary>
        public float effectTime;
        /// <summary>
        /// Default instance: enums are NONE or None, numbers are 0, buff payloads are null, and
        /// both hit counts are 1. The dummy factories below start from this and change only a few
        /// members.
        /// </summary>
        public SkillPartInfo()
        {
            this.id = 0;
            this.type = SkillPartType.NONE;
            this.targetAreaType = SkillAreaType.NONE;
            this.targetSameSide = false;
            this.width = 0;
            this.height = 0;
            this.angle = 0;
            this.moveX = 0;
            this.attackType = SkillAttackType.NONE;
            this.attack = 0;
            this.skillPlusAttack = 0;
            this.parentValue = 0;
            this.addStatus = null;
            this.mulStatus = null;
            this.coefStatus = null;
            this.ailment = null;
            this.buffType = BuffType.None;
            this.buffStatus = BuffStatus.None;
            this.buffAilmentType = AilmentType.NONE;
            this.anim = null;
            this.hitMin = 1;
            this.hitMax = 1;
            this.bgEffectId = 0;
            this.attributeType = AttributeType.NONE;
            this.targetAttackType = AttackType.NONE;
            this.addSpAttribute = AttributeType.NONE;
            this.addSpValue = 0;
            this.name = string.Empty;
            this.effectTime = 0f;
            this.areaSkillId = 0;
            this.zoonSkillId = 0;
        }

        /** ForBattle MasterDate を参照 ☆段階進化値を参照 */
        public SkillPartInfo(MasterSkillPartData data, float value)
        {
            this.id = data.id;
            // Each Enum.ToObject cast accepts any integer, including ones with no named member, so
            // unknown master codes pass through unchecked.
            this.type = (SkillPartType)System.Enum.ToObject(typeof(SkillPartType), data.part_type);
            this.targetAreaType = (SkillAreaType)System.Enum.ToObject(typeof(SkillAreaType), data.area_type);
            // Only a target_side of exactly 1 gives true; any other value, including 0, gives
            // false.
            this.targetSameSide = data.target_side == 1 ? true : false;
            this.width = data.width;
            this.height = data.height;
            this.angle = data.angle;
            this.moveX = data.move_x;
            this.attackType = (SkillAttackType)System.Enum.ToObject(typeof(SkillAttackType), data.value_type);
            // attack is the master value times the multiplier, for example 1.5 times 2 gives 3,
            // while parentValue keeps the multiplier itself. attack must be set before the buff
            // switch below, because CreateObjectStatus copies it.
            this.attack = data.value * value;
            this.skillPlusAttack = 0;
            this.parentValue = value;
            this.attributeType = (AttributeType)System.Enum.ToObject(typeof(AttributeType), data.attribute);
            this.addSpAttribute = (AttributeType)System.Enum.ToObject(typeof(AttributeType), data.add_sp_attribute);
            this.addSpValue = data.add_sp_value;
            this.targetAttackType = (AttackType)System.Enum.ToObject(typeof(AttackType), data.attack_type);
            this.hitMin = data.hit_min;
            this.hitMax = data.hit_max;
            this.bgEffectId = data.bg_effect;
            this.name = data.name;
            this.effectTime = data.effect_time;
            this.areaSkillId = data.area_id;
            this.zoonSkillId = data.zoon_id;
            // All four payloads start null, so after the switch at most one of them is set.
            this.addStatus = null;
            this.mulStatus = null;
            this.coefStatus = null;
            this.ailment = null;

            this.buffType = (BuffType)System.Enum.ToObject(typeof(BuffType), data.buff_type);
            // buff_status holds two kinds of code. Below 100 it is a BuffStatus and the ailment
            // type is NONE; at 100 or more it is an AilmentType and buffStatus is None. For
            // example, 5 becomes BuffStatus 5, while 110 becomes AilmentType 110.
            if (100 > data.buff_status)
            {
                this.buffStatus = (BuffStatus)System.Enum.ToObject(typeof(BuffStatus), data.buff_status);
                this.buffAilmentType = AilmentType.NONE;
            }
            else
            {
                this.buffStatus = BuffStatus.None;
                this.buffAilmentType = (AilmentType)System.Enum.ToObject(typeof(AilmentType), data.buff_status);
            }

            // buffType picks which payload to fill, and any other buff type, including None,
            // leaves all four null. Add, Mul and Coef share the same builder, so they differ only
            // in which property holds the result.
            switch (this.buffType)
            {
                case BuffType.AddBuff:
                    this.addStatus = CreateObjectStatus(buffStatus);
                    break;
                case BuffType.MulBuff:
                    this.mulStatus = CreateObjectStatus(buffStatus);
                    break;
                case BuffType.CoefBuff:
                    this.coefStatus = CreateObjectStatus(buffStatus);
                    break;
                case BuffType.AilmentBuff:
                    this.ailment = CreateAilmentStatus(this.buffAilmentType);
                    break;
                default:
                    break;
            }
            this.anim = null;
        }
        /// <summary>
        /// BattleObjectStatus使用時
        /// </summary>
        /// <returns>The object status.</returns>
        /// <param name="status">Status.</param>
        private BattleObjectStatus CreateObjectStatus(BuffStatus status)
        {
            // Creates a status, initialises it with init(), and writes attack into the one field
            // chosen by status; for example, Defense with attack 3 sets defense to 3. Any status
            // not listed, such as None, discards the object and returns null, so the matching
            // payload stays null.
            BattleObjectStatus temp = new BattleObjectStatus();
            temp.init();
            switch (status)
            {
                case BuffStatus.Attack:
                    temp.attack = this.attack;
                    break;
                case BuffStatus.Defense:
                    temp.defense = this.attack;
                    break;
                case BuffStatus.MoveSpeed:
                    temp.moveSpeed = this.attack;
                    break;
                case BuffStatus.Critical:
                    temp.criticalRate = this.attack;
                    break;
                case BuffStatus.Footing:
                    temp.footing = this.attack;
                    break;
                case BuffStatus.AttackPace:
                    temp.attackPace = this.attack;
                    break;
                case BuffStatus.MaxHp:
                    temp.maxHp = this.attack;
                    break;
                default:
                    temp = null;
                    break;
            }
            return temp;
        }
        /// <summary>
        /// 状態異常の情報
        /// </summary>
        /// <returns>The ailment status.</returns>
        /// <param name="status">Status.</param>
        private StatusAilment CreateAilmentStatus(AilmentType status)
        {
            // Wraps the ailment type in a new StatusAilment; the duration is not stored here and
            // is kept by StatusAilments alongside it.
            StatusAilment ailment = new StatusAilment(status);
            return ailment;
        }
        /// <summary>
        /// mngに追加して、引き継げるスキルパートを作る
        /// </summary>
        /// <returns>The skill part info.</returns>
        /// <param name="id">Identifier.</param>
        /// <param name="value">Value.</param>
        public static SkillPartInfo CreateSkillPartInfo(long id, float value)
        {
            // When the record for id is missing, the error is shown through the battle UI's error
            // dialog and logged, and null is returned, so callers such as ZoonSkillInfo can
            // receive null. Otherwise value becomes the multiplier on the master value.
            Debug.Log("<color=cyan>CreateSkillPartInfo</color>: id:" + id + " value:" + value);
            MasterSkillPartData data = MasterDataStore.GetSkillPartData(id);
            if(null == data)
            {
                BattleMainSceneController.GameController.battleUI.errorDialog.Show("ERROR", "Error Get Skill Part Master:" + id);
                Debug.LogError("Error Get Skill Part Master:" + id);
                return null;
            }

            SkillPartInfo ret = new SkillPartInfo(data, value);
            return ret;
        }
        /// <summary>
        /// スタンの情報を作る
        /// </summary>
        /// <returns>The stan skill part info.</returns>
        /// <param name="addSec">Additional seconds.</param>
        public static SkillPartInfo CreateStanSkillPartInfo(float addSec = 0f)
        {
            // Fills a fresh master record by hand instead of reading one. buff_status 110 is at
            // least 100, so the constructor routes it to the ailment branch. effect_time is 4
            // seconds plus addSec, so an addSec of 1.5 gives 5.5. The multiplier is 1, so attack
            // equals whatever value the new record holds by default.
            MasterSkillPartData data = new MasterSkillPartData();
            data.id = 0;
            data.name = "Stan";
            data.part_type = 4;
            data.area_type = 5;
            data.target_side = 1;
            data.buff_status = 110;
            data.buff_type = 4;
            data.effect_time = 2f + 2f + addSec;
            SkillPartInfo ret = new SkillPartInfo(data, 1);
            return ret;
        }
        /// <summary>
        /// 溶かしたデータ
        /// </summary>
        /// <returns>The defense add buff.</returns>
        /// <param name="value">Value.</param>
        public static SkillPartInfo CreateDummyDefenseAddBuff(float value)
        {
            // Built on the default constructor without master data: a buff aimed at the caster's
            // own side, whose add payload has only defense set to value. buffType itself stays
            // None, and the add payload is attached directly.
            SkillPartInfo ret = new SkillPartInfo();
            ret.type = SkillPartType.BUFF;
            ret.targetAreaType = SkillAreaType.SELF_CHARA;
            ret.targetSameSide = true;
            ret.addStatus = new BattleObjectStatus();
            ret.addStatus.init();
            ret.addStatus.defense = value;

            return ret;
        }
        /// <summary>パッシブスキルで溶かす進化素材
        /// </summary>
        /// <returns>The dummy sp up.</returns>
        /// <param name="value">Value.</param>
        public static SkillPartInfo CreateDummySpUp(float value)
        {
            // Also built without master data: the amount travels in attack rather than in a buff
            // payload, the area type is NONE, and every other member keeps the default
            // constructor's value.
            SkillPartInfo ret = new SkillPartInfo();
            ret.type = SkillPartType.SPUP;
            ret.targetAreaType = SkillAreaType.NONE;
            ret.targetSameSide = true;
            ret.attack = value;

            return ret;
        }
    }
}
