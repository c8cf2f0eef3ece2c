/*
 * Tracks the battle items in play in a dictionary keyed by each item's Unity instance ID and
 * exposes the manager as a static Instance. Initialize must run before Add or Remove. Destroying
 * the manager destroys every registered item and clears Instance.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Battle.BattleMain
{
    /// <summary>
    /// Battle item manager.
    /// 
    /// 現在出ているバトルアイテムを管理する
    /// </summary>
    public class BattleItemManager : MonoBehaviour
    {
        public Dictionary<int, BattleItem> BattleItems { get; private set; }
        public static BattleItemManager Instance { get; private set; }

        public void Initialize()
        {
            Instance            = this;
            BattleItems         = new Dictionary<int, BattleItem>();
        }

        public void Add(BattleItem item)
        {
            // Dictionary.Add throws if the same item is added twice, and Remove returns false for
            // an item that was never added.
            BattleItems.Add(item.GetInstanceID(), item);
        }

        public bool Remove(BattleItem enemy)
        {
            return BattleItems.Remove(enemy.GetInstanceID());
        }

        private void OnDestroy()
        {
            foreach (BattleItem item in BattleItems.Values)
            {
                DestroyImmediate(item);
            }
            BattleItems.Clear();
            Instance = null;
        }
    }
}
