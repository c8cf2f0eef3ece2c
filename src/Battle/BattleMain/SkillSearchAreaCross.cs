/*
 * Draws a cross-shaped search area from three child pieces: a horizontal bar plus an upper and a
 * lower arm. SetSize scales the bar and the arms from the part's width and height, pushes each arm
 * away from the centre, sets the z rotation, and shifts the whole area sideways by moveX. It then
 * gives all three pieces the sprites and alpha of one of four sprite sets, chosen by the sprite
 * type.
 */
using System;
using UnityEngine;

namespace Battle.BattleMain
{
    public class SkillSearchAreaCross : SkillSearchAreaBase
    {
        /// <summary>
        /// Base vertical extent of an arm piece; half of it is the unit used to push the arms away
        /// from the centre.
        /// </summary>
        private float gh = 2.4f;

        public GameObject lineObj;
        public GameObject upObj;
        public GameObject downObj;

        /// <summary>
        /// The three sprites for the up arm, bar and down arm, kept together so all pieces switch
        /// style as a group.
        /// </summary>
        [Serializable]
        public class CrossSpriteSet
        {
            public Sprite UpSprite;
            public Sprite LineSprite;
            public Sprite DownSprite;
        }

        [SerializeField]
        private CrossSpriteSet ActiveSprites;

        [SerializeField]
        private CrossSpriteSet EnemyActiveSprites;

        [SerializeField]
        private CrossSpriteSet BuffSprites;

        [SerializeField]
        private CrossSpriteSet DebuffSprites;

        public float ww = 1f;
        public float hh = 1f;
        public float rr = 1f;

        /// <summary>
        /// Opacity used for each sprite type. Only alpha is changed; the renderer's RGB is kept.
        /// </summary>
        float activeAlpha = 0.8f;
        float enemyActiveAlpha = 1.0f;
        float buffAlpha = 0.6f;
        float debuffAlpha = 0.6f;

        /// <summary>
        /// 更新
        /// </summary>
        void Update()
        {
        }

        /// <summary>
        /// The bar's x scale is whide * 2 + 1, so whide 2 gives 5. The arms' y scale is height.
        /// Each arm's centre sits at 1.2 + 1.2 * height from the middle, so height 3 puts the up
        /// arm at y 4.8 and the down arm at -4.8. The rotation replaces z outright instead of
        /// adding to it, while moveX is added to the current world x, so calling this twice shifts
        /// the area twice.
        /// </summary>
        public override void SetSize(float whide, float height, float rote, float moveX, SpriteType spriteType)
        {
            var scale = lineObj.transform.localScale;
            scale.x = whide * 2f + 1f;
            lineObj.transform.localScale = scale;
            var scaleUp = upObj.transform.localScale;
            scaleUp.y = height;
            upObj.transform.localScale = scaleUp;
            var scaleDown = downObj.transform.localScale;
            scaleDown.y = height;
            downObj.transform.localScale = scaleDown;

            var localY = gh / 2f;
            var posUp = upObj.transform.localPosition;
            posUp.y = localY + localY * height;
            upObj.transform.localPosition = posUp;
            var posDown = downObj.transform.localPosition;
            posDown.y = ((localY + localY * height) * -1f);
            downObj.transform.localPosition = posDown;

            var angle = base.transform.localEulerAngles;
            angle.z = rote;
            base.transform.localEulerAngles = angle;

            var newPos = this.transform.position;
            newPos.x += moveX;
            this.transform.position = newPos;

            // A sprite type not listed here leaves all three pieces with their current sprites and
            // alpha.
            switch (spriteType)
            {
                case SpriteType.PlayerActive:
                    SetSprite(upObj, ActiveSprites.UpSprite, activeAlpha);
                    SetSprite(lineObj, ActiveSprites.LineSprite, activeAlpha);
                    SetSprite(downObj, ActiveSprites.DownSprite, activeAlpha);
                    break;
                case SpriteType.EnemyActive:
                    SetSprite(upObj, EnemyActiveSprites.UpSprite, enemyActiveAlpha);
                    SetSprite(lineObj, EnemyActiveSprites.LineSprite, enemyActiveAlpha);
                    SetSprite(downObj, EnemyActiveSprites.DownSprite, enemyActiveAlpha);
                    break;
                case SpriteType.Buff:
                    SetSprite(upObj, BuffSprites.UpSprite, buffAlpha);
                    SetSprite(lineObj, BuffSprites.LineSprite, buffAlpha);
                    SetSprite(downObj, BuffSprites.DownSprite, buffAlpha);
                    break;
                case SpriteType.Debuff:
                    SetSprite(upObj, DebuffSprites.UpSprite, debuffAlpha);
                    SetSprite(lineObj, DebuffSprites.LineSprite, debuffAlpha);
                    SetSprite(downObj, DebuffSprites.DownSprite, debuffAlpha);
                    break;
            }
        }

        /// <summary>
        /// The object must carry a SpriteRenderer. The colour is read, only its alpha is changed,
        /// and it is written back.
        /// </summary>
        public void SetSprite(GameObject obj, Sprite sprite, float alpha)
        {
            var render = obj.GetComponent<SpriteRenderer>();
            render.sprite = sprite;
            var color = render.color;
            color.a = alpha;
            render.color = color;
        }
    }
}
