/*
 * Sets up an enemy's search areas. Init moves this object to the enemy, gives every move and
 * attack area the enemy and deactivates them, then enables only the set at index attackType. Index
 * 0 enables both the move and attack areas, and any other index enables only the attack area. The
 * view and hide methods toggle the sprite renderers of every area, whether active or not.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Battle.BattleMain;

public class EnemySearchAreaController : MonoBehaviour {


	//========================================
	//
	//  パブリックメソッド.

	/// <summary>
	/// 初期化.
	/// </summary>
	public void Init(int attackType, Enemy enemy) {
        transform.position = enemy.transform.position;

        searcheAreas.ForEach(e => { 
            e.Move.Init(enemy);
            e.Move.gameObject.SetActive(false);
            e.Attack.Init(enemy);
            e.Attack.gameObject.SetActive(false);
        });
        if (attackType == 0) { //omniはmoveも見る
            // attackType is used directly as a list index, so a value outside the list's range
            // throws.
            searcheAreas[attackType].Move.gameObject.SetActive(true);
        }
        searcheAreas[attackType].Attack.gameObject.SetActive(true);
	}

    public void ViewSercheArea() {
        searcheAreas.ForEach(e => { 
            e.Move.GetComponent<SpriteRenderer>().enabled = true;
            e.Attack.GetComponent<SpriteRenderer>().enabled = true;
        });
    }

    public void HideSercheArea() {
        searcheAreas.ForEach(e => { 
            e.Move.GetComponent<SpriteRenderer>().enabled = false;
            e.Attack.GetComponent<SpriteRenderer>().enabled = false;
        });
    }

    //========================================
	//
	//  パブリック.

    public  List<EnemySearcheAreaSet> searcheAreas;


    [Serializable]
    public class EnemySearcheAreaSet
    {
        /// <summary>
        /// The area that fills the enemy's move-target pair list.
        /// </summary>
        public EnemySearchArea Move;
        /// <summary>
        /// The area that fills the enemy's attack-target pair list.
        /// </summary>
        public EnemySearchAttackArea Attack;
    }
}
