/*
 * Menu page button that opens the platform achievements UI when the local user is signed in, and
 * starts sign-in otherwise.
 */
using UnityEngine.EventSystems;
using UnityEngine;
using biscuit.Utils;
using Y3.LocalData;
using Y3.View;
using UnityEngine.UI;
using UniRx;

public class MenuTopPage : BaseView {
	[SerializeField]
	private Button achivementButton;
    
    void Start ()
	{
	}

	public void OnClickAchievement(){
		if (UnityEngine.Social.localUser.authenticated) {
			UnityEngine.Social.ShowAchievementsUI ();
		} else {
			UnityEngine.Social.localUser.Authenticate (OnAuthenticate);
		}
	}

	private void OnAuthenticate(bool success){
		if(success){
			// A successful sign-in goes to ReportAchievements rather than opening the UI, so the
			// UI only appears on a later tap.
			ReportAchievements ();
		}
	}
	private void ReportAchievements(){
	}
}
