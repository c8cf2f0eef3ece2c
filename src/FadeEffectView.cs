/*
 * Wraps a Fade component so UI input is blocked during a fade: blocksRaycasts is cleared before
 * the fade starts and set again after the caller's callback has run.
 */
using System;
using UnityEngine;
using DG.Tweening;
using biscuit.Scenario.Common;
using biscuit.Scenario.Entity;
using biscuit.Scenario.UI;

public class FadeEffectView : MonoBehaviour
{
	[SerializeField] CanvasGroup uiGroup;
	[SerializeField] Fade fade;

	void Start()
	{
	}

	public void FadeIn(float duration, Action callback)
	{
		uiGroup.blocksRaycasts = false;
		this.fade.FadeIn(duration, () =>
		{
			if (callback != null)
			{ callback(); }
			uiGroup.blocksRaycasts = true;
		});
	}

	public void FadeOut(float duration, Action callback)
	{
		uiGroup.blocksRaycasts = false;
		this.fade.FadeOut(duration, () =>
		{
			if (callback != null)
			{ callback(); }
			uiGroup.blocksRaycasts = true;
		});
	}
}
