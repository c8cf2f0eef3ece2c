/*
 * Tracks which enemies are inside a pair's 2D trigger collider, keeping their instance ids in a
 * list filled by trigger enter and exit events. The pair's states query it three ways: by grid
 * cell through the grid manager's enemy position sets, by nearest distance to the pair, and by
 * membership of one enemy. Ids whose enemy is no longer in the enemy manager are skipped at query
 * time rather than removed. Init must run before the nearest-enemy query, which reads the pair's
 * position.
 */
using UnityEngine;
using System.Collections.Generic;
using Battle.BattleMain;
/// <summary>
/// ペア移動情報収集エリア.
/// </summary>
public class PlayerPairMoveSearchArea : MonoBehaviour {
    /// <summary>
    /// 該当ペア情報.
    /// </summary>
    Battle.BattleMain.PlayerPair pair;

    /// <summary>
    /// 集計中の敵情報.
    /// </summary>
    List<int> enemys = new List<int>();

    /// <summary>
    /// 初期化.
    /// </summary>
    /// <param name="playerPair">Player pair.</param>
    public void Init(Battle.BattleMain.PlayerPair playerPair)
    {
        // Only the nearest-enemy query reads the stored pair.
        pair = playerPair;
    }

    /// <summary>
    /// 前方に指定座標が該当するか.
    /// </summary>
    /// <returns>The target enemy.</returns>
    /// <param name="x">The x coordinate.</param>
    /// <param name="y">The y coordinate.</param>
    public Enemy GetTargetEnemy(int x, int y)
    {
        if (enemys.Count <= 0)
        {
            //見ているエリアの中に敵がいなければ何もなしを返す.
            return null;
        }

        Enemy targetEnemy = null;

        //見ているエリアの中に敵がいる場合.
        foreach (int enemyId in enemys)
        {
            // Ids of enemies removed from the manager stay in the list and are skipped here.
            if (!(Battle.BattleMain.EnemyManager.Instance.Enemys.ContainsKey(enemyId)))
            {
                continue;
            }

            Enemy enemy = Battle.BattleMain.EnemyManager.Instance.Enemys[enemyId];
            // The cell comes from the grid manager's record for the enemy, not from the enemy's
            // own fields; enemies with no record are skipped.
            BattleGridManager.PositionSet positionSet = BattleGridManager.Instance.GetEnemyPositionSet(enemy.GetInstanceID());
            if (positionSet == null)
            {
                continue;
            }

            if ((positionSet.PosX == x) && (positionSet.PosY == y))
            {
                //エリア内に引数と同じxとyの敵がいたら、その敵を返す.
                targetEnemy = enemy;
                // The first match in list order wins, which is the order the enemies entered the
                // area.
                break;
            }
        }

        //ターゲットを返す.
        return targetEnemy;
    }

    /// <summary>
    /// 攻撃ターゲットを探す.
    /// </summary>
    /// <returns>The target enemy.</returns>
    public Enemy GetTargetEnemy()
    {
        if (enemys.Count <= 0)
        {
            //見ているエリアの中に敵がいなければ何もなしを返す.
            return null;
        }

        float minDistance = float.MaxValue;
        Enemy targetEnemy = null;

        //見ているエリアの中に敵がいる場合.
        foreach (int enemyId in enemys)
        {
            if (!(Battle.BattleMain.EnemyManager.Instance.Enemys.ContainsKey(enemyId)))
            {
                continue;
            }

            Enemy enemy = Battle.BattleMain.EnemyManager.Instance.Enemys[enemyId];
            // The distance is plain 2D distance. Only a strictly smaller distance replaces the
            // current choice, so on a tie the earlier-entered enemy is kept.
            float distance = Vector2.Distance(enemy.Position, pair.Position);
            if (distance < minDistance)
            {
                targetEnemy = enemy;
                minDistance = distance;
            }
        }

        //一番近いターゲットを返す.
        return targetEnemy;
    }

    /// <summary>
    /// 指定の敵を見ているか.
    /// </summary>
    /// <returns><c>true</c>, if hit enemy was ised, <c>false</c> otherwise.</returns>
    /// <param name="enemy">Enemy.</param>
    public bool IsHitEnemy(Enemy enemy)
    {
        // Unlike the other queries, this does not consult the enemy manager; the argument must not
        // be null, since GetInstanceID is called on it.
        foreach (int enemyId in enemys)
        {
            if (enemy.GetInstanceID() == enemyId)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 当たり判定呼び出し.
    /// </summary>
    /// <param name="other">Other.</param>
    void OnTriggerEnter2D(Collider2D other)
    {
        // Only colliders whose name contains "Enemy" and that carry an Enemy component are
        // considered.
        if (other.name.IndexOf("Enemy") >= 0)
        {
            Enemy enemy = other.GetComponent<Enemy>();

            if (enemy != null)
            {
                if (!(enemys.Contains(enemy.GetInstanceID())))
                {
                    // Only enemies in columns 3 through 10 at the moment of entry are recorded. An
                    // enemy entering at column 11 is never added, even if it later reaches column
                    // 10 while still inside, because only the enter event adds ids.
                    if ((enemy.currentGameX >= 3) && (enemy.currentGameX <= 10))
                    {
                        Debug.Log("<color=cyan>Searche</color> Hit:" + other.gameObject.name, other.gameObject);
                        enemys.Add(enemy.GetInstanceID());
                    }
                }
            }
        }
    }

    /// <summary>
    /// 当たり判定呼び出し.
    /// </summary>
    /// <param name="other">Other.</param>
    void OnTriggerExit2D(Collider2D other)
    {
        if (other.name.IndexOf("Enemy") >= 0)
        {
            Enemy enemy = other.GetComponent<Enemy>();

            if (enemy != null)
            {
                if (enemys.Contains(enemy.GetInstanceID()))
                {
                    Debug.Log("<color=cyan>Searche</color> Exit:" + other.gameObject.name, other.gameObject);
                    // The id is removed on exit whatever the enemy's column, and only if it was
                    // recorded.
                    enemys.Remove(enemy.GetInstanceID());
                }
            }
        }
    }
}
