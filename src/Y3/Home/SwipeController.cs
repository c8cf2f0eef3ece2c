/*
 * Drives a swipeable card gallery. Setup turns cards into ViewInfo entries (id, sprite, rarity)
 * and shows the first one. Swipes and the next and prev buttons step through the list with a
 * fade-out, swap and fade-in sequence that also plays the card's home voice. Taps are republished
 * as the current entry's id through AsTapObserver. The scene name given to Setup is stored in a
 * static field that ViewInfo reads when choosing images, so it is set before any entry is built
 * and is shared by every instance.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using DG.Tweening;
using System;
using UniRx;
using Y3.Data;
using Y3.UI;
using Y3.Utils;
using Y3.Constants;
using Y3.Sound;
using biscuit.Utils;
using DRAVILOR.Sound;

namespace Y3.Home
{
	public class SwipeController : MonoBehaviour
	{
		/// <summary>
		/// Carries the id of the tapped entry; it is completed in OnDestroy, after which
		/// subscribers receive no further taps.
		/// </summary>
		Subject<long> onTapObserver = new Subject<long>();

		[SerializeField] private Button nextButton;
		[SerializeField] private Button prevButton;
		[SerializeField] private SwipeView swipeView;

		/// <summary>
		/// Position in viewInfo of the entry on screen; ChangeImage keeps it within 0 to Count-1.
		/// </summary>
		private int index;
		private Sequence changeMotion;
		private Sequence autoNext;
		private List<ViewInfo> viewInfo = new List<ViewInfo>();

		/// <summary>
		/// Because this field is static, the most recent Setup call on any instance decides which
		/// image GetCardNormalImage picks.
		/// </summary>
		private static string currentSceneName = null;

		public IObservable<long> AsTapObserver(){
			return onTapObserver.AsObservable();
		}

		private void Start()
		{
			swipeView.onSwipe.AddListener(OnSwipe);
			swipeView.onTap.AddListener(OnTap);
			swipeView.onBeginDrag.AddListener(OnBeginDrag);
			swipeView.onEndDrag.AddListener(OnEndDrag);

			// The buttons are optional; a missing one is left unwired.
			if(nextButton != null){
				nextButton.onClick.AddListener(() => 
				                               ChangeImage(true));
			}

			if(prevButton != null){
				prevButton.onClick.AddListener(() =>
				                               ChangeImage(false));
			}
		}

		private void OnDestroy(){
			if(changeMotion != null){
				changeMotion.Kill();
			}

			if(autoNext != null){
				autoNext.Kill();
			}

			onTapObserver.OnCompleted();
		}

		//外部指定シーンにしたいときは指定
		public void Setup(CardData[] cards, string sceneName = null){
			// This must be assigned before the ViewInfo constructors run, because they read it.
			currentSceneName = sceneName;
			viewInfo.Clear();

			foreach(var card in cards){
				// Cards with a master id of 0 or less are skipped.
				if(card.master_id <= 0){
					continue;
				}

				MasterCardData master = card.MasterData();
				long imageId = master.image_id;

				ViewInfo vi = new ViewInfo(card);
				viewInfo.Add(vi);
				// An evolved card is followed by its base card. For example, an evolved card whose
				// base uses a different image yields two entries: the evolved card first, then the
				// base.
				if(master.evolution_level > 1){
					MasterCardData b = MasterDataStore.GetCardData(master.base_card_id);

					// 基本カードと同一画像のものであれば除く
					if(b.image_id == master.image_id){
						continue;
					}
					ViewInfo vb = new ViewInfo(b);
					viewInfo.Add(vb);
				}
			}
			// CommonProcess reads entry 0, so at least one card with a valid master id is
			// required.
			CommonProcess();
		}

		//SwipeView Preview用
		public void Setup(CardData card, bool isEvolutionBefore, string sceneName = null){
			currentSceneName = sceneName;
			viewInfo.Clear();

			// A preview shows a single entry: the card itself, or its base card when the
			// pre-evolution state is requested.
			if(!isEvolutionBefore){
				viewInfo.Add(new ViewInfo(card));
			}else{
				viewInfo.Add(new ViewInfo(MasterDataStore.GetCardData(card.MasterData().base_card_id)));
			}
			CommonProcess();
		}

		private void CommonProcess(){
			// Resets to the first entry and fades its image to full opacity over 0.1s.
			index = 0;
			swipeView.mainImage.sprite = viewInfo[index].image;
			swipeView.ChangeBG(viewInfo[index].rarity);
			swipeView.mainImage.DOFade(1, 0.1f).SetEase(Ease.Linear);
		}

		void OnBeginDrag(PointerEventData e)
		{
			autoNext.Kill(false);
		}

		void OnEndDrag(PointerEventData e)
		{
			AutoNext();
		}

		void OnTap(PointerEventData e){
			// Publishes the id of the entry currently on screen.
			onTapObserver.OnNext(viewInfo[index].id);
		}

		void OnSwipe(Vector3 delta)
		{
			// A rightward drag (positive x) moves forward; any other drag moves back.
			ChangeImage(delta.x > 0);
		}

		private void ChangeImage(bool foward)
		{
			// With one entry or none, there is nothing to page through.
			if(viewInfo.Count < 2){
				return;
			}

			// Wraps in both directions: with 3 entries, forward from 2 goes to 0, and back from 0
			// goes to 2.
			index += !foward ? -1 : 1;
			if(index >= viewInfo.Count){
				index = 0;
			}else if(index < 0){
				index = viewInfo.Count - 1;
			}

			// Killing the running change makes rapid swipes restart the motion instead of stacking
			// sequences.
			if(changeMotion != null){
				changeMotion.Kill();
			}

			if(autoNext != null){
				autoNext.Kill();
			}

			Y3.Sound.Conductor.PlaySE(SEList.system_se_common_swipe);
			Y3.Sound.Conductor.StopAllVOICE();

			// Fades out over 0.3s, swaps the sprite and background and starts the new entry's
			// voice while the image is hidden, waits 0.2s, then fades in over 0.3s, for about 0.8s
			// in total. The callback reads index when it runs, so it uses the already updated
			// value.
			changeMotion = 
				DOTween
				.Sequence()
				.Append(swipeView.mainImage.DOFade(0, 0.3f).SetEase(Ease.Linear))
				.AppendCallback(() => {
					swipeView.mainImage.sprite = viewInfo[index].image;
					swipeView.ChangeBG(viewInfo[index].rarity);
					long voiceId = viewInfo[index].id;
					Y3.Sound.Conductor.StopAllVOICE();
					SoundUtil.PlayHomeVoice(voiceId);
				})
				.AppendInterval(0.2f)
				.Append(swipeView.mainImage.DOFade(1, 0.3f).SetEase(Ease.Linear))
				.AppendCallback(AutoNext);
		}

		private void AutoNext(){
		}

		//PreviewとSwipeで使用
		public void PlayFirstVoice(){
			// Always plays the voice of entry 0, whichever entry is on screen.
			if(viewInfo != null && viewInfo.Count > 0){
				long id = viewInfo[0].id;
				Y3.Sound.Conductor.StopAllVOICE();
				SoundUtil.PlayHomeVoice(id);
			}
		}

		/// <summary>
		/// One gallery entry: the master id (also used as the voice id and the tap id), the sprite,
		/// and the rarity that selects the background.
		/// </summary>
		private class ViewInfo{
			public long id;
			public Sprite image;
			public int rarity;

			public ViewInfo(CardData card){
				MasterCardData master = card.MasterData();
				CommonProcess(master.id, master.rarity, GetCardImageByRarity(card));
			}

			/// <summary>
			/// Built from master data alone, as for base cards, so it always uses the full-size
			/// image.
			/// </summary>
			public ViewInfo(MasterCardData m){
				CommonProcess(m.id, m.rarity, SingletonMonoBehaviour<GameResourceManager>.Instance.GetCardFullSizeImage(m.image_id));
			}

			private void CommonProcess(long id, int rarity, Sprite image){
				this.id = id;
				this.rarity = rarity;
				this.image = image;
			}

			/// <summary>
			/// The character image is the default. Rarity 400 and above uses the full-size image.
			/// Rarity 300 to 399 follows the event rule when extra_image_potential is 0 or more,
			/// and the normal rule otherwise. Below 300, the character image is kept. For example,
			/// rarity 300 with extra 3 and potential 2 gives the character image.
			/// </summary>
			private Sprite GetCardImageByRarity(CardData card){
				var master = card.MasterData();
				Sprite sprite = SingletonMonoBehaviour<GameResourceManager>.Instance.GetCardCharacterImage(master.image_id);
				if(master.rarity >= 400){
					sprite = SingletonMonoBehaviour<GameResourceManager>.Instance.GetCardFullSizeImage(master.image_id);
				}else if(master.rarity >= 300){
					if(master.extra_image_potential >= 0) {
						sprite = GetCardEventImage(master.image_id, card.potential, master.extra_image_potential);
					} else {
						sprite = GetCardNormalImage(master.image_id);
					}
				}

				return sprite;
			}

			private Sprite GetCardEventImage(long image_id, int potential, int extra_image_potential) {
				var sprite = SingletonMonoBehaviour<GameResourceManager>.Instance.GetCardCharacterImage(image_id);
				// The full-size image is used only once potential reaches the threshold: potential
				// 3 against 3 qualifies, and 2 does not.
				if(potential >= extra_image_potential) {
					sprite = SingletonMonoBehaviour<GameResourceManager>.Instance.GetCardFullSizeImage(image_id);
				}

				return sprite;
			}

			private Sprite GetCardNormalImage(long image_id) {
				var sprite = SingletonMonoBehaviour<GameResourceManager>.Instance.GetCardCharacterImage(image_id);
				// Outside the home scene, including when no scene name was passed, the full-size
				// image is used.
				if(currentSceneName != "App/Scenes/HomeScene"){
					sprite = SingletonMonoBehaviour<GameResourceManager>.Instance.GetCardFullSizeImage(image_id);
				}

				return sprite;
			}
		}
	}
}
