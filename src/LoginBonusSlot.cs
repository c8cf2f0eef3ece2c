/*
 * Shows one reward inside a login bonus view: a thumbnail of the item plus a stamp mark whose
 * state follows the item's aquired_status. For a newly received item it plays a stamp animation.
 * When that animation ends, it invokes the callback registered through OnFinishAnimationDelegate.
 * EnableNextItemAnim separately highlights the slot as the next reward.
 */
using DG.Tweening;
using Y3.Utils;
using System;
using UnityEngine;
using UnityEngine.UI;
using Y3.Constants;
using Y3.Sound;
using Y3.Data;

public class LoginBonusSlot : MonoBehaviour
{
	#region serialize
	[SerializeField]
	private RectTransform slotArea = null;

	[SerializeField]
	private RectTransform gotObject = null;

	[SerializeField]
	private GameObject blackImage = null;


	[SerializeField]
	private ParticleSystem particle = null;

	[SerializeField]
	Canvas subCanvas = null;

	[SerializeField]
	private Image circle = null;
	#endregion

	#region property
	public int SlotIndex { get; set; }
	#endregion

	#region memberVariable
	private Action callback = null;
	#endregion

	public void OnFinishAnimationDelegate(Action del)
	{
		callback = del;
	}

	public void EnableNextItemAnim()
	{
		particle.gameObject.SetActive(true);
		// Pulses between the current scale and 1.1 forever (Yoyo, -1 loops) while the circle fills
		// once over one second.
		slotArea.DOScale(new Vector3(1.1f, 1.1f), 1.0f).SetEase(Ease.OutSine).SetLoops(-1, LoopType.Yoyo);
		circle.fillAmount = 0f;
		circle.gameObject.SetActive(true);
		circle.DOFillAmount(1f, 1f).SetEase(Ease.OutSine);
	}

	public void SetupData(LoginBonusData.BonusItem data, int slotIndex)
	{
		var thumb = LoginBonusThumbnail.Create(slotArea);
		thumb.SetData(data);
		// A status of 0 hides the stamp, 1 animates it, and 2 leaves it as the prefab shows it.
		switch (data.aquired_status)
		{
			case 0:
				gotObject.gameObject.SetActive(false);
				break;
			case 1:
				{
					// ゲットした演出.
					subCanvas.sortingOrder = 20;
					// The clone starts invisible at scale 0 and half alpha, and later expands and
					// fades as an afterimage of the stamp.
					var clone = Instantiate(gotObject, Vector3.zero, Quaternion.identity, gotObject.parent) as RectTransform;
					var cloneImage = clone.GetComponent<Image>();
					cloneImage.color = new Color(1.0f, 1.0f, 1.0f, 0.5f);
					clone.localPosition = Vector2.zero;
					clone.localScale = Vector3.zero;
					// Timeline: 1 s wait, then a 0.5 s stamp drop from 5x scale and zero alpha
					// (From) that ends with the sound, then the clone jumps to 1x and grows to 5x
					// while fading over 0.3 s, about 1.8 s in all. The callback is read only at
					// the end, so it may be registered after SetupData.
					var seq = DOTween.Sequence();

					seq.AppendInterval(1.0f);
					seq.Append(
						gotObject.DOScale(new Vector3(5.0f, 5.0f, 5.0f), 0.5f).From().OnComplete(() =>
					{
						Conductor.PlaySE("system_se_044");
					}));
					seq.Join(gotObject.GetComponent<Image>().DOFade(0.0f, 0.5f).From());
					seq.Append(clone.DOScale(new Vector3(1.0f, 1.0f, 1.0f), 0.0f));
					seq.Append(clone.DOScale(new Vector3(5.0f, 5.0f, 5.0f), 0.3f));
					seq.Join(cloneImage.DOFade(0.0f, 0.3f));
					seq.AppendCallback(() =>
					{
						if (callback != null)
						{
							callback.Invoke();
						}
						DestroyObject(clone.gameObject);
					});
				}
				break;
			case 2:
				break;
		}
	}
}
