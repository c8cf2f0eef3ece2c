/*
 * Keeps effect renderers layered around a character by following the parent's world Y, using the
 * same 20000 - floor(y*1000) base order.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// キャラクターの背面に表示するエフェクトのY座標による深度変更。
/// </summary>
public class CharaStageEffectLayerChange : MonoBehaviour
{

    [SerializeField]
    private List<Renderer> backParticleRenderers;

    [SerializeField]
    private List<Renderer> frontParticleRenders;

    private string sortingLayerName = "Chara";

    private Transform targetTrans;
    private float oldPosY;
    private SpriteRenderer render;
    private int sortingOrder;
    private int defOrder = 10000;

    private void Awake()
    {
        // The parent is the tracked object, so this component has to sit on a child of the
        // character.
        targetTrans = transform.parent;
    }

    private void Update()
    {
        if (targetTrans.position.y != oldPosY)
        {
            // E.g. a parent at y 2 gives a base of 18000.
            int newSortingOrder = defOrder + (defOrder - Mathf.FloorToInt((targetTrans.position.y) * 1000));
            UpdateOrder(newSortingOrder);
            oldPosY = targetTrans.position.y;
        }
    }

    /// <summary>
    /// キャラ同士のレイヤー順を更新
    /// </summary>
    private void UpdateOrder(int sortingOrder)
    {
        // Back renderers go 100 below the base and front ones 300 above, all on the Chara layer: a
        // base of 18000 gives 17900 and 18300.
        foreach (Renderer backParticleRenderer in backParticleRenderers)
        {
            backParticleRenderer.sortingLayerName = sortingLayerName;
            backParticleRenderer.sortingOrder = sortingOrder - 100;
        }

        foreach (Renderer frontParticleRenderer in frontParticleRenders)
        {
            frontParticleRenderer.sortingLayerName = sortingLayerName;
            frontParticleRenderer.sortingOrder = sortingOrder + 300;
        }
    }
}
