/*
 * Draws a rectangular search area that grows to the right of its origin. It matches the left-hand
 * variant step for step, except that the child's x offset is positive. SetSize scales the piece,
 * slides it right for widths above 1, sets the z rotation, adds moveX to the world x, and picks a
 * sprite and alpha by sprite type.
 */
using UnityEngine;

namespace Battle.BattleMain
{
    public class SkillSearchAreaLineRight : SkillSearchAreaBase
    {
        /// <summary>
        /// Base size for the slide distance; half of it, 1.2, is scaled by the width.
        /// </summary>
        private float gh = 2.4f;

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
        /// Opacity per sprite type, applied to alpha only.
        /// </summary>
        float activeAlpha = 0.8f;
        float enemyActiveAlpha = 1.0f;
        float buffAlpha = 0.6f;
        float debuffAlpha = 0.6f;

        public override void SetSize(float whide, float height, float rote, float moveX, SpriteType spriteType)
        {
            var scale = lineObj.transform.localScale;
            scale.x = whide;
            scale.y = height;
            lineObj.transform.localScale = scale;
            // Only widths above 1 move the child. For whide 3, c is 3.6 and the child's local x
            // becomes 3 - 1 + 3.6 = 5.6.
            if (whide > 1f)
            {
                var lpos = gh / 2;
                var pos = lineObj.transform.localPosition;
                var c = lpos * whide;
                pos.x = whide - 1f + c;
                lineObj.transform.localPosition = pos;
            }
            // The rotation replaces z, while the shift below adds to the world x, so calling
            // SetSize again shifts the area again.
            var angle = base.transform.localEulerAngles;
            angle.z = rote;
            base.transform.localEulerAngles = angle;

            var newPos = this.transform.position;
            newPos.x += moveX;
            this.transform.position = newPos;

            // Reading the colour first keeps its RGB. An unlisted sprite type leaves the sprite as
            // it was.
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
