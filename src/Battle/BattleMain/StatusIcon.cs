/*
 * A UI image for one status icon that swaps its sprite to match a given Icon value, using a lookup
 * list filled in the inspector. Awake caches the Image on the same object, so ChangeIcon must be
 * called after Awake.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Battle.BattleMain
{
    /// <summary>
    /// ステータスアイコンのクラス
    /// </summary>
    public class StatusIcon : MonoBehaviour
    {
        /// <summary>
        /// One inspector row pairing an Icon value with the sprite shown for it.
        /// </summary>
        [Serializable]
        public class StatusIconSet
        {
            public Icon icon;
            public Sprite sprite;
        }

        /// <summary>
        /// アイコンの種類
        /// </summary>
        public enum Icon
        {
            /// <summary>
            /// Unity serializes enum fields as integers, so inserting or reordering members shifts
            /// what saved StatusIconSet rows refer to.
            /// </summary>
            AttackUp,
            AttackDown,
            DefenceUp,
            DefenceDown,
            MoveSpeedUp,
            MoveSpeedDown,
            CriticalUp,
            CriticalDown,
            FootingUp,
            FootingDown,
            ActiveSkillBan,
            Heal,
            AttackBan,
            MoveBan,
            AttackPaceUp,
            AttackPaceDown,
            ActiveCoolTimeUp,
            LevelUpExpDown,
            ActiveSkillExpDown,
            Poison,
            Anger,
            Stan,
            Dark,
            DamageCutUp,
            DamageCutDown,
            MaxHpUp,
            MaxHpDown,
        }

        /// <summary>
        /// アイコン用画像のリスト
        /// </summary>
        public List<StatusIconSet> icons;

        /// <summary>
        /// アイコン用画像
        /// </summary>
        Image image;

        void Awake()
        {
            image = GetComponent<Image>();
        }

        /// <summary>
        /// アイコンを変更
        /// </summary>
        /// <param name="icon"></param>
        public void ChangeIcon(Icon icon)
        {
            // The first matching row wins when an icon appears more than once; with no match the
            // image is hidden, and a match sets the sprite without touching enabled.
            var iconData = icons.Where(e => e.icon == icon).FirstOrDefault();
            if (iconData == null)
            {
                image.enabled = false;
                return;
            }

            image.sprite = iconData.sprite;
        }

    } // class StatusIcon
} // namespace Battle.BattleMain
