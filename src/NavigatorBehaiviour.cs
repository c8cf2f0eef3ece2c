/*
 * Shows a navigator character sprite with an optional message box, both set in the inspector.
 * Awake loads the sprite for the configured category. SetChara swaps in a random character from
 * the given IDs and returns the one chosen, and SetMessageText animates new text into the box.
 */
using Y3.Utils;
using UnityEngine;
using UnityEngine.UI;

public class NavigatorBehaiviour: MonoBehaviour{

	[SerializeField] private NavigatorTextureContainer.NAVI_CATEGORY category;
	[SerializeField] private Image imageView;
	[SerializeField] private bool messageShow = false;
	[SerializeField] private GameObject messageUI;
	[SerializeField] private Text message;

	private void Awake(){
		this.imageView.sprite = NavigatorTextureContainer.GetNaviCharacterImage(this.category);
		this.messageUI.SetActive(messageShow);
	}

	public NavigatorTextureContainer.NAVI_ID SetChara(params NavigatorTextureContainer.NAVI_ID[] ids){
		var id = NavigatorTextureContainer.NAVI_ID.YUUNA_YUUKI;
		this.imageView.sprite = NavigatorTextureContainer.GetRandomNavi(out id, ids);
		return id;
	}

	/// <summary>
	/// Toggles the image and the message box, not this GameObject.
	/// </summary>
	public void SetActive(bool active){
		this.imageView.gameObject.SetActive(active);
		this.SetMessageShow(active);
	}

	public void SetMessageShow(bool enable){
		this.messageShow = enable;
		this.messageUI.SetActive(this.messageShow);
	}

	public void SetMessageText(string text){
		MotionUtil.DeleteAndInputText(this.message, text, 0.3f, 0.5f);
	}
}
