/*
 * Registers live enemies in a dictionary keyed by Unity instance ID and exposes the manager as a
 * static Instance once Initialize runs. BattleGridManager reads enemy footing from this
 * dictionary.
 */
using System.Collections.Generic;
using UnityEngine;
using Battle;
using Battle.BattleMain;

namespace Battle.BattleMain
{
    /// <summary>
    /// Enemy manager.
    /// 
    /// Managerに敵を登録することで一部の管理に登録扱いになる
    /// </summary>
    public class EnemyManager : MonoBehaviour
    {
        public Dictionary<int, Enemy> Enemys { get; private set; }
        public static EnemyManager Instance { get; private set; }

        public void Initialize()
        {
            Instance            = this;
            Enemys              = new Dictionary<int, Enemy>();
        }

        public void Add(Enemy enemy)
        {
            Enemys.Add(enemy.GetInstanceID(), enemy);
        }

        public bool Remove(Enemy enemy)
        {
            return Enemys.Remove(enemy.GetInstanceID());
        }

        private void OnDestroy()
        {
            // Only Instance is cleared here; the dictionary and its enemies are left as they are.
            Instance            = null;
        }

    }
}
