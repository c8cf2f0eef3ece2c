/*
 * Shared pop-in and shrink-out animation for detail panels, plus close button and image slots for
 * subclasses.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public abstract class BaseDetailView : MonoBehaviour
{

	[SerializeField]
	protected Button closeButton;

	[SerializeField]
	protected Image mainImage;

	[SerializeField]
	protected Image bgImage;

	public Button CloseButton{
		get{
			return closeButton;
		}
	}

	public void Open(){
		gameObject.SetActive (true);
		// Starts from half size on every open, because Close leaves the scale at 0.8; OutBack
		// overshoots slightly before settling at 1.
		transform.localScale = Vector3.one * 0.5f;
		transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack);
	}

	public virtual void Close(){
		// The panel is deactivated only once the 0.2 s shrink has completed.
		transform.DOScale(Vector3.one * 0.8f, 0.2f).SetEase(Ease.InSine).OnComplete(() => {
			gameObject.SetActive(false);
		});
	}
}
