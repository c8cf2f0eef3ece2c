/*
 * Follows the same rules as EnemySearchArea, but fills the enemy's TargetAttackPlayerPairs instead
 * and logs each add and removal with the collider's name. Enter and stay add a pair ID once, exit
 * removes it, and a collider is counted only when its name contains "PlayerPair" and it has a
 * PlayerPair component. Init must run before the first trigger callback.
 */
using UnityEngine;
using Battle.BattleMain;
public class EnemySearchAttackArea : MonoBehaviour {

    private Enemy enemy;

	//========================================
	//
	//  パブリックメソッド.

	/// <summary>
	/// 初期化.
	/// </summary>
	public void Init(Enemy enemy) {
        this.enemy = enemy;
	}

    void OnTriggerEnter2D(Collider2D other) {
        if (other.name.IndexOf("PlayerPair") >= 0) {
            var pp = other.GetComponent<PlayerPair>();
            // The Contains check stops stay events from adding the same pair ID again each physics
            // step.
            if (pp  != null && !enemy.TargetAttackPlayerPairs.Contains(pp.PairId) ) {
                Debug.Log("<color=cyan>Searche</color> Hit:" + other.gameObject.name, other.gameObject);
                enemy.TargetAttackPlayerPairs.Add(pp.PairId);
            }
        }
    }

    void OnTriggerStay2D(Collider2D other) {
        if (other.name.IndexOf("PlayerPair") >= 0) {
            var pp = other.GetComponent<PlayerPair>();
            if (pp  != null && !enemy.TargetAttackPlayerPairs.Contains(pp.PairId) ) {
                Debug.Log("<color=cyan>Searche</color> Hit:" + other.gameObject.name, other.gameObject);
                enemy.TargetAttackPlayerPairs.Add(pp.PairId);
            }
        }
    }

    void OnTriggerExit2D(Collider2D other) {
        if (other.name.IndexOf("PlayerPair") >= 0) {
            var pp = other.GetComponent<PlayerPair>();
            // Removal happens only for IDs present in the list, so an exit without a matching
            // enter changes nothing.
            if (pp  != null && enemy.TargetAttackPlayerPairs.Contains(pp.PairId) ) {
                Debug.Log("<color=cyan>Searche</color> Exit:" + other.gameObject.name, other.gameObject);
                enemy.TargetAttackPlayerPairs.Remove(pp.PairId);
            }
        }
    }
}
