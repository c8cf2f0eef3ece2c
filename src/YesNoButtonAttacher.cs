/*
 * Builds a yes/no button pair in a horizontal layout. Start copies the serialized No and Yes
 * buttons, in that order, into this object and wires each copy to its callback. Callbacks assigned
 * after Start have no effect.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;

[RequireComponent(typeof(HorizontalLayoutGroup))]
public class YesNoButtonAttacher : MonoBehaviour
{

	public Button YesButton
	{
		get{ return yesButton;}
	}

	public Button NoButton
	{
		get{ return noButton;}
	}

	[SerializeField]
	private Button yesButton;

	[SerializeField]
	private Button noButton;

	public delegate void DelegateFunction();
	private DelegateFunction[] callBackList;
	private Button[] buttonList;

	public DelegateFunction CallBackTapYesButton;
	public DelegateFunction CallBackTapNoButton;

	void Start () {
		SetButtonList();
		AddStageButton();
	}

	void SetButtonList()
	{
		buttonList = new Button[]{yesButton, noButton};
		// The callbacks are read at this point, so they must be set before Start runs.
		callBackList = new DelegateFunction[]{CallBackTapYesButton, CallBackTapNoButton};
		// Both arrays are reversed together, so each button keeps its callback while No is placed
		// first.
		Array.Reverse (buttonList);
		Array.Reverse (callBackList);
	}


	void AddStageButton()
	{
		RectTransform rectTransform = GetComponent<RectTransform> ();
		for (int i = 0; i < buttonList.Length; i++) {
			// Copies are made, so the serialized buttons themselves are not moved or wired.
			Button button = Instantiate (buttonList [i], Vector3.zero, Quaternion.identity) as Button;
			button.transform.SetParent (rectTransform, false);
			AddListener (button, callBackList[i]);
		}
	}


	void AddListener(Button button, DelegateFunction tapAction)
	{
		// A button whose callback is null gets no listener.
		if (tapAction != null)
			button.onClick.AddListener (() =>
            {
                tapAction ();
            });
	}
}
