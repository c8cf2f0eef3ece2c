using UnityEngine;
using DG.Tweening;

/// <summary>
/// Rises for a short time and then destroys itself.
/// </summary>
public class LevelUpEffect : MonoBehaviour {

	private float timer = 0;
	[SerializeField]
	private float deathTimer = 1f;

	// Use this for initialization
	void Start () {
		// The tween runs for 3 seconds but deathTimer defaults to 1, so the object is normally
		// destroyed before the move finishes. The target is built from world x/y but applied as a
		// local position.
		transform.DOLocalMove(new Vector3(transform.position.x,transform.position.y + 2,0),3);
	}
	
	// Update is called once per frame
	void Update () {
		timer += Time.deltaTime;
		if (timer >= deathTimer)
		{
			Destroy(gameObject);
		}
	}
}
