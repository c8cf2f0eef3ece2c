/*
 * Builds an enemy in the scene. It picks the boss prefab or the normal prefab, instantiates it at
 * the given position with no rotation, and passes every parameter to the Enemy component's
 * OnInstantiate. After that it sets the timeline ID and returns the enemy.
 */
using UnityEngine;
using Y3.Data;

namespace Battle.BattleMain {
    /// <summary>
    /// 敵キャラクタライザー
    /// </summary>
    public class EnemyCreator {
        
        public EnemyCreator() {
        }

        /// <summary>
        /// Enemy生成処理.
        /// </summary>
        /// <returns>敵.</returns>
        public Enemy Create(EnemyData info,
                            Vector2 pos,
                            AttributeType attribute,
                            int gameY,
                            int battleLevel,
                            float atk_level,
                            float hp_level,
                            bool isBoss,
                            string timelineDataId,
                            long   dropBoxType,
                            EnemyBossStatusData[] bossStatuses = null) {
            //ボスは見た目が異なる
            var asstName = isBoss ? "Prefabs/Battle/BattleMain/EnemyBoss" : "Prefabs/Battle/BattleMain/Enemy";

            //生成.
            Enemy enemy = null;
            // The loaded asset is cast with as, so an asset that is not a GameObject leaves go
            // null and the GetComponent call below would throw.
            var go = GameObject.Instantiate( ResourceController.ResourcesLoad(asstName),
                                             pos,
                                             Quaternion.identity) as GameObject;

            enemy = go.GetComponent<Enemy>();
            // bossStatuses defaults to null and is passed on unchanged, including for non-boss
            // enemies.
            enemy.OnInstantiate(info, pos, attribute, gameY, battleLevel, atk_level, hp_level, isBoss, dropBoxType, bossStatuses);
            // This is assigned after OnInstantiate, so the ID is not yet set while OnInstantiate
            // runs. EnemyDeadState later records it in DestroyedEnemyIds.
            enemy.timelineDataId = timelineDataId;
            return enemy;
        }
    }
}
