/*
 * Shrinks a UI image in three bites once a DownloadGyukiController that is not already eating
 * touches it. The first bite happens on contact, then Update takes another every half second until
 * count reaches LIMIT and the object is destroyed. Each bite trims a third of the texture from the
 * eater's side and cuts the x scale by a third of its starting value.
 */
using UnityEngine;
using UnityEngine.UI;
using Y3.Download;
using Y3.Utils;
using biscuit.Network;

public class Jerky : MonoBehaviour
{
	private const float LIMIT = 3;
	private float count;
	private float declineValue;
	private float uvBeginX, uvEndX;
	private GameObject gyukiObject;
	private float timeElapsed;
	private bool ate;
	private float ateLeft, ateRight;

	// Use this for initialization
	void Start () {
		Init ();
	}

	void Init()
	{
		count = 0f;
		uvBeginX = 0f;
		uvEndX = 1f;
		ateLeft = ateRight = 0f;
		var magnification = this.transform.localScale.x;
		// For example, a starting x scale of 1.5 gives 0.5 per bite, reaching 0 after three bites.
		declineValue = magnification / LIMIT;
	}
	// Update is called once per frame
	void Update () {
		timeElapsed += Time.deltaTime;
		if (ate) {
			if (timeElapsed > 0.5f) {
				count++;
				Decrease ();
				timeElapsed = 0;
				if (count >= LIMIT)
					Destroy (gameObject);
			}
		}
	}
	private void OnTriggerEnter2D(Collider2D collision){
		var gyoku = collision.GetComponent<DownloadGyukiController>();
		if (!gyoku || gyoku.isEating)
			return;
		ate = true;
		count++;
		timeElapsed = 0;
		gyukiObject = collision.gameObject;
		Decrease ();
	}
	private void Decrease(){
		if (gyukiObject == null)
			return;
		var myPos = GetComponent<RectTransform> ().position;
		var gyukiPos = gyukiObject.transform.position;
		// When the eater is left of this object, the UV x offset moves right by a third and the
		// width (uvEndX) shrinks by a third, which keeps the right edge. Otherwise only the width
		// shrinks, cutting from the right.
		if ((gyukiPos - myPos).x < 0) {
			uvBeginX += 0.33333334f;
			uvEndX -= 0.33333334f;
			ateLeft++;
		} else {
			uvEndX -= 0.33333334f;
			ateRight++;
		}
		var raw = GetComponent<RawImage>();
		raw.uvRect = new Rect(uvBeginX, 0, uvEndX, 1);
		var s = transform.localScale;
		s.x -= declineValue;
		transform.localScale = s;
		var pos = GetComponent<RectTransform> ().localPosition;
		pos.x += declineValue * ateLeft / 2;
		pos.x -= declineValue * ateRight / 2;
		GetComponent<RectTransform> ().localPosition = pos;
	}
}
