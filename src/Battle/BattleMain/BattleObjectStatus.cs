/*
 * Holds a set of fifteen float battle stats, pairs such a set with the battle time at which it
 * expires, and keeps a list of these timed sets whose stats are read back as per-field totals. A
 * caller adds sets with an end time, may remove a set by reference, and calls EndCheck to drop
 * sets that are past their end time against GameTime.BattleTime. Until EndCheck runs, expired sets
 * still count in every total. Each total loops over the whole list on every read, and an empty
 * list gives 0.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Battle.BattleMain
{
    /// <summary>
    /// A plain bag of stat values with public setters. Nothing here checks ranges, so negative
    /// values are kept and summed like any other.
    /// </summary>
    public class BattleObjectStatus
    {
        public float maxHp { get; set; }
        public float attack { get; set; }
        public float attackPace { get; set; }
        public float attackRadius { get; set; }
        public float mass { get; set; }
        public float defense { get; set; }
        public float moveSpeed { get; set; }
        public float avoidRate { get; set; }
        public float hitRate { get; set; }
        public float criticalRate { get; set; }
        public float criticalPlusRate { get; set; }
        public float footing { get; set; }
        public float kikiDamageStopRate { get; set; }
        public float radius { get; set; }
        public float knockbackCapacity { get; set; }

        /// <summary>
        /// Zero is the neutral value when sets are added together, as the BattleObjectStatuses
        /// totals do.
        /// </summary>
        public void init()
        {
            this.maxHp = 0;
            this.attack = 0;
            this.attackPace = 0;
            this.attackRadius = 0;
            this.mass = 0;
            this.defense = 0;
            this.moveSpeed = 0;
            this.avoidRate = 0;
            this.hitRate = 0;
            this.criticalRate = 0;
            this.criticalPlusRate = 0;
            this.footing = 0;
            this.kikiDamageStopRate = 0;
            this.radius = 0;
            this.knockbackCapacity = 0;
        }

        /// <summary>
        /// One is the value that leaves a product unchanged. This differs from init, which uses
        /// zero.
        /// </summary>
        public void initForMul()
        {
            this.maxHp = 1;
            this.attack = 1;
            this.attackPace = 1;
            this.attackRadius = 1;
            this.mass = 1;
            this.defense = 1;
            this.moveSpeed = 1;
            this.avoidRate = 1;
            this.hitRate = 1;
            this.criticalRate = 1;
            this.criticalPlusRate = 1;
            this.footing = 1;
            this.kikiDamageStopRate = 1;
            this.radius = 1;
            this.knockbackCapacity = 1;
        }
    }

    /// <summary>
    /// Stores the status by reference, so later changes to that BattleObjectStatus object show up
    /// in the totals while the entry is held.
    /// </summary>
    public class BattleObjectStatusEndTime
    {
        public BattleObjectStatusEndTime(float endTime, BattleObjectStatus status)
        {
            this.endTime = endTime;
            this.status = status;
        }

        public float endTime { get; private set; }
        public BattleObjectStatus status { get; private set; }
    }

    public class BattleObjectStatuses
    {
        /// <summary>
        /// Entries stay in insertion order. Nothing keeps this list sorted by end time.
        /// </summary>
        List<BattleObjectStatusEndTime> list { get; set; }

        public BattleObjectStatuses()
        {
            this.list = new List<BattleObjectStatusEndTime>();
        }

        /// <summary>
        /// Duplicates are allowed: adding the same status twice makes it count twice in every
        /// total.
        /// </summary>
        public void Add(float endTime, BattleObjectStatus status)
        {
            this.list.Add(new BattleObjectStatusEndTime(endTime, status));
        }

        /// <summary>
        /// Matches by object reference and drops every entry holding that status, whatever its end
        /// time. A status that was never added leaves the list unchanged.
        /// </summary>
        public void Remove(BattleObjectStatus status)
        {
            this.list.RemoveAll(se => se.status == status);
        }

        /// <summary>
        /// The comparison is strict: with endTime 10 and BattleTime 10 the entry is kept, and at
        /// BattleTime 10.01 it is removed. The totals never call this themselves.
        /// </summary>
        public void EndCheck()
        {
            this.list.RemoveAll(se => se.endTime < GameTime.BattleTime);
        }

        /// <summary>
        /// Sums this field over all held entries, for example attack 5 and -2 give 3. Every total
        /// below works the same way on its own field.
        /// </summary>
        public float attack
        {
            get {
                float ret = 0;
                for (int i = 0; i < this.list.Count; i++)
                {
                    ret += this.list[i].status.attack;
                }
                return ret;
            }
        }

        /// <summary>
        /// This is a sum of bonuses from the held sets only, not a full max HP on its own.
        /// </summary>
        public float maxHp
        {
            get {
                float ret = 0;
                for (int i = 0; i < this.list.Count; i++)
                {
                    ret += this.list[i].status.maxHp;
                }
                return ret;
            }
        }

        public float attackPace
        {
            get {
                float ret = 0;
                for (int i = 0; i < this.list.Count; i++)
                {
                    ret += this.list[i].status.attackPace;
                }
                return ret;
            }
        }

        public float attackRadius
        {
            get {
                float ret = 0;
                for (int i = 0; i < this.list.Count; i++)
                {
                    ret += this.list[i].status.attackRadius;
                }
                return ret;
            }
        }

        public float defense
        {
            get {
                float ret = 0;
                for (int i = 0; i < this.list.Count; i++)
                {
                    ret += this.list[i].status.defense;
                }
                return ret;
            }
        }

        public float moveSpeed
        {
            get {
                float ret = 0;
                for (int i = 0; i < this.list.Count; i++)
                {
                    ret += this.list[i].status.moveSpeed;
                }
                return ret;
            }
        }

        /// <summary>
        /// Like the other totals, this is recomputed on each read, so the cost grows with the
        /// number of entries.
        /// </summary>
        public float radius
        {
            get {
                float ret = 0;
                for (int i = 0; i < this.list.Count; i++)
                {
                    ret += this.list[i].status.radius;
                }
                return ret;
            }
        }

        public float mass
        {
            get {
                float ret = 0;
                for (int i = 0; i < this.list.Count; i++)
                {
                    ret += this.list[i].status.mass;
                }
                return ret;
            }
        }

        public float hitRate
        {
            get {
                float ret = 0;
                for (int i = 0; i < this.list.Count; i++)
                {
                    ret += this.list[i].status.hitRate;
                }
                return ret;
            }
        }

        public float avoidRate
        {
            get {
                float ret = 0;
                for (int i = 0; i < this.list.Count; i++)
                {
                    ret += this.list[i].status.avoidRate;
                }
                return ret;
            }
        }

        public float criticalRate
        {
            get {
                float ret = 0;
                for (int i = 0; i < this.list.Count; i++)
                {
                    ret += this.list[i].status.criticalRate;
                }
                return ret;
            }
        }

        public float criticalPlusRate
        {
            get {
                float ret = 0;
                for (int i = 0; i < this.list.Count; i++)
                {
                    ret += this.list[i].status.criticalPlusRate;
                }
                return ret;
            }
        }

        public float footing
        {
            get {
                float ret = 0;
                for (int i = 0; i < this.list.Count; i++)
                {
                    ret += this.list[i].status.footing;
                }
                return ret;
            }
        }

        public float kikiDamageStopRate
        {
            get {
                float ret = 0;
                for (int i = 0; i < this.list.Count; i++)
                {
                    ret += this.list[i].status.kikiDamageStopRate;
                }
                return ret;
            }
        }

        /// <summary>
        /// The last of the fifteen per-field totals. Each field of BattleObjectStatus has exactly
        /// one total here, in a different order from the field list.
        /// </summary>
        public float knockbackCapacity
        {
            get {
                float ret = 0;
                for (int i = 0; i < this.list.Count; i++)
                {
                    ret += this.list[i].status.knockbackCapacity;
                }
                return ret;
            }
        }

    }
}
