/*
 * Root controller of the card evolution scene; it sends evolution requests and drives the tutorial
 * with local data. OnLoaded has selectCardPage show the result confirmation when it is handed
 * EvolutionAnimationData; during the tutorial with no such data, it sets up highlighting instead.
 * ProcessEvolution either calls the server behind a loading overlay or, in the tutorial, takes a
 * canned result. Both paths end in ProcessEvolutionResult, which saves the old card and replaces
 * it in DataStore before calling onSuccess. In the tutorial, dismissing the evolution dialog wires
 * the modal button, and dismissing the result dialog shows the footer guidance.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UnityEngine.SceneManagement;

using biscuit.Utils;
using biscuit.Network;

using Y3.Entities;
using DRAVILOR.Data;
using Y3.Scene;
using Y3.Utils;
using Y3.Tutorial;
using Y3.Card;
using Y3.Card.Evolution;
using Y3.Data;
using Y3;

namespace DRAVILOR.Card.Evolution {
	public class CardEvolutionSceneRootController : GlobalNavSceneRootController {
		[SerializeField] protected EvolutionSelectCardPage selectCardPage = null;
		[SerializeField] protected UILoading loading = null;

		/// <summary>
		/// When the scene's name differs from the expected path, the start scene is loaded in
		/// single mode instead.
		/// </summary>
		private void Start(){
			// スタンドアローン用
			if(gameObject.scene.name != "App/Scenes/Card/CardEvolutionScene")
			{
				SceneTransfer.LoadSceneSingle("App/Scenes/StartScene", null, null, true, false);
			}
		}

		internal override void OnLoaded (object data)
		{
			base.OnLoaded (data);
			if(TutorialRootController.Tutee) {
				if(data != null && data is EvolutionAnimationData) {
					selectCardPage.SetTutorial();
					selectCardPage.ShowConfirmEvolutionResult(
							(EvolutionAnimationData)data,
							TutorialEvolutionResult);
				}else {
					// チュートリアル中だったらカードデータが来ないはずなので。
					loading.SetLoading(true);
					// Waits 500 ms behind the loading overlay before setting up tutorial
					// highlighting.
					Observable.Timer(TimeSpan.FromMilliseconds(500))
						.Subscribe(x => {
								loading.SetLoading(false);
								SetupTutorial();
								});
				}
			}else {
				if(data != null && data is EvolutionAnimationData) {
					selectCardPage.ShowConfirmEvolutionResult(
							(EvolutionAnimationData)data,
							TutorialEvolutionResult);
				}
			}
		}

		internal void ProcessEvolution(CardData card, Action<EvolutionCardResultEntitiy> onSuccess, Action<ExceptionEntity> onFail = null)
		{
			if(!TutorialRootController.Tutee) {
				loading.SetLoading (true);
				var sender = new EvolutionCardResultEntitiy.Request (
						card.id,
						card.evolution_level);

				BaseEntity<EvolutionCardResultEntitiy>.Put (
						sender,
						obj => {
						loading.SetLoading (false);
						ProcessEvolutionResult(obj, onSuccess);
						},
						ApiErrorCallback,
						ApiTimeoutCallback);
			}else {
				// No network is used in the tutorial: the state advances, and the canned result
				// takes the real card's ID, so the store update targets that card.
				SingletonMonoBehaviour<TutorialRootController>.Instance.ProcessUpdateState(
						TutorialState.EvolutionResult);
				var obj = TutorialData.EvolutionResult;
				obj.card.id = card.id;
				ProcessEvolutionResult(obj, onSuccess);
			}
		}

		private void ProcessEvolutionResult(EvolutionCardResultEntitiy obj, Action<EvolutionCardResultEntitiy> onSuccess) {
			AdSdkManager.SendEvolution ();
			// The old card must be saved before the store entry is overwritten, or the new card
			// would be saved as the old one.
			obj.SaveOldCard(DataStore.CardData[obj.card.id]);
			DataStore.CardData[obj.card.id] = obj.card;
			onSuccess.Invoke (obj);
		}

		internal void ProcessEvolutionItemsEntity(Action<EvolutionItemsEntity> onSuccess, Action<ExceptionEntity> onFail = null)
		{
			// Nothing is fetched during the tutorial, and onSuccess is not called.
			if(TutorialRootController.Tutee) {
				return;
			}
			loading.SetLoading (true);
			BaseEntity<EvolutionItemsEntity>.Get (
					x => {
						loading.SetLoading (false);
						DataStore.UpdateEvolutionItems(x);
						onSuccess.Invoke (x);
					},
					ApiErrorCallback,
					ApiTimeoutCallback);
		}
		public void SetupTutorial() {
			SingletonMonoBehaviour<TutorialRootController>.Instance.ProcessUpdateState(
					TutorialState.Evolution);
			var cardData = DataStore.CardData.Values.ToList();
			// Each new batch of thumbnails is searched for the first card with master_id 100010;
			// DataIndex indexes cardData, which is captured once here.
			selectCardPage.CardList.AsNewThumbnailObserver()
				.Subscribe(thums => {
						var target = thums.Where(
								arg => cardData[arg.DataIndex].master_id == 100010
								).FirstOrDefault();
						if(target != null) {
							transform.GetOrAddComponent<TutorialCommonUIObject>()
								.Show(target.gameObject, false);
						}
						});
			selectCardPage.SetTutorial();
		}
		public void TutorialEvolutionConfirm(Button button) {
			var obj = transform.GetOrAddComponent<TutorialDialogObject>();
			obj.AsDismissPopup()
				.Subscribe(_ => {
						SetupModalButton(button);
						});
			obj.ShowPopup(
					TutorialState.Evolution,
					500);
		}
		public void TutorialEvolutionResult() {
			// Outside the tutorial this does nothing, so OnLoaded can pass it as the callback in
			// both branches.
			if(!TutorialRootController.Tutee) {
				return;
			}
			var obj = transform.GetOrAddComponent<TutorialDialogObject>();
			obj.AsDismissPopup()
				.Subscribe(_ => {
						transform.GetOrAddComponent<TutorialCommonUIObject>()
						.FooterShow(TutorialState.Gacha);
						})
				.AddTo(gameObject);
			obj.ShowPopup(
					TutorialState.EvolutionResult,
					0);
		}
		public void SetupModalButton(Button button) {
			transform.GetOrAddComponent<TutorialCommonUIObject>()
				.SetupModalButton(button);
		}
	}
}
