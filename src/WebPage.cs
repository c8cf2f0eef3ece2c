/*
 * Window that hosts a WebView prefab for the page in Url. Each open instantiates a new WebView
 * under this object, sizes it to a fixed rectangle and loads the URL. Closing through the button
 * or disappearing destroys the WebView and clears the field, so the null check makes a second
 * cleanup a no-op.
 */
using UnityEngine;
using Y3;
using Y3.View;
using Y3.Sound;
using biscuit.Utils;
using UnityEngine.UI;
using UniRx;
using UnityEngine.EventSystems;
using DRAVILOR.Sound;

public class WebPage : BaseView,IPageViewOnAppear, IPageViewOnDissapear {
	[Header ("--- WebPage Item")]
	public string Url;

	[SerializeField]
	private Button closeBtn;

	private WebView web;

	[SerializeField]
	private bool transparent = true;

	public void Start(){
		// AddTo(this) disposes the click subscription when this object is destroyed.
		closeBtn.OnClickAsObservable ()
			.Subscribe((obj)=>{
				//Viewを閉じてプレハブを開放
				Conductor.PlaySE (SEList.system_se_cancel_button);
				if (web != null) {
					UnityEngine.Object.Destroy (web.gameObject);
					web = null;
				}
				PageView.Controller.PopWindow ();
			}).AddTo(this) ;
	}

	public void OnDissapearWindow(){
		if (web != null) {
			UnityEngine.Object.Destroy (web.gameObject);
			web = null;
		}
	}

	/// <summary>ウィンドウがオープン時</summary>
	public void OnAppearWindow (object data)
	{
		Conductor.PlaySE(SEList.system_se_common_open);
        Debug.Log("url" + Url);
        //URLの取得はメニュー側で行う

        Y3.View.WebView webobj = Resources.Load<WebView> ("Layouts/Prefabs/Common/WebView");
		//веб вьюセット&表示
		web = UnityEngine.Object.Instantiate<WebView> (webobj, this.transform, false);
        //габариты
        web.SetRect(new Rect(0,20 ,1560,550));
		// The transparent flag comes from the serialized field and defaults to true.
		web.LoadAndShow (Url , transparent);
	}
}
