/*
 * Sets a sprite's sorting order from its root's world y so that lower objects draw in front. Awake
 * caches the renderer and its original order. Init sets the root, moves the sprite to the "Chara"
 * layer and resets the cached y. Init must run before Update, because Update reads rootTrans.
 */
using UnityEngine;


public class EnemySpriteSortingLauyerChanger : MonoBehaviour {

    private Transform rootTrans;
    private int defOrder = 10000;
    private int defSortingOrder;
    private SpriteRenderer render;
    private float oldPosY;
    //========================================
    //
    //  パブリックメソッド.

    /// <summary>
    /// 初期化.
    /// </summary>
    public void Init(Transform trans) {
        rootTrans = trans;
        // MaxValue forces the first Update to recompute the order.
        oldPosY = float.MaxValue;
        render.sortingLayerName = "Chara";
    }

    /// <summary>
    /// Awake.
    /// </summary>
    void Awake() {
        render = GetComponent<SpriteRenderer>();
        this.defSortingOrder = this.render.sortingOrder;
    }

    // Use this for initialization
    void Start () {
    }
	
	// Update is called once per frame
	void Update () {
        if (oldPosY == rootTrans.position.y) {
            return;
        }
        //変更
        render.sortingOrder = defOrder + (defOrder - Mathf.FloorToInt(rootTrans.position.y * 1000.0f)) + this.defSortingOrder;
        oldPosY = rootTrans.position.y;
	}
}
