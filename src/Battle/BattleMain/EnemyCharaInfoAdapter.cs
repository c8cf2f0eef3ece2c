/*
 * Caches the current quest's enemies in a static id-keyed dictionary. Reload must run before Find,
 * which throws on an unknown id.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Y3.Data;

namespace Battle.BattleMain
{
    public class EnemyCharaInfoAdapter
    {
        private static Dictionary<string, EnemyData> dict;

        public static void Reload()
        {
            var transaction = BattlePrepareController.quest;
            // With no quest or no enemies, the previous dictionary stays in place; duplicate enemy
            // ids make ToDictionary throw.
            if (transaction != null && transaction.enemies.Length != 0)
                dict = transaction.enemies.ToDictionary(e => e.id, e => e);
        }
        public static EnemyData Find(string pk) { return dict[pk]; }
    }
}
