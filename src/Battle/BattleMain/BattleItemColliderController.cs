/*
 * Hands a battle item to the first player pair whose item hit collider enters this trigger, using
 * the BattleItem found on this object's parent in Awake. The pickup flag is set before the HP
 * check, so a touch by a pair with HP at or below zero also blocks every later pickup.
 */
using System;
using UnityEngine;

namespace Battle.BattleMain
{
    public class BattleItemColliderController : MonoBehaviour
    {
        bool isGet;
        BattleItem bi;

        void Awake()
        {
            bi = transform.parent.GetComponent<BattleItem>();
        }
        
        void OnTriggerEnter2D(Collider2D other)
        {
            if (isGet)
            {
                return;
            }

            // Matching is by substring, so any collider whose name contains "ItemHitCollider"
            // counts, and its parent must carry a PlayerPair.
            if (other.name.IndexOf("ItemHitCollider") >= 0)
            {
                isGet = true;
                var pair = other.transform.parent.GetComponent<PlayerPair>();
                if (pair.CurrentHp <= 0)
                {
                    return;
                }
                bi.UseFor(pair);
            }
        }
    }
}
