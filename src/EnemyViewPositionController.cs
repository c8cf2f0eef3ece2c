/*
 * Offsets this view from its parent Enemy by the enemy's GroupNo, tweening only when the number
 * changes. Group n > 0 moves to (0.1n, 0.2n) over 0.5 s, and group 0 or below returns to zero.
 */
using UnityEngine;
using Battle.BattleMain;
using DG.Tweening;

public class EnemyViewPositionController : MonoBehaviour {

	private Enemy enemy;
	private Sequence seq;

	/// <summary>
	/// Starting at −1 makes the first Update apply the offset, unless GroupNo is itself −1.
	/// </summary>
	private int oldGroupNo = -1;

	private Vector2 CHAIN_DIFF_ONE = new Vector2(0.1f,0.2f);

	private float moveSpeed = 0.5f;

	// Use this for initialization
	void Start () {
		enemy = transform.parent.GetComponent<Enemy>();
	}
	
	// Update is called once per frame
	void Update () {
		if(oldGroupNo == enemy.GroupNo)
			return;
		
		oldGroupNo = enemy.GroupNo;

		Vector2 viewOff = Vector2.zero;
		
		if(oldGroupNo > 0)
			viewOff += CHAIN_DIFF_ONE * oldGroupNo;

		transform.DOLocalMove(viewOff,moveSpeed);
	}
}
