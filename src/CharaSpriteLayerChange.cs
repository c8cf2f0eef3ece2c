/*
 * Draws sprites lower on screen in front of higher ones by deriving the SpriteRenderer's sorting
 * order from world Y, recomputed only when Y changes.
 */
using UnityEngine;

public class CharaSpriteLayerChange : MonoBehaviour
{
    private float oldPosY;
    private SpriteRenderer render;
    private int defOrder = 10000;

    private void Awake()
    {
        render = gameObject.GetComponent<SpriteRenderer>();
    }

    private void Start()
    {
        gameObject.layer = LayerMask.NameToLayer("TouchCharaObject");
    }

    private void Update()
    {
        if (transform.position.y != oldPosY)
        {
            // The order is 20000 - floor(y*1000): y 1.25 gives 18750, y 2 gives 18000.
            render.sortingOrder = defOrder + (defOrder - Mathf.FloorToInt(transform.position.y * 1000));
            oldPosY = transform.position.y;
        }
    }
}
