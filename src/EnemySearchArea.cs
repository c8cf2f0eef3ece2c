/*
 * A trigger area that keeps the enemy's TargetMovePlayerPairs in step with the player pairs that
 * overlap it. Enter and stay add the pair's ID when the collider's name contains "PlayerPair", it
 * has a PlayerPair component and the ID is not yet listed; exit removes it. Init must run before
 * any callback, because each callback uses enemy.
 */
using UnityEngine;
using Battle.BattleMain;

public class EnemySearchArea : MonoBehaviour {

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
        // A substring match on the collider's GameObject name, so any object whose name contains
        // the text is then checked for a PlayerPair component.
        if (other.name.IndexOf("PlayerPair") >= 0) {
            var pp = other.GetComponent<PlayerPair>();
            if (pp  != null && !enemy.TargetMovePlayerPairs.Contains(pp.PairId) ) {
                enemy.TargetMovePlayerPairs.Add(pp.PairId);
            }
        }
    }

    /// <summary>
    /// Repeating the add on stay restores an ID that was removed while the pair still overlaps; the
    /// Contains check prevents duplicates.
    /// </summary>
    void OnTriggerStay2D(Collider2D other) {
        if (other.name.IndexOf("PlayerPair") >= 0) {
            var pp = other.GetComponent<PlayerPair>();
            if (pp  != null && !enemy.TargetMovePlayerPairs.Contains(pp.PairId) ) {
                enemy.TargetMovePlayerPairs.Add(pp.PairId);
            }
        }
    }

    void OnTriggerExit2D(Collider2D other) {
        if (other.name.IndexOf("PlayerPair") >= 0) {
            var pp = other.GetComponent<PlayerPair>();
            if (pp  != null && enemy.TargetMovePlayerPairs.Contains(pp.PairId) ) {
                enemy.TargetMovePlayerPairs.Remove(pp.PairId);
            }
        }
    }
}
