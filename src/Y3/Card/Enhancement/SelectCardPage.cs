/*
 * Card list page for picking a card. The first time the window appears, the thumbnail list is
 * filled from every card in DataStore and tap and long-hold streams are subscribed; later
 * appearances only refresh the list. A tap opens the card detail or moves to the next page,
 * depending on the display mode, and a long hold opens the detail. SetTutorial refills the list in
 * tutorial mode and passes on taps only for master ID 100010.
 */
using UnityEngine;
using UnityEngine.UI;
using Y3.Data;
using Y3.Utils;
using Y3.View.Thumb;
using System.Linq;
using Y3.Scene;
using UniRx;
using Y3.Tutorial;

namespace Y3.Card.Enhancement
{
    public class SelectCardPage : BasePage
    {
        [SerializeField] protected CardThumbListController cardList;
		[SerializeField] Button closeButton;
		[SerializeField] CardThumbnail.DisplayMode cardDisplayMode;

		/// <summary>
		/// Set on the first InitThumb so the list data and subscriptions are added only once; later
		/// calls just refresh.
		/// </summary>
		bool initialized;

		public CardThumbListController CardList{get{ return cardList; }}

        internal static string NO_REFLESH = "noreflesh";

		protected void Awake(){
			closeButton.OnClickAsObservable ().Subscribe (_ => {
				BackKeyManager.Instance.DoBack ();
			});
		}
		public override void OnAppearWindow (object data = null)
		{
			// Window data equal to NO_REFLESH skips setup and refresh, as does a running tutorial;
			// data must be null or a string, since the cast throws otherwise.
			if(((string)data) == NO_REFLESH){
				return;
			}
			if (TutorialRootController.Tutee) {
				return;
			}
			InitThumb();
		}

		void InitThumb(){
			if (initialized) {
				cardList.Refresh ();
				return;
			}

			initialized = true;
				
			cardList.DisplayMode = cardDisplayMode;
			cardList.SetData (DataStore.CardData.Values.ToList());

			// Taps and holds are dropped while a scene transfer is running, and AddTo ends the
			// subscriptions with this GameObject.
			cardList.AsTapThumbnailObservable ()
				.Where (_ => !SceneTransfer.SceneIsTransferring)
				.Subscribe (x => {
					OnTap (x);
				}).AddTo (gameObject);

			cardList.AsLongHoldObserver ()
				.Where (_ => !SceneTransfer.SceneIsTransferring)
				.Subscribe (obj => {
					OpenDetail (obj.data);
				}).AddTo (gameObject);
		}

		void OpenDetail(CardData card){
			ModalUtil.CardOpne (card, cardList.SortedData);
		}

		protected virtual void OnTap (BaseThumbnailListController<CardData>.TapObject x)
        {
			// Display modes other than List, Enhancement and Tutorial ignore the tap.
			switch (cardDisplayMode) {
			case CardThumbnail.DisplayMode.List:
				{
					OpenDetail (x.data);
					break;
				}
			case CardThumbnail.DisplayMode.Enhancement:
			case CardThumbnail.DisplayMode.Tutorial:
				{
					GotoNextPage (x.data.id);
					break;
				}
			}
        }

        //Tutorial:強化

        public void SetTutorial ()
        {
            var dataList = DataStore.CardData.Values.ToList ();
            
            // Taps on cards whose master_id is not 100010 are filtered out below; this path
            // subscribes on its own and does not set initialized.
            cardList.TutorialSelectId = 100010;
            cardList.DisplayMode = cardDisplayMode = CardThumbnail.DisplayMode.Tutorial;
            cardList.SetData (dataList);
            cardList.View.SetTutorial ();
            cardList.AsTapThumbnailObservable()
                .Where (_ => !SceneTransfer.SceneIsTransferring) 
                .Where(arg => arg.data.master_id == 100010)
                .Subscribe (x => {
                    OnTap (x);
                }).AddTo (gameObject);
        }
    }
}
