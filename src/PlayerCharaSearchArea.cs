/*
 * Trigger-zone component that tracks the enemies inside a character's movement search area by
 * adding and removing their instance IDs in MoveTargetEnemys. A collider counts only if its name
 * contains "Enemy", it carries an Enemy component and the enemy is in grid columns 3 to 10. The
 * stay callback reruns the entry check each physics step, so enemies that move into range are
 * picked up.
 */
using UnityEngine;
using Battle.BattleMain;

public class PlayerCharaSearchArea : MonoBehaviour {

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
            if (enemy != null && !chara.MoveTargetEnemys.Contains(enemy.GetInstanceID()))
            {
				//攻撃範囲外の敵は処理抜ける
				if(enemy.currentGameX < 3 || enemy.currentGameX > 10){ return; }

				bool isInRange = true;
				
				// In the edge columns the enemy must also be past the cell's grid x: at column 3
				// it needs x at or right of the cell, and at column 10 it must be left of it.
				if(enemy.currentGameX == 3)
				{
					float positionX = BattleGridManager.Instance.GetPosition(enemy.currentGameX, enemy.currentGameY).x;
					if(enemy.Position.x < positionX)
					{
						isInRange = false;
					}
				}
				
				if(enemy.currentGameX == 10)
				{
					float positionX = BattleGridManager.Instance.GetPosition(enemy.currentGameX, enemy.currentGameY).x;
					
					if(enemy.Position.x >= positionX)
					{
						isInRange = false;
					}
				}
				
				if(isInRange)
				{
					Debug.Log("<color=cyan>Searche</color> Hit:" + other.gameObject.name, other.gameObject);
					chara.MoveTargetEnemys.Add(enemy.GetInstanceID());
				}

            }
        }
    }

    void OnTriggerStay2D(Collider2D other)
    {
        OnTriggerEnter2D(other);
    }

    void OnTriggerExit2D(Collider2D other)
    {
        if (other.name.IndexOf("Enemy") >= 0)
        {
            var enemy = other.GetComponent<Enemy>();
            if (enemy != null && chara.MoveTargetEnemys.Contains(enemy.GetInstanceID()))
            {
                Debug.Log("<color=cyan>Searche</color> Exit:" + other.gameObject.name, other.gameObject);
                chara.MoveTargetEnemys.Remove(enemy.GetInstanceID());
            }
        }
    }
}
