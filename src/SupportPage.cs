/*
 * Support window that only plays the open sound when it appears.
 */
using UnityEngine;
using Y3.View;
using Y3.Sound;
using UnityEngine.EventSystems;
using DRAVILOR.Sound;

public class SupportPage : BaseView, IPageViewOnAppear {
	/// <summary>ウィンドウがオープン時</summary>
	public void OnAppearWindow (object data)
	{
		Conductor.PlaySE(SEList.system_se_common_open);
	}
}
