/*
 * Drives a page-view scene. Start registers page override commands and then calls SetupPageViews,
 * and the ChangeScreen methods switch from the currently active window to a target window id. The
 * two animation factories hand PageViewController a callback that builds a DOTween sequence for a
 * page's appearance or disappearance.
 */
using System;
using UnityEngine;
using Y3.Data;
using Y3.View;
using Y3.Scene;
using Y3.UI;
using DG.Tweening;

public class ExamplePage1 : BaseView, IPageViewOnAppear, IPageViewOnDissapear
{
	public void OnAppearWindow(object data)
	{

	}
	public void OnDissapearWindow()
	{
	}
}

public class PageViewExampleController : SceneRootController
{

	public void ChangeScreen(GameObject baseView)
	{
		var window = baseView.GetComponent<IPageViewInteface>();
		// UnityEngine.Random.Range with int arguments excludes the upper bound, so each switch
		// passes a value from 1 to 9999.
		SwitchWindow(window.WindowId, GetCurrentActiveWindow(), UnityEngine.Random.Range(1, 10000));
	}

	// Use this for initialization

	public void Start()
	{
		// The overrides are added before SetupPageViews runs, and ids "2" and "3" are each added
		// twice with separate random values.
		AddPageOverride(new PageViewController.PageOverrideCommand("2", UnityEngine.Random.Range(1, 10000)));
		AddPageOverride(new PageViewController.PageOverrideCommand("3", UnityEngine.Random.Range(1, 10000)));
		AddPageOverride(new PageViewController.PageOverrideCommand("1", UnityEngine.Random.Range(1, 10000)));
		AddPageOverride(new PageViewController.PageOverrideCommand("2", UnityEngine.Random.Range(1, 10000)));
		AddPageOverride(new PageViewController.PageOverrideCommand("3", UnityEngine.Random.Range(1, 10000)));

		SetupPageViews();
	}

	public void ChangeScreen1()
	{
		SwitchWindow("1", GetCurrentActiveWindow(), UnityEngine.Random.Range(1, 10000));

	}

	public void ChangeScreen2()
	{
		SwitchWindow("2", GetCurrentActiveWindow(), UnityEngine.Random.Range(1, 10000));
	}

	public void CreateAppearAnimation(Action<PageViewController.AnimationCallback> setupCallback)
	{
		setupCallback(
			i =>
			{
				i.transform.localScale = new Vector3(0,0,0);
				i.transform.rotation =Quaternion.Euler(0, 180, 0);
				// Append plays the steps one after another: a 0.5 second turn from 180 to 0
				// degrees on Y, then a 0.5 second grow from zero scale, one second in all.
				var s = DOTween.Sequence();
				s.Append(i.transform.DORotate(new Vector3(0, 0, 0), 0.5f));
				s.Append(i.transform.DOScale(new Vector3(1, 1, 1),0.5f));
				return s;
			});
	}

	public void CreateDissapearAnimation(Action<PageViewController.AnimationCallback> setupCallback)
	{
		setupCallback(
			i =>
			{
				// This mirrors the appear sequence but starts from whatever transform the page
				// currently has, turning to 180 degrees and then shrinking to zero.
				var s = DOTween.Sequence();
				s.Append(i.transform.DORotate(new Vector3(0, 180, 0), 0.5f));
				s.Append(i.transform.DOScale(Vector3.zero, 0.5f));
				return s;


			});
	}


	public void ChangeScreen3()
	{
		SwitchWindow("3", GetCurrentActiveWindow(), UnityEngine.Random.Range(1, 10000));

	}

	public void ChangeScreen4()
	{
		SwitchWindow("4", GetCurrentActiveWindow(), UnityEngine.Random.Range(1, 10000));
	}

	public void ChangeScreen5()
	{
		SwitchWindow("5", GetCurrentActiveWindow(), UnityEngine.Random.Range(1, 10000));
	}

}
