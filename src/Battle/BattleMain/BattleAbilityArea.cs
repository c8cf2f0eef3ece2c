/*
 * Runs one battle zone as a 2D trigger. It stores area skill parts grouped by owner side, owner id
 * and front flag, and adds or removes them as area buffs on the StatusManager of enemies and
 * player pairs that cross its collider. The trigger callbacks keep lists of the enemy instance IDs
 * and pair IDs inside the zone, and GetTargetIds prunes those lists against the managers before
 * returning them. Parts come in through SetAreaSkillPart and leave through Remove. Show picks one
 * owner, and Update then shows that owner's buff and debuff icons every frame until Hide.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

namespace Battle.BattleMain
{
    public class BattleAbilityArea : MonoBehaviour
    {
        BattleAbilityAreaController azCtr;

        ZONE_GET_TYPE GetType = ZONE_GET_TYPE.PLAYER;
        /// <summary>
        /// Owner picked by Show; Update counts only sets whose IsPlayer and OwnerId match these two
        /// values.
        /// </summary>
        bool tapIsPlayer;
        int tapOwnerId;

        /// <summary>
        /// Set by Show and cleared by Hide; while false, Update turns both icon sprites off and
        /// does nothing else.
        /// </summary>
        bool isView;
        
        
        [SerializeField]
        SpriteRenderer buffSprite;
        [SerializeField]
        SpriteRenderer debuffSprite;

        public enum ZONE_GET_TYPE {
            NONE,
            PLAYER,
            ENEMY,
        }

        /// <summary>
        /// Holds one set per distinct (IsPlayer, OwnerId, IsFront) key, because SetAreaSkillPart
        /// appends to an existing set with the same key instead of adding a new one.
        /// </summary>
        List<SkillPartSet> haveSkills = new List<SkillPartSet>();
        

        [System.Serializable]
        public class SkillPartSet {
            public bool IsPlayer = true;
            public int OwnerId = -1;
            public bool Enables;
            public List<AreaSkillInfo> AreaInfos;
            public bool IsFront;

            public SkillPartSet(bool isPlayer, int ownerId, bool isFront, AreaSkillInfo area) {
                IsPlayer = isPlayer;
                OwnerId = ownerId;
                this.IsFront = isFront;
                AreaInfos = new List<AreaSkillInfo>();
                AreaInfos.Add(area);
            }
        }
        /// <summary>
        /// Unity instance IDs of enemies counted as inside the zone.
        /// </summary>
        List<int> enemys = new List<int>();
        /// <summary>
        /// PairId values of player pairs inside the zone.
        /// </summary>
        List<int> playerPairs = new List<int>();

        void Awake()
        {

        }
        // Use this for initialization
        void Start()
        {
            // Requires the parent transform to carry the controller; the lookup happens once, in
            // Start.
            azCtr = this.transform.parent.GetComponent<BattleAbilityAreaController>();
        }

        // Update is called once per frame
        void Update()
        {
            if(!isView)
            {
                buffSprite.enabled = false;
                debuffSprite.enabled = false;
                return;
            }

            // Works on a snapshot copy of the set list.
            var list = haveSkills.ToList();
            // Counts the chosen owner's sets that hold at least one buff part. A set with both a
            // buff part and a debuff part is counted for both icons.
            var buffCount = list.Where(e => e.IsPlayer == tapIsPlayer && e.OwnerId == tapOwnerId && IsBuffCheck(true, e.AreaInfos)).Count();
            var debuffCount = list.Where(e => e.IsPlayer == tapIsPlayer && e.OwnerId == tapOwnerId && IsBuffCheck(false, e.AreaInfos)).Count();


            if(buffCount > 0)
            {
                buffSprite.enabled = true;
            }
            else
            {
                buffSprite.enabled = false;
            }

            if(debuffCount > 0)
            {
                debuffSprite.enabled = true;
            }
            else
            {
                debuffSprite.enabled = false;
            }
        }

        /// <summary>
        /// Returns true as soon as any info in the list falls into the requested kind. Ailment
        /// parts are sorted by the two case groups, and ailment types outside both groups count as
        /// neither kind. Non-ailment parts with attack above 0 count as buffs, and all others count
        /// as debuffs. For example, with parts of attack 0 and attack 5, a debuff query matches the
        /// first part and a buff query matches the second.
        /// </summary>
        bool IsBuffCheck(bool isBuff,List<AreaSkillInfo> infoList)
        {
            bool result = false;
            foreach (var info in infoList)
            {
                if (info.part.buffType == BuffType.AilmentBuff)
                {
                    switch (info.part.buffAilmentType)
                    {
                        case AilmentType.FORBID_ATTACK:
                        case AilmentType.FORBID_MOVE:
                        case AilmentType.COOL_TIME_UP:
                        case AilmentType.LEVEL_UP_EXP_DOWN:
                        case AilmentType.ACTIVE_SKILL_EXP_DOWN:
                        case AilmentType.POISON:
                        case AilmentType.STAN:
                        case AilmentType.ANGER:
                        case AilmentType.DARK:
                            if (!isBuff)
                            {
                                result = true;
                            }
                            break;

                        case AilmentType.FORBID_ACTIVE_SKILL:
                        case AilmentType.EXP_BOOST:
                        case AilmentType.HEAL_AT_CONSTAN_PACE:
                        case AilmentType.DOWN_TIME_UP:
                        case AilmentType.ACTIVE_SKILL_PLUS_KNOCKBACK:
                        case AilmentType.ACTIVE_SKILL_PLUS_STAN:
                        case AilmentType.CRITICAL_PLUS_KNOCKBACK:
                        case AilmentType.CRITICAL_PLUS_STAN:
                        case AilmentType.COMPATI_ATTRIBUTE_PLUS_DAMAGE_PAR:
                        case AilmentType.SPECIFC_ATTACK_CRITICAL_SKILL_EXP_GET:
                        case AilmentType.SPECIALTY_ATTACK_CRITICAL_SKILL_EXP_GET:
                        case AilmentType.SPECIALTY_ATTACK_CRITICAL_RATE_UP:
                        case AilmentType.SPECIFC_DEFENSE_DAMAGE_CUT:
                        case AilmentType.SPECIFC_DEFENSE_TARGET_CRITICAL_RATE_DOWN:
                        case AilmentType.SPECIFC_DESTROY_HEAL:
                        case AilmentType.SPECIFC_DESTROY_EXP_GET:
                        case AilmentType.RESISTANCE_MOVE_SPEED_DOWN:
                        case AilmentType.RESISTANCE_FORBID_MOVE:
                        case AilmentType.RESISTANCE_ATTACK_PACE_DOWN:
                        case AilmentType.RESISTANCE_FORBID_ATTACK:
                        case AilmentType.RESISTANCE_POISON:
                        case AilmentType.RESISTANCE_DARK:
                        case AilmentType.RESISTANCE_ANGER:
                        case AilmentType.RESISTANCE_FORBID_ACTIVE_SKILL:
                        case AilmentType.RESISTANCE_LEVEL_UP_EXP_DOWN:
                        case AilmentType.RESISTANCE_ACTIVE_SKILL_EXP_DOWN:
                        case AilmentType.RESISTANCE_STAN:
                            if (isBuff)
                            {
                                result = true;
                            }
                            break;
                    }

                }
                else if (info.part.attack > 0)
                {
                    if (isBuff)
                    {
                        result = true;
                    }
                }
                else
                {
                    if (!isBuff)
                    {
                        result = true;
                    }
                }

                // result never goes back to false, so the loop can stop at the first match.
                if (result)
                    break;
            }

            return result;
        }

        /// <summary>
        /// Appends the area to the first set that matches all three keys, or creates a new set when
        /// none matches. An owner's front and back parts therefore live in separate sets.
        /// </summary>
        public void SetAreaSkillPart(bool isPlayer,int ownerId,bool isFront, AreaSkillInfo area) {
            if(haveSkills.Count > 0) {
                var list = haveSkills.ToList();
                list = list.Where(e => e.IsPlayer == isPlayer && e.OwnerId == ownerId && e.IsFront == isFront).ToList();

                if(list == null || list.Count <= 0) {
                    SkillPartSet set = new SkillPartSet(isPlayer,ownerId,isFront,area);
                    haveSkills.Add(set);
                }else {
                    var add = list.First();
                    add.AreaInfos.Add(area);
                }
            } else {
                SkillPartSet set = new SkillPartSet(isPlayer,ownerId,isFront,area);
                haveSkills.Add(set);
            }
        }

        /// <summary>
        /// Strips every part of this owner's sets from every pair and every enemy in the managers,
        /// whether or not they are inside this zone, and then drops the sets. The sets must be
        /// removed last, because the loops above read their parts.
        /// </summary>
        public void Remove(bool isPlayer,int ownerId) {
            if(haveSkills == null || haveSkills.Count <= 0){
                return;
            }

            var list = haveSkills.Where(e => e.IsPlayer == isPlayer && e.OwnerId == ownerId);
            var ss = list.ToList();
            if(ss == null || ss.Count <= 0) {
                return;
            }

            foreach(var pair in PlayerManager.Instance.Pairs.Values) {
                foreach(var set in ss) {
                    foreach(var info in set.AreaInfos) {
                        pair.GetComponent<StatusManager>().RemoveAreaBuffPart(info.part);
                    }
                    set.Enables = false;
                }
            }

            foreach(var enm in EnemyManager.Instance.Enemys.Values) {
                foreach(var set in ss) {
                    foreach(var info in set.AreaInfos) {
                        enm.GetComponent<StatusManager>().RemoveAreaBuffPart(info.part);
                    }
                    set.Enables = false;
                }
            }

            // Drops both the front and the back set of this owner.
            haveSkills.RemoveAll(e => e.IsPlayer == isPlayer && e.OwnerId == ownerId);
        }

        /// <summary>
        /// Only records the owner; the icons change on the next Update.
        /// </summary>
        public void Show(bool isPlayer,int ownerId) {
            this.tapIsPlayer = isPlayer;
            this.tapOwnerId = ownerId;
            isView = true;
        }

        public void Hide() {
            isView = false;
        }

        /// <summary>
        /// Returns a new list, so callers may change it freely. A NONE argument matches neither
        /// branch and returns an empty list.
        /// </summary>
        public List<int> GetTargetIds(ZONE_GET_TYPE getType = ZONE_GET_TYPE.PLAYER) {
            List<int> result = new List<int>();

            if(getType == ZONE_GET_TYPE.ENEMY){
                // IDs that are no longer keys in the manager dictionaries are removed first. The
                // ToList copy lets the removal run without changing the sequence being enumerated.
                var rmList = enemys.Where(e => !EnemyManager.Instance.Enemys.ContainsKey(e)).ToList();
                rmList.ForEach(e => {
                    enemys.Remove(e);
                });
                result.AddRange(enemys);
            }

            if(getType == ZONE_GET_TYPE.PLAYER) {
                var rmList = playerPairs.Where(e => !PlayerManager.Instance.Pairs.ContainsKey(e)).ToList();
                rmList.ForEach(e => {
                    playerPairs.Remove(e);
                });
                result.AddRange(playerPairs);
            }

            return result;
        }

        void OnTriggerEnter2D(Collider2D other)
        {
            EnemyEnter(other);
            PlayerPairEnter(other);
        }

        /// <summary>
        /// Runs the enter logic on every stay callback. The Contains checks make this a no-op for
        /// objects already tracked, so an enemy first rejected for its position is added once it
        /// moves into range.
        /// </summary>
        void OnTriggerStay2D(Collider2D other)
        {
            OnTriggerEnter2D(other);
        }

        void OnTriggerExit2D(Collider2D other)
        {
            EnemyExit(other);
            PlayerPairExit(other);
        }

        void EnemyEnter(Collider2D other) {
            // Enemies are recognised by a GameObject name that contains "Enemy".
            if(other.name.IndexOf("Enemy") < 0){
                return;
            }

            Enemy enm = other.GetComponent<Enemy>();

            if(enm != null && !enemys.Contains(enm.GetInstanceID())) {
                // Only enemies with currentGameX from 3 to 10 inclusive are recorded. An enemy at
                // 2 is skipped now but is checked again on each stay callback, and is added once
                // it reaches 3.
                if(enm.currentGameX < 3 || enm.currentGameX > 10) {
                    return;
                }

                enemys.Add(enm.GetInstanceID());
                var set = haveSkills.ToList();
                // Applies only non-player sets whose OwnerId equals this enemy's own instance ID.
                var partSets = set.Where(e => !e.IsPlayer && e.OwnerId == enm.GetInstanceID() );
                
                foreach(var partSet in partSets) {
                    foreach(var info in partSet.AreaInfos) {
                        if(TargetCheckEnemy(info.part,enm)) {
                            enm.GetComponent<StatusManager>().AddAreaBuffPart(info.part);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes the enemy and its parts no matter what currentGameX is, including parts that
        /// were never added on entry.
        /// </summary>
        void EnemyExit(Collider2D other) {
            if(other.name.IndexOf("Enemy") < 0){
                return;
            }

            Enemy enm = other.GetComponent<Enemy>();

            if(enm != null) {
                enemys.Remove(enm.GetInstanceID());
                var set = haveSkills.ToList();
                var partSets = set.Where(e => !e.IsPlayer && e.OwnerId == enm.GetInstanceID() );
                
                foreach(var partSet in partSets) {
                    foreach(var info in partSet.AreaInfos) {
                        enm.GetComponent<StatusManager>().RemoveAreaBuffPart(info.part);
                    }
                }
            }
        }

        void PlayerPairEnter(Collider2D other) {
            if(other.name.IndexOf("PlayerPair") < 0){
                return;
            }

            PlayerPair pair = other.GetComponent<PlayerPair>();

            if(pair != null && !playerPairs.Contains(pair.PairId)) {
                playerPairs.Add(pair.PairId);
                var set = haveSkills.ToList();
                // Uses every player-side set, whatever its owner.
                var partSets = set.Where(e => e.IsPlayer);
                
                foreach(var partSet in partSets) {
                    foreach(var info in partSet.AreaInfos) {
                        if(TargetCheckPair(info.part,pair)) {
                            pair.GetComponent<StatusManager>().AddAreaBuffPart(info.part);
                        }
                    }
                    // Set even when TargetCheckPair rejected every part in the set.
                    partSet.Enables = true;
                }
            }

        }

        /// <summary>
        /// Removes all player-side parts from the leaving pair and marks each such set disabled,
        /// whatever the owner.
        /// </summary>
        void PlayerPairExit(Collider2D other) {
           if(other.name.IndexOf("PlayerPair") < 0){
                return;
            }

            PlayerPair pair = other.GetComponent<PlayerPair>();

            if(pair != null) {
                playerPairs.Remove(pair.PairId);
                var set = haveSkills.ToList();
                var partSets = set.Where(e => e.IsPlayer);
                foreach(var partSet in partSets) {
                    foreach(var info in partSet.AreaInfos) {
                        pair.GetComponent<StatusManager>().RemoveAreaBuffPart(info.part);
                    }
                    partSet.Enables = false;
                }
            }

        }

        /// <summary>
        /// A part passes when its attribute is NONE or equals the pair's attribute. If a target
        /// attack type is set, the front chara or the optional back chara must also have that
        /// attack range. An attack type outside the three cases leaves isBak false and rejects the
        /// part.
        /// </summary>
        bool TargetCheckPair(SkillPartInfo part,PlayerPair pair) {
            //Attribute
            if(part.attributeType != AttributeType.NONE && pair.AttributeType != part.attributeType){
                return false;
            }

            if(part.targetAttackType != 0) {
                bool isBak = false;
                switch(part.targetAttackType) {
                    case AttackType.SHORT:
                        if((pair.CharaFront.isShortAttack) ||
                        (pair.CharaBack != null && pair.CharaBack.isShortAttack)){
                            isBak = true;
                        }
                    break;

                    case AttackType.MIDLE:
                        if((pair.CharaFront.isMiddleAttack) ||
                        (pair.CharaBack != null && pair.CharaBack.isMiddleAttack)){
                            isBak = true;
                        }
                    break;

                    case AttackType.LONG:
                        if((pair.CharaFront.isLongAttack) ||
                        (pair.CharaBack != null && pair.CharaBack.isLongAttack)){
                            isBak = true;
                        }
                    break;
                }

                if(!isBak){
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// For enemies only the attribute rule applies: NONE or the same attribute as the enemy.
        /// </summary>
        bool TargetCheckEnemy(SkillPartInfo part,Enemy enemy) {
            //Attribute
            if(part.attributeType != AttributeType.NONE && enemy.attributeType != part.attributeType){
                return false;
            }

            return true;
        }
    }
}
