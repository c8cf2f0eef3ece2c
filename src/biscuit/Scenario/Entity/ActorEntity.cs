/*
 * Holds the state a scenario actor shares with the scenario code: a name, visibility, a set of
 * related actors with lip-sync delays, and a queue of timed lip-sync volumes. SetLipSyncRelation
 * builds the relation set and ignores repeats of the same actor. AddLipSyncVolume enqueues
 * volumes, and CheckOtherLipSyncVolume counts all of them down by the frame time on each call.
 * That call then takes at most one due volume out into currentExecuteLiipSyncVolume. The visual
 * overrides here have empty bodies, and subclasses can replace them because they are virtual.
 */
using System;
using System.Collections.Generic;
using biscuit.Scenario.Common;
using DG.Tweening;
using P31RestKit;
using UnityEngine;
using UnityEngine.UI;

namespace biscuit.Scenario.Entity
{
    public class ActorEntity : BaseEntity
    {
        public override Type Type { get { return typeof(ActorEntity); } }

        public VoiceData Voice { get; set; }

        /// <summary>
        /// Contains relies on LipSyncRelation.Equals, which compares only the entity, so this list
        /// holds at most one relation per actor.
        /// </summary>
        protected List<LipSyncRelation> lipsyncRelations = new List<LipSyncRelation>();
        /// <summary>
        /// Pending volumes whose time fields are decremented in place by CheckOtherLipSyncVolume
        /// until they are due.
        /// </summary>
        protected List<LipSyncVolume> lipsyncVolumes = new List<LipSyncVolume>();
        /// <summary>
        /// Reset to null at the start of every check, then set to the first due volume in list
        /// order, if any.
        /// </summary>
        protected LipSyncVolume currentExecuteLiipSyncVolume;

        protected class LipSyncRelation
        {
            public LipSyncRelation(ActorEntity entity, float delay)
            {
                this.entity = entity;
                this.delay = delay;
            }

            public ActorEntity entity { get; private set; }
            public float delay { get; private set; }

            /// <summary>
            /// Equality ignores delay, so relations to the same actor with different delays count
            /// as duplicates.
            /// </summary>
            public bool Equals(LipSyncRelation other)
            {
                if (other == null)
                    return false;
                return entity == other.entity;
            }
            public override bool Equals(object obj)
            {
                return Equals(obj as LipSyncRelation);
            }
            public override int GetHashCode()
            {
                // The hash uses the entity alone, which keeps it consistent with Equals.
                return entity.GetHashCode();
            }
        }
        public class LipSyncVolume
        {
            public float volume;
            public float time;

            public LipSyncVolume(float volume, float time)
            {
                this.volume = volume;
                this.time = time;
            }
        }

        public override void Setup(string name)
        {
            this.Name = name;
        }

        public override void SetShow(bool flg, float duration = 0f, Action onFinish = null)
        {
            // Only the flag is forwarded, so the change is immediate and onFinish is not invoked
            // here.
            base.SetShow(flg);
        }
        public virtual void SetEye(string motion)
        {
        }

        public override void DoFade(float startValue, float endValue, float duration, Action onFinish = null)
        {
        }

        public virtual void SetAngle(float angleX, float angleY, float duration, Action onFinish = null)
        {
        }

        public virtual void SetBodyAngle(float targetX, float duration, Action onFinish = null)
        {
        }

        public override void DoCrossFade(BaseEntity after, float duration, Action onFinish = null)
        {
        }

        public override void SetColor(float r, float g, float b, float a)
        {
        }

        public override void SetColor(float r, float g, float b, float a, float duration, string ease, Action onFinish = null)
        {
        }

        public virtual void SetLipSyncRelation(ActorEntity entity, float delay)
        {
            // NOTE: 重複を除去する。
            var relation = new LipSyncRelation(entity, delay);
            if (!lipsyncRelations.Contains(relation))
            {
                lipsyncRelations.Add(relation);
            }
        }

        public virtual void ClearLipSyncRelation()
        {
            lipsyncRelations.Clear();
        }

        public virtual void AddLipSyncVolume(LipSyncVolume volume)
        {
            lipsyncVolumes.Add(volume);
        }

        public virtual void CheckOtherLipSyncVolume()
        {
            currentExecuteLiipSyncVolume = null;
            // Every volume is decremented, not just the chosen one. With times 0.01 and 0.02 and a
            // deltaTime of 0.03, both reach zero or below. The first is taken now, and the second,
            // already at -0.01, is taken on the next call.
            foreach (var volume in lipsyncVolumes)
            {
                volume.time -= Time.deltaTime;
                if (volume.time <= 0f && currentExecuteLiipSyncVolume == null)
                {
                    currentExecuteLiipSyncVolume = volume;
                }
            }

            // volumeが実行出来た場合は、実行したvolumeを削除します。
            if (currentExecuteLiipSyncVolume != null) {
                // The removal happens after the loop because removing from a List during foreach
                // makes the enumerator throw.
                lipsyncVolumes.Remove(currentExecuteLiipSyncVolume);
            }
        }
    }
}
