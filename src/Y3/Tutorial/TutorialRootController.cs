/*
 * Drives the tutorial from a singleton component. It fetches saved progress from the server, turns
 * it into a TutorialState, and loads the scene for that state. ProcessGetState must finish first,
 * because it sets the start state, the current state and the tutee flag. ProcessUpdateState then
 * records each later step both locally and on the server, and does nothing for non-tutees. After
 * each server reply, Setup applies the tutee flag to back-key blocking and to the header and
 * footer. Choosing a scene depends on the declared order of TutorialState values.
 */
using Rukkhadevata;
using System;
using Y3.Utils;
using Y3.Sound;
using biscuit;
using Y3.Entities;
using Y3.Scene;
using Y3.Gacha;
using Y3.Data;
using DG.Tweening;
using UnityEngine;
using DRAVILOR.Gacha;

namespace Y3.Tutorial
{
	public class TutorialRootController : biscuit.Utils.SingletonMonoBehaviour<TutorialRootController>
	{

		private TutorialState startState;
		private TutorialState currentState;
		private bool tutee = false;

		public static TutorialState StartState
		{
			get { return Instance.startState; }
		}
		public static TutorialState CurrentState
		{
			get { return Instance.currentState; }
		}
		public static bool Tutee
		{
			get { return Instance.tutee; }
		}

		internal void Destory ()
		{
			Destroy (gameObject);
		}

		bool isAdded = false;

		/// <summary>
		/// Guarded by isAdded so the shared cue sheets are added only once per controller instance.
		/// </summary>
		private void AddCueSheet ()
		{
			if (isAdded) {
				return;
			}
			isAdded = true;

			SoundUtil.AddCommonCueSheet ();
			SoundUtil.AddDlSystemVoiceCueSheet ();
		}

		internal void ProcessGetState (Action<TutorialProgressEntity> onComplete, Action<biscuit.Network.APIClient.ErrorInfo> errorCallback = null, Action<Action> timeoutCallback = null)
		{
			TutorialProgressEntity.Get (
				(entity) => {
					tutee = entity.tutee;
					Setup (tutee);
					// The start state and current state are set together, with None passed as the
					// fallback for progress numbers that do not convert.
					startState = currentState = ConvertUtil.ToEnum<TutorialState> (entity.progress.ToString (), TutorialState.None);
					onComplete (entity);
				},
				errorCallback, 
				timeoutCallback
			);
		}

		private void Setup (bool tutee)
		{
			biscuit.Utils.SingletonMonoBehaviour<BackKeyManager>.Instance.BlockBackKey = tutee;
			if (HeaderManager.Instance != null) {
				HeaderManager.Instance.SetupTurorial (tutee);
			}
			if (FooterManager.Instance != null) {
				FooterManager.Instance.SetupTurorial (tutee);
			}
		}

		internal void ProcessUpdateState (TutorialState state, Action<TutorialProgressEntity> onComplete = null, Action<biscuit.Network.APIClient.ErrorInfo> errorCallback = null, Action<Action> timeoutCallback = null)
		{
			// Non-tutees skip everything, including the local change to currentState.
			if (!tutee)
				return;
			if ((int)state >= (int)TutorialState.Story) {
				HeaderManager.Instance.EnableEventSystem (true);
			}
			// currentState changes before the server replies, so it stays advanced even if the Put
			// fails.
			currentState = state;
			TutorialProgressEntity.Put (new TutorialProgressEntity.Request ((int)currentState),
				(entity) => {
					tutee = entity.tutee;
					Setup (tutee);
					AdSdkManager.SendTutorialProgress (currentState);
					if (onComplete != null) {
						onComplete (entity);
					}
				}
				, errorCallback, timeoutCallback
			);
		}
		public TutorialState GetTutorialState (int proggress)
		{
			// Unlike ProcessGetState, this uses Enum.Parse. A number with no named member still
			// converts to that numeric value instead of failing.
			return (TutorialState)Enum.Parse (typeof(TutorialState), proggress.ToString ());
		}

