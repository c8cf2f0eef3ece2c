/*
 * Shows one of two grid sprites, or none, on the object's SpriteRenderer. Awake clears the sprite
 * to match the initial NONE state, and SetType returns early when the type is unchanged, so the
 * sprite is reassigned only on a real change. Any value other than PAIR or ENEMY clears it.
 */
using UnityEngine;

namespace BattleMain
{
    public class GridPosController : MonoBehaviour
    {
        public Sprite EnemyGridSprite;
        public Sprite PairGridSprite;
        GridViewType viewType;
        bool isPlayer;
        SpriteRenderer render;

        public enum GridViewType : int{
            NONE = 0,
            PAIR,
            ENEMY,
        }

        void Awake()
        {
            render = GetComponent<SpriteRenderer>();
            render.sprite = null;
        }

        public void SetType(GridViewType t)
        {
            if(t == viewType)
                return;

            if(t == GridViewType.PAIR)
                render.sprite = PairGridSprite;
            else if(t == GridViewType.ENEMY)
                render.sprite = EnemyGridSprite;
            else
                render.sprite = null;

            viewType = t;
        }
    }
}
