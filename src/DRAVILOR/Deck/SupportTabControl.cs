/*
 * Tab strip of deck entries, one per main card. SetupControl records each entry by tab index,
 * fills its slot and its element and attack-type icons, and selects the tab whose setId matches.
 * OnClick swaps the background and publishes the entry with its slot to OnClickAsObservable
 * subscribers.
 */
using UnityEngine;
using Y3.Utils;
using System.Collections.Generic;
using DRAVILOR.Data;
using UnityEngine.UI;
using System;
using UniRx;
using System.Linq;
using Y3.Data;

namespace DRAVILOR.Deck
{
    public class SupportTabControl : MonoBehaviour
    {
        [SerializeField]
        ImageSwapper tabBackgroundImage;

        [SerializeField]
        DeckSlot[] tabSlot;

        [SerializeField]
        ImageSwapper[] elementsImage;
        [SerializeField]
        ImageSwapper[] distanceImage;

        Dictionary<int, DeckCardData> mainCards = new Dictionary<int, DeckCardData>();
        Subject<Tuple<DeckCardData, DeckSlot>> subject = new Subject<Tuple<DeckCardData, DeckSlot>>();

        /// <summary>
        /// Index of the selected tab, -1 until one is chosen; GetCardData throws
        /// KeyNotFoundException while it is -1, since no entry is stored under that key.
        /// </summary>
        int onSelectedId = -1;

        public int TabIndex { get { return onSelectedId; } }

        public void OnClick(int i)
        {
            // Clicking the current tab again publishes nothing.
            if(onSelectedId == i)
            {
                return;
            }

            onSelectedId = i;
            tabBackgroundImage.SetIndex(i);
            subject.OnNext(Tuple.Create(mainCards[onSelectedId], tabSlot[i]));
        }

        public DeckCardData GetCardData()
        {
            return mainCards[onSelectedId];
        }

        public DeckCardData[] GetAllCardData()
        {
            return mainCards.Values.ToArray();
        }

        public IObservable<Tuple<DeckCardData, DeckSlot>> OnClickAsObservable()
        {
            // AddTo ties the subject's disposal to this component's GameObject.
            subject.AddTo(this);
            return subject.AsObservable();
        }

		public void SetupControl(DeckCardData[] data, long selectedSetId)
		{
			if (data == null || data.Length == 0)
			{
				return;
			}

			CardData cardData = null;
            int foundIndex = -1;
            // Reset so that the OnClick below always publishes, even when the matched tab was
            // already selected.
            onSelectedId = -1;

			for (int i = 0; i < data.Length; i++)
			{
                // If several entries match, the last one wins; with none, no tab is selected.
                if (data[i].setId == selectedSetId)
                {
                    foundIndex = i;
                }
                
                mainCards[i] = data[i];
                tabSlot[i].SetId(data[i].user_card_id);

				if (data[i].user_card_id != null)
				{
					DataStore.CardData.TryGetValue(data[i].user_card_id.Value, out cardData);
					tabSlot[i].Setup(cardData, true);

					tabSlot[i].SetLockType(DeckSlot.Status.UNUSED);

					if (cardData != null)
					{
						var masterData = cardData.MasterData();
						// Element and attack type are 1-based, so element 3 picks image index 2.
						elementsImage[i].SetIndex(masterData.element - 1);
						distanceImage[i].SetIndex(masterData.attack_type - 1);
					}
				}
				else
				{
					tabSlot[i].Setup((CardData)null);
					tabSlot[i].SetLockType(DeckSlot.Status.UNUSED);
				}
			}

            if(foundIndex != -1)
            {
                OnClick(foundIndex);
            }
		}
    }
}