		/// <summary>
		/// The first threshold that the state does not exceed wins, checked in the order written.
		/// For example, ADV opens the scenario scene with a download setting that leads on to
		/// battle preparation. States past Story give null, and MoveTo then does nothing.
		/// </summary>
		private TutorialSendData GetScenePath (TutorialState state)
		{
			if (CheckProggress (state, TutorialState.ADV)) {
				var setting = new DownloadSetting ();
				setting.NextScene = "App/Scenes/Battle/BattlePrepareScene";
				setting.PrevScene = "App/Scenes/SplashScene";
				setting.ScenarioID = "ss001_m001_a";
				return new TutorialSendData ("App/Scenes/Scenario/ScenarioViewScene", setting);
			} else if (CheckProggress (state, TutorialState.Battle1_2)) {
				return new TutorialSendData ("App/Scenes/Battle/BattlePrepareScene");
			} else if (CheckProggress (state, TutorialState.Battle1_Result)) {
				return new TutorialSendData ("App/Scenes/Battle/BattleTerminatorScene");
			} else if (CheckProggress (state, TutorialState.Home)) {
				return new TutorialSendData ("App/Scenes/HomeScene");
			} else if (CheckProggress (state, TutorialState.EvolutionResult)) {
				return new TutorialSendData ("App/Scenes/Card/CardScene");
			} else if (CheckProggress (state, TutorialState.GachaResult)) {
				return new TutorialSendData ("App/Scenes/Gacha/GachaScene", Kind.Friend);
			} else if (CheckProggress (state, TutorialState.SupportSetting)) {
				return new TutorialSendData ("App/Scenes/Card/CardScene");
			} else if (CheckProggress (state, TutorialState.Story)) {
				return new TutorialSendData ("App/Scenes/Story/StoryScene");
			}
			return null;
		}

		private bool CheckProggress (TutorialState state, TutorialState targetState)
		{
			return ((int)state <= (int)targetState);
		}

		public void MoveTo ()
		{
			// States before ADV (a new user past the terms and the name) start at the opening scenario.
			var state = (int)currentState < (int)TutorialState.ADV ? TutorialState.ADV : (TutorialState)currentState;
			MoveTo (state);
		}

		public void MoveTo (TutorialState state)
		{
			TutorialSendData data = GetScenePath (state);
			if (data != null) {
				if (FooterManager.Instance != null) {
					FooterManager.Instance.SetCurrent (data.scenePath);
				}

				AddCueSheet ();

				// Past Home, the battle sound flag is set, the card sets are reset, home BGM
				// starts and the scene loads additively. Up to Home, the scene replaces the
				// current one instead.
				if ((int)state > (int)TutorialState.Home) {
					Battle.BattleMain.BattleUtil.IsSoundPlay = true;
					TutorialData.Instance.InitializeCard ();
					SoundUtil.PlayHomeBGM ();
				}


				// From Home on, header input is disabled during the tutorial scene.
				// ProcessUpdateState turns it back on from Story onward.
				if (HeaderManager.Instance != null && (int)state >= (int)TutorialState.Home) {
					HeaderManager.Instance.EnableEventSystem (false);
				}
				if ((int)state > (int)TutorialState.Home) {
					SceneTransfer.LoadSceneAdditive (data.scenePath, null, data, false,false,true);
				} else {
					SceneTransfer.LoadSceneSingle (data.scenePath, null, data, false, false);
				}
			}
		}
	}

	/// <summary>
	/// Payload passed through the scene transition. data holds extras such as the download setting
	/// or the gacha kind.
	/// </summary>
	public class TutorialSendData
	{
		public string scenePath;
		public object data;

		public TutorialSendData (string scenePath, object data = null)
		{
			this.scenePath = scenePath;
			this.data = data;
		}
	}

}
