/*
 * Turns pointer input on an image into swipe and tap events and switches the rarity background.
 * OnBeginDrag records the start position and time. OnEndDrag classifies the gesture with
 * DetectSwipe and raises either onSwipe with the 2D delta or onEndDrag, never both. Clicks made
 * while dragging are not reported as taps.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using Y3.Utils;
using Y3.Data;

namespace Y3.Home{
	public class SwipeView : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IPointerClickHandler, IDragHandler
	{
		[SerializeField] public Image mainImage;
		[SerializeField] private Image rBG;
		[SerializeField] private Image srBG;
		private float startTime;
		public Vector2 dragPosition;
		/// <summary>
		/// Swipe thresholds: horizontal distance in screen pixels, and speed in pixels per second.
		/// </summary>
		public float thresholdDelta = 160;
		public float thresholdVelocity = 100;

		public UnityEvent<Vector3> onSwipe = new OnSwipe();
		public UnityEvent<PointerEventData> onTap = new OnPointer();
		public UnityEvent<PointerEventData> onBeginDrag = new OnPointer();
		public UnityEvent<PointerEventData> onEndDrag = new OnPointer();

		/// <summary>
		/// Falls back to fixed sprites from Resources when a background was left empty in the
		/// inspector.
		/// </summary>
		private void Awake(){
			var prefix = "Textures/BG/";
			//もしデータバインドされてなかったら自動でリソーステーブルから読み込む
			//あんまりやりたくないんだけどなぁ、、
			if(rBG.sprite == null){
				rBG.sprite = Resources.Load<Sprite>(prefix + "BgHomeR");
			}

			if(srBG.sprite == null){
				srBG.sprite = Resources.Load<Sprite>(prefix + "BgHomeSR");
			}
		}

		private void OnDestroy(){
			try{
				var rBGSprite = rBG.sprite;
				var srBGSprite = srBG.sprite;
				// The sprites are detached and the Image components destroyed before the assets
				// are unloaded; any exception is only logged as a warning, so teardown continues.
				rBG.sprite = srBG.sprite = null;
				Destroy(rBG);
				Destroy(srBG);
				Resources.UnloadAsset(rBGSprite);
				Resources.UnloadAsset(srBGSprite);
			}catch(System.Exception e){
				Debug.LogWarning(e);
			}
		}

		/// <summary>ドラッグ中でなければタップを通知します</summary>
		public void OnPointerClick(PointerEventData eventData)
		{
			if(eventData.dragging){
				return;
			}
			onTap.Invoke(eventData);
		}

		/// <summary>スワイプ開始時に呼ばれます</summary>
		public void OnBeginDrag(PointerEventData pointerEventData)
		{
			dragPosition = pointerEventData.position;
			startTime = Time.realtimeSinceStartup;
			onBeginDrag.Invoke(pointerEventData);
		}

		/// <summary>ドラッグ中に呼ばれ続けます</summary>
		public void OnDrag(PointerEventData pointerEventData)
		{
		}

		/// <summary>スワイプ終了時に呼ばれます</summary>
		public void OnEndDrag(PointerEventData pointerEventData)
		{
			float diffX = pointerEventData.position.x - dragPosition.x;
			if(!DetectSwipe(diffX)){
				onEndDrag.Invoke(pointerEventData);
				return;
			}
			// The Vector2 difference becomes a Vector3 with z set to 0.
			var delta = pointerEventData.position - dragPosition;
			onSwipe.Invoke(delta);
		}

		private bool DetectSwipe(float diffX)
		{
			var diffAbs = Mathf.Abs(diffX);
			var time = Time.realtimeSinceStartup - startTime;
			// Over a zero time interval, this float division gives infinity for any movement, so
			// the swipe test passes.
			float velocity = diffAbs / time;
			// Either test is enough: 50px in 0.25s is 200px/s, which exceeds 100, so it counts as
			// a swipe even though it is under 160px.
			return diffAbs > thresholdDelta || velocity > thresholdVelocity;
		}

		public void ChangeBG(int rarity){
			// 200 shows the R background, 300 the SR background and 400 neither; any other value
			// leaves both as they were.
			switch(rarity){
			case 200:
				rBG.gameObject.SetActive(true);	//r
				srBG.gameObject.SetActive(false);
				break;
			case 300:
				rBG.gameObject.SetActive(false);
				srBG.gameObject.SetActive(true);//sr
				break;
			case 400:
				rBG.gameObject.SetActive(false);
				srBG.gameObject.SetActive(false);//ur
				break;
			}
		}

		/// <summary>
		/// Concrete event types used to create the event fields above.
		/// </summary>
		public class OnSwipe : UnityEvent<Vector3>{}
		public class OnPointer : UnityEvent<PointerEventData>{}
	}
}
