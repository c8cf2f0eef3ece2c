/*
 * Shows the area used for the SELF_PAIR and SELF_CHARA area types. SetSize only picks the sprite
 * and alpha for the sprite type; the width, height, angle and moveX arguments do not affect this
 * area.
 */
using UnityEngine;

namespace Battle.BattleMain
{
    public class SkillSearchAreaSame : SkillSearchAreaBase
    {
        [SerializeField]
        private SpriteRenderer render;

        [SerializeField]
        private Sprite activeSprite;

        [SerializeField]
        private Sprite enemyActiveSprite;

        [SerializeField]
        private Sprite buffSprite;

        [SerializeField]
        private Sprite debuffSprite;

        /// <summary>
        /// Opacity per sprite type, written into alpha while RGB is kept.
        /// </summary>
        float activeAlpha = 0.8f;
        float enemyActiveAlpha = 1.0f;
        float buffAlpha = 0.6f;
        float debuffAlpha = 0.6f;

        /// <summary>
        /// With an unlisted sprite type, the sprite stays as it is and the same colour is written
        /// back.
        /// </summary>
        public override void SetSize(float whide, float height, float rote, float moveX, SpriteType spriteType)
        {
            var color = render.color;
            switch (spriteType)
            {
                case SpriteType.PlayerActive:
                    render.sprite = activeSprite;
                    color.a = activeAlpha;
                    break;
                case SpriteType.EnemyActive:
                    render.sprite = enemyActiveSprite;
                    color.a = enemyActiveAlpha;
                    break;
                case SpriteType.Buff:
                    render.sprite = buffSprite;
                    color.a = buffAlpha;
                    break;
                case SpriteType.Debuff:
                    render.sprite = debuffSprite;
                    color.a = debuffAlpha;
                    break;
            }
            render.color = color;
        }
    }
}
