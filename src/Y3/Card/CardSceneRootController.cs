/*
 * Root controller for the card scene. It loads the start scene when opened under another scene
 * name, applies a string passed on load as a page override, and saves the active window id into
 * its cache on every read. Deck formation only writes the given decks into the local store and
 * then calls success. In the tutorial, all nav buttons are disabled except one chosen from the
 * tutorial state, which is highlighted once the tween-in completes.
 */
using System.Collections.Generic;
using Y3.Scene;
using Y3.Entities;
using Y3.Data;
using Y3.Utils;
using biscuit.Network;
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.SceneManagement;
using Y3.View;
using UniRx.Triggers;
using UniRx;
using Y3.Sound;
using Y3.UI;
using Y3.Tutorial;

namespace Y3.Card
{
	public class CardSceneRootController : GlobalNavSceneRootController, ICacheable
	{
		[SerializeField]
		private RectTransform buttonBase;

		private CacheObject cache;

		public CacheObject Cache
		{
			get
			{
				try
				{
					// If finding the active window id throws, the message is logged and the cache
					// is returned with its previous value.
					cache.value = base.GetCurrentActiveWindow().BaseView.WindowId;
				}
				catch (Exception exception)
				{
					Debug.LogError(exception.Message);
				}
				return cache;
			}
		}

		private void Start()
		{
			SoundUtil.PlayHomeBGM();
			if (base.gameObject.scene.name != "App/Scenes/Card/CardScene")
			{
				SceneTransfer.LoadSceneSingle("App/Scenes/StartScene");
			}
		}

		internal override void OnLoaded(object data)
		{
			base.OnLoaded(data);
			// Only a non-empty string counts as a page override. Data of any other type goes to
			// the base class alone.
			if (data != null && !string.IsNullOrEmpty(data.ToString()) && data.GetType().Equals(typeof(string)))
			{
				AddPageOverride(new PageViewController.PageOverrideCommand(data.ToString()));
			}
		}

		public void OnRestore(CacheObject cache)
		{
			this.cache = cache;
		}

		internal void ProcessDeckFormation(Dictionary<long, DeckData> deck, System.Action onSuccess, System.Action<ExceptionEntity> onFail = null)
		{
			foreach (KeyValuePair<long, DeckData> item in deck)
			{
				DataStore.DeckData[item.Key] = item.Value;
			}
			onSuccess();
		}

		public void ChangeToDeck()
		{
			SwitchWindowAcrossScene("deck", GetCurrentActiveWindow());
		}

		internal override void StartTutorial(TutorialSendData data)
		{
			// Picks which nav button the tutorial highlights from the tutorial state: enhancement (2),
			// evolution (3) up to the gacha, the deck (1) from the gacha's result on. State 610
			// depends on whether there is scene history. For states above 910, index stays -1, and
			// indexing the button array then throws.
			int state = (int)TutorialRootController.CurrentState;
			int index = -1;
			if (state <= (int)TutorialState.Card)
			{
				index = 2;
			}
			else if (state == (int)TutorialState.Enhancement)
			{
				index = ((SceneTransfer.History.Count != 0) ? 3 : 2);
			}
			else if (state < (int)TutorialState.GachaResult)
			{
				index = 3;
			}
			else if (state <= (int)TutorialState.Stage)
			{
				index = 1;
			}
			Button[] buttons = buttonBase.GetComponentsInChildren<Button>();
			// Every button is disabled first, so the chosen one is the only button the player can
			// press.
			foreach (Button button in buttons)
			{
				button.interactable = false;
			}
			buttons[index].interactable = true;
			AsTweenInComplete().Subscribe(delegate
			{
				base.transform.GetOrAddComponent<TutorialCommonUIObject>().Show(buttons[index].gameObject, false);
			}).AddTo(this);
		}
	}
}
