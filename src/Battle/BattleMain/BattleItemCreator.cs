/*
 * Spawns a battle item prefab at a given position, starts it with its type id and attaches that
 * type's visual effect as a child. An id with no effect mapping produces nothing, and the caller
 * gets null.
 */
using System;
using UnityEngine;
using DRAVILOR;
using Y3;

namespace Battle.BattleMain
{
    public class BattleItemCreator
    {
        // アイテムが左端でループしないように調整する値
        const float ITEM_LEFT_BORDER = -7.0f;

        /// <summary>
        /// Returns null before loading or instantiating anything when the id has no effect path.
        /// The x position is clamped from the left: x = -9 becomes -7, while x = -5 is kept as is;
        /// y and z are never changed.
        /// </summary>
        public BattleItem Create(Vector3 pos, int battleItemId)
        {
            var prefName = GetBattleItemPrefName(battleItemId);
            if (prefName == string.Empty)
            {
                return null;
            }

            // The id is passed to OnInstantiate boxed in an object array.
            object[] args = { battleItemId };

            if (pos.x < ITEM_LEFT_BORDER)
            {
                pos.x = ITEM_LEFT_BORDER;
            }
            BattleItem ret = null;
            var prefab = ResourceController.ResourcesLoad("Prefabs/Battle/BattleMain/BattleItem");
            GameObject midObj = UnityEngine.Object.Instantiate(prefab, pos, Quaternion.identity) as GameObject;
            ret = midObj.GetComponent<BattleItem>();
            ret.OnInstantiate(args);
            // The effect is parented to the item and placed at local zero, so it sits on the
            // item's origin and follows the item as it moves.
            var fx = EffectCreator.Create(prefName);
            fx.transform.SetParent(ret.transform);
            fx.transform.localPosition = Vector3.zero;
            return ret;
        }

        /// <summary>
        /// Maps a BattleItemType value to its effect prefab path by switch. Any id not listed here
        /// keeps the empty string, which Create treats as "cannot create".
        /// </summary>
        string GetBattleItemPrefName(int battleItemId)
        {
            var prefName = string.Empty;
            switch (battleItemId)
            {
                case (int)BattleItem.BattleItemType.Attack:
                    prefName = "Effects/Prefabs/Battle_Common_Common_006";
                    break;
                case (int)BattleItem.BattleItemType.Recovery:
                    prefName = "Effects/Prefabs/Battle_Common_Common_007";
                    break;
                case (int)BattleItem.BattleItemType.Suppressor:
                    prefName = "Effects/Prefabs/Battle_Common_Common_010";
                    break;
                case (int)BattleItem.BattleItemType.Hetatty:
                    prefName = "Effects/Prefabs/Battle_Common_Common_011";
                    break;
                case (int)BattleItem.BattleItemType.KinkyoDamageStop:
                    prefName = "Effects/Prefabs/Battle_Common_Common_008";
                    break;
                case (int)BattleItem.BattleItemType.ChargeMax:
                    prefName = "Effects/Prefabs/Battle_Common_Common_009";
                    break;
                case (int)BattleItem.BattleItemType.ChargeUpperLimit:
                    prefName = "Effects/Prefabs/Battle_Common_Common_005";
                    break;
            }
            return prefName;
        }
    }
}
