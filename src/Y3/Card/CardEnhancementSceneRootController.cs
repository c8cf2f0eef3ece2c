/*
 * Coordinates card enhancement. It sends the enhancement request, or uses canned result data
 * during the tutorial, then shows a power-up effect filled from the result. The caller's success
 * callback runs only after that effect ends. The effect ends either through a full-screen tap or
 * through the effect's own next-page callback, and both push a value through a shared subject.
 * Item data is fetched once and then cached, and the remaining methods chain tutorial popups and
 * highlights across the item, card and setting pages.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Y3.Utils;
using Y3.Card.Enhancement;
using Y3.Entities;
using Y3.Data;
using Y3.Scene;
using biscuit.Network;
using biscuit.Utils;
using Y3.View;
using Y3.View.Thumb;
using Y3.Sound;
using UniRx;
using System;
using Y3.UI;
using Y3.Tutorial;
using System.Linq;
using System.Collections.Generic;
using DRAVILOR.Card.Enhancement;
using DRAVILOR.View.Thumb;

namespace Y3.Card
{
	public class CardEnhancementSceneRootController : GlobalNavSceneRootController
	{
		[SerializeField]
		private CardPowerUpController effectPrefab;

		private CardPowerUpController effect;

		private IDisposable fullscreenTap;

		[SerializeField]
		private SelectItemPage selectItemPage;

		[SerializeField]
		private SelectCardPage selectCardPage;

		[SerializeField]
		private ItemSettingPage itemSettingPage;

		/// <summary>
		/// Set after the first successful item fetch, so that later calls skip the request when
		/// caching is allowed.
		/// </summary>
		private bool hasChace = false;

		/// <summary>
		/// Signals the end of the current effect. It is recreated on every ShowEffect call, and
		/// EndEffect pushes into it.
		/// </summary>
		private Subject<Unit> sub;

		private void Start()
		{
			if (base.gameObject.scene.name != "App/Scenes/Card/CardEnhancementScene")
			{
				SceneTransfer.LoadSceneSingle("App/Scenes/StartScene");
			}
		}

		internal override void OnLoaded(object data)
		{
			base.OnLoaded(data);
			if (TutorialRootController.Tutee)
			{
				SetupTutorial();
			}
		}

		private IObservable<Unit> ShowEffect(EnhancementResultEntitiy data, long sourceId)
		{
			// Any effect, tap subscription and subject left from an earlier call are torn down
			// first, so a new enhancement starts from a clean state.
			if (effect != null)
			{
				UnityEngine.Object.Destroy(effect.gameObject);
			}
			if (fullscreenTap != null)
			{
				fullscreenTap.Dispose();
			}
			if (sub != null)
			{
				sub.Dispose();
				sub = null;
			}
			sub = new Subject<Unit>();
			// A fully transparent tap catcher covers the screen. The first tap turns it off, drops
			// its subscription and ends the effect.
			FullScreenTap.ON(new Color(0f, 0f, 0f, 0f));
			fullscreenTap = FullScreenTap.OnTapObservable().Subscribe(delegate
			{
				FullScreenTap.OFF();
				fullscreenTap.Dispose();
				fullscreenTap = null;
				EndEffect();
			}).AddTo(base.gameObject);
			EnhancementResultEntitiy.ResponceBody card_enhancement = data.card_enhancement;
			MasterNoodleData noodleData = MasterDataStore.GetNoodleData(card_enhancement.noodle_master_id);
			effect = EffectCreator.Create<CardPowerUpController>("Effects/Prefabs/Edit_Home_CardPowerUp_001");
			effect.cpup.SDcharacter1ID = (int)card_enhancement.cooking_character_master_id;
			effect.cpup.SDcharacter2ID = (int)card_enhancement.target_character_master_id;
			effect.cpup.Character1Comment = card_enhancement.cooking_message;
			effect.cpup.Character2Comment = card_enhancement.target_message;
			effect.cpup.character1VoiceId = card_enhancement.cooking_message_voice_id;
			effect.cpup.character2VoiceId = card_enhancement.target_message_voice_id;
			// The noodle source image comes from the local enhancement item used in the request,
			// looked up by its id.
			effect.cpup.NoodleSourceID = (int)DataStore.EnhancementItemData[sourceId].MasterData().image_id;
			effect.cpup.NoodleID = (int)noodleData.image_id;
			effect.cpup.NoodleName = noodleData.name;
			effect.cpup.SetBigHit(data.card_enhancement.big_hit);
			effect.cpup.NextPageCallback = new System.Action(EndEffect);
			// Callers receive the subject as a plain observable, so they can listen for the end
			// but cannot trigger it.
			return UniRx.Observable.AsObservable(sub);
		}

		private void EndEffect()
		{
			sub.OnNext(Unit.Default);
			UnityEngine.Object.Destroy(effect.gameObject);
		}

		internal void ProcessEnhancement(EnhancementResultEntitiy.Request r, Action<EnhancementResultEntitiy, Action> onSuccess)
		{
			// The item id is read up front so the result handler can look up the source item's
			// image.
			long sourceId = r.enhancement_item.id;
			if (!TutorialRootController.Tutee)
			{
				LoadingManager.Instance.Show();
				SingletonMonoBehaviour<BackKeyManager>.Instance.BlockBackKey = true;
				BaseEntity<EnhancementResultEntitiy>.ProcessAPIRx(r, Y3.Entities.APIType.POST, ApiErrorCallback, ApiTimeoutCallback).Subscribe(delegate(BaseEntity<EnhancementResultEntitiy>.RxResult x)
				{
					LoadingManager.Instance.Hide();
					EnhancementResultProcess(x.result, sourceId, onSuccess);
				}).AddTo(base.gameObject);
			}
			else
			{
				SingletonMonoBehaviour<TutorialRootController>.Instance.ProcessUpdateState(TutorialState.EnhancementResult);
				// In the tutorial the result is canned data, and the requested card id is written
				// into it so the result points at the card the player picked.
				EnhancementResultEntitiy enhancementResultEntitiy = TutorialData.EnhancementResult;
				enhancementResultEntitiy.card_enhancement.card.id = r.card_id;
				EnhancementResultProcess(enhancementResultEntitiy, sourceId, onSuccess);
			}
		}

		private void EnhancementResultProcess(EnhancementResultEntitiy x, long sourceId, Action<EnhancementResultEntitiy, Action> onSuccess)
		{
			AdSdkManager.SendEnhancement();
			CardData card = x.card_enhancement.card;
			// The card store update and header refresh run immediately. The caller's callback
			// waits until the effect has ended and is given an empty action.
			ShowEffect(x, sourceId).Subscribe(delegate
			{
				onSuccess(x, delegate
				{
				});
			}).AddTo(base.gameObject);
			DataStore.CardData[card.id] = card;
			HeaderManager.Instance.LoadData(null);
		}

		internal void UpdateEnhancementItems(System.Action onSuccess, bool useCache = true)
		{
			// Because && binds first, this reads (useCache && hasChace) || Tutee, so the tutorial
			// never makes the request.
			if (useCache && hasChace || TutorialRootController.Tutee)
			{
				onSuccess();
			}
			else
			{
				BaseEntity<EnhancementItemsEntity>.Get(delegate(EnhancementItemsEntity res)
				{
					hasChace = true;
					DataStore.UpdateEnhancementItems(res);
					onSuccess();
				}, ApiErrorCallback, ApiTimeoutCallback);
			}
		}

		public void GotoSelectItem()
		{
			SwitchWindow(selectItemPage.WindowId, null, null);
		}

		public void GotoSelectCard()
		{
			SwitchWindow(selectCardPage.WindowId, null, null);
			ClearHistory();
		}

		private void SetupTutorial()
		{
			SingletonMonoBehaviour<TutorialRootController>.Instance.ProcessUpdateState(TutorialState.Enhancement);
			List<CardData> list = DataStore.CardData.Values.ToList();
			selectCardPage.CardList.AsNewThumbnailObserver().Subscribe(delegate(List<BaseThumb<CardData>> thums)
			{
				// Highlights the thumbnail whose card has master id 100010. Each thumbnail's
				// DataIndex indexes the card list captured at setup.
				BaseThumb<CardData> baseThumb = thums.Where((BaseThumb<CardData> arg) => list[arg.DataIndex].master_id == 100010L).FirstOrDefault();
				if (baseThumb != null)
				{
					base.transform.GetOrAddComponent<TutorialCommonUIObject>().Show(baseThumb.gameObject, false);
				}
			});
			selectCardPage.SetTutorial();
		}

		public void ItemPageDialog(GameObject button)
		{
			TutorialDialogObject tutorialDialog = base.transform.GetOrAddComponent<TutorialDialogObject>();
			// Dismissing the dialog highlights the button, and dismissing that highlight starts
			// the item setting page's tutorial.
			tutorialDialog.AsDismissPopup().Subscribe(delegate
			{
				NextUI(button, delegate
				{
					itemSettingPage.SetTutorial();
				});
			}).AddTo(base.gameObject);
			tutorialDialog.ShowPopup(TutorialState.Enhancement, 500);
		}

		public void NextUI(GameObject button, System.Action callBack = null)
		{
			TutorialCommonUIObject tutorialUI = base.transform.GetOrAddComponent<TutorialCommonUIObject>();
			tutorialUI.AsDismissPopup().Subscribe(delegate
			{
				if (callBack != null)
				{
					callBack();
					// The callback is cleared after its first run, so later dismiss events do not
					// call it again.
					callBack = null;
				}
			}).AddTo(base.gameObject);
			tutorialUI.Show(button, false);
		}

		public void TutorialEnhancementResult(System.Action onCallback)
		{
			TutorialDialogObject tutorialDialog = base.transform.GetOrAddComponent<TutorialDialogObject>();
			// Dismissing the result dialog shows a footer prompt for the evolution step, and
			// dismissing that prompt calls onCallback.
			tutorialDialog.AsDismissPopup().Subscribe(delegate
			{
				TutorialCommonUIObject tutorialCommonUIObject = base.transform.GetOrAddComponent<TutorialCommonUIObject>();
				tutorialCommonUIObject.AsDismissPopup().Subscribe(delegate
				{
					onCallback();
				});
				tutorialCommonUIObject.FooterShow(TutorialState.Evolution);
			}).AddTo(base.gameObject);
			tutorialDialog.ShowPopup(TutorialState.EnhancementResult, 3500);
		}

		public void SetupModalButton(Button button)
		{
			base.transform.GetOrAddComponent<TutorialCommonUIObject>().SetupModalButton(button);
		}
	}
}
