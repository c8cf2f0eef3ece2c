/*
 * Draws a straight rectangular search area by scaling one child piece to the part's width and
 * height, setting the z rotation, and choosing a sprite and alpha from the sprite type. The
 * object's position is not changed here.
 */
using UnityEngine;

namespace Battle.BattleMain
{
    public class SkillSearchAreaLine : SkillSearchAreaBase
    {
        public GameObject lineObj;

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
        /// Opacity per sprite type; enemy active areas are fully opaque and buff or debuff areas
        /// are the most transparent.
        /// </summary>
        float activeAlpha = 0.8f;
        float enemyActiveAlpha = 1.0f;
        float buffAlpha = 0.6f;
        float debuffAlpha = 0.6f;

        /// <summary>
        /// The child's x and y scale are set directly to width and height. The root's z angle is
        /// replaced with rote.
        /// </summary>
        public override void SetSize(float whide, float height, float rote, float moveX, SpriteType spriteType)
        {
            var scale = lineObj.transform.localScale;
            scale.x = whide;
            scale.y = height;
            lineObj.transform.localScale = scale;
            var angle = base.transform.localEulerAngles;
            angle.z = rote;
            base.transform.localEulerAngles = angle;
            // The colour is read before the switch so that only alpha changes. For a sprite type
            // not listed, the sprite stays and the same colour is written back.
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
