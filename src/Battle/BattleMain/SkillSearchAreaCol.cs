/*
 * Shapes a line-shaped skill area. SetSize scales the child lineObj to the given width and height,
 * sets this object's z rotation, and shifts its world x by moveX. It then picks the sprite and
 * alpha for the sprite type.
 */
using UnityEngine;

namespace Battle.BattleMain
{
	public class SkillSearchAreaCol : SkillSearchAreaBase
	{
		public GameObject lineObj;

		[SerializeField] private SpriteRenderer render;
		[SerializeField] private Sprite activeSprite;
		[SerializeField] private Sprite enemyActiveSprite;
		[SerializeField] private Sprite buffSprite;
		[SerializeField] private Sprite debuffSprite;

		private float activeAlpha = 0.8f;
		private float enemyActiveAlpha = 1.0f;
		private float buffAlpha = 0.6f;
		private float debuffAlpha = 0.6f;

		public override void SetSize (float whide, float height, float rote, float moveX, SkillSearchAreaBase.SpriteType spriteType) {
			// Scaling is applied to lineObj, while rotation and offset are applied to this
			// transform.
			Vector3 scale = this.lineObj.transform.localScale;
			scale.x = whide;
			scale.y = height;
			this.lineObj.transform.localScale = scale;

			Vector3 angle = this.transform.localEulerAngles;
			angle.z = rote;
			this.transform.localEulerAngles = angle;

			Vector3 pos = this.transform.position;
			// The x shift is added to the current position. Calling SetSize twice with moveX 0.5
			// moves the area 1 unit in total.
			pos.x += moveX;
			this.transform.position = pos;

			Color col = render.color;

			// A sprite type outside the four cases keeps the current sprite and alpha.
			switch (spriteType) {
			case SkillSearchAreaBase.SpriteType.PlayerActive:
				render.sprite = activeSprite;
				col.a = activeAlpha;
				break;

			case SkillSearchAreaBase.SpriteType.EnemyActive:
				render.sprite = enemyActiveSprite;
				col.a = enemyActiveAlpha;
				break;

			case SkillSearchAreaBase.SpriteType.Buff:
				render.sprite = buffSprite;
				col.a = buffAlpha;
				break;

			case SkillSearchAreaBase.SpriteType.Debuff:
				render.sprite = debuffSprite;
				col.a = debuffAlpha;
				break;
			}

			this.render.color = col;
		}
	}
}
