/*
 * Trigger-zone component that keeps a character's AttackTargetEnemys list in step with the enemies
 * inside its attack area, stored as instance IDs. Enter and stay both add an enemy whose collider
 * name contains "Enemy" and whose column is 3 to 10, skipping duplicates, and exit removes it.
 * Unlike the movement area, there is no extra position test in the edge columns.
 */
using UnityEngine;
using Battle.BattleMain;

public class PlayerCharaSearchAttackArea : MonoBehaviour
{

    private PlayerChara chara;

    public void Init(PlayerChara playerChara, Color color)
    {
        chara = playerChara;
        GetComponent<SpriteRenderer>().color = color;
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.name.IndexOf("Enemy") >= 0)
        {
            var enemy = other.GetComponent<Enemy>();
            if (enemy != null && !chara.AttackTargetEnemys.Contains(enemy.GetInstanceID()))
            {
				//攻撃範囲外の敵は処理抜ける
				if(enemy.currentGameX < 3 || enemy.currentGameX > 10){ return; }
				
                // An enemy entering at column 11 is not added yet, but the stay check adds it once
                // it reaches column 10.
                chara.AttackTargetEnemys.Add(enemy.GetInstanceID());
            }
        }
    }

    void OnTriggerStay2D(Collider2D other)
    {
        if (other.name.IndexOf("Enemy") >= 0)
        {
            var enemy = other.GetComponent<Enemy>();
            if (enemy != null && !chara.AttackTargetEnemys.Contains(enemy.GetInstanceID()))
            {
				//攻撃範囲外の敵は処理抜ける
				if(enemy.currentGameX < 3 || enemy.currentGameX > 10){ return; }
				
                chara.AttackTargetEnemys.Add(enemy.GetInstanceID());
            }
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (other.name.IndexOf("Enemy") >= 0)
        {
            var enemy = other.GetComponent<Enemy>();
            if (enemy != null && chara.AttackTargetEnemys.Contains(enemy.GetInstanceID()))
            {
                chara.AttackTargetEnemys.Remove(enemy.GetInstanceID());
            }
        }
    }
}
