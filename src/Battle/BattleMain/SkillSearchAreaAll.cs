/*
 * Sets up the field-wide skill area. SetSize only picks a sprite and alpha for the given sprite
 * type and ignores its size, rotation and offset arguments. Each frame, the object's y is pinned
 * to the world y of grid cell (0, 1), which is cached in Start.
 */
using UnityEngine;

namespace Battle.BattleMain
{
	public class SkillSearchAreaAll : SkillSearchAreaBase
	{
		private float centerPosY;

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
			Color col = render.color;

			// A sprite type outside the four cases keeps the current sprite and applies the
			// renderer's existing alpha unchanged.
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

		void Start () {
			this.centerPosY = BattleGridManager.Instance.GetPosition (0, 1).y;
		}
		
		void Update () {
			Vector3 pos = this.transform.position;
			pos.y = this.centerPosY;
			this.transform.position = pos;
		}
	}
}
