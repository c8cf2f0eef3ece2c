/*
 * Renders one row of the evolution item list: a group title and up to three item slots, each a
 * count text and an icon whose parent object is shown or hidden. SetData takes a ViewModel whose
 * three-entry data array maps in order to slots A, B and C. The row keeps one long-press
 * subscription per icon, so a recycled row drops the previous item's handler before it binds the
 * next one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Y3.Data;
using static DRAVILOR.UI.RecycleScrollView;
using Y3.Utils;
using UniRx;
using UniRx.Triggers;

namespace Y3.Itemlist
{
    public class EvolutionItemView : BaseItem<EvolutionItemView.ViewModel>
    {
        // Title
        [SerializeField]
        private Text title;

        // Item 1
        [SerializeField]
        private Text countA;

        [SerializeField]
        private Image iconA;

        // Item 2
        [SerializeField]
        private Text countB;

        [SerializeField]
        private Image iconB;

        // Item 3
        [SerializeField]
        private Text countC;

        [SerializeField]
        private Image iconC;

        /// <summary>
        /// Keyed by icon, so each slot holds at most one live long-press handler. An entry is
        /// disposed and removed before its slot is bound again.
        /// </summary>
        private readonly Dictionary<Image, IDisposable> longTapSubscriptions = new Dictionary<Image, IDisposable>();

        /// <summary>
        /// Row model. Both constructors allocate three entries, with index 0 to 2 feeding slots A
        /// to C; a null entry hides its slot.
        /// </summary>
        public class ViewModel
        {
            public string name;

            public EvolutionItemData.IDType type;

            public EvolutionItemData[] data;

            public ViewModel(string name, EvolutionItemData a, EvolutionItemData b, EvolutionItemData c)
            {
                this.name = name;
                data = new EvolutionItemData[3];
            }

            public ViewModel()
            {
                data = new EvolutionItemData[3];
            }
        }

        public override void SetData(ViewModel d)
        {
            title.text = d.name;
            // Slot order is fixed: data[0] always goes to A, data[1] to B and data[2] to C.
            SetData(d.data[0], countA, iconA);
            SetData(d.data[1], countB, iconB);
            SetData(d.data[2], countC, iconC);
        }

        private void SetData(EvolutionItemData d, Text text, Image img)
        {
            IDisposable previous;
            // Dispose first, so a row reused for another group never opens the info modal of the
            // item it showed before.
            if (longTapSubscriptions.TryGetValue(img, out previous))
            {
                previous.Dispose();
                longTapSubscriptions.Remove(img);
            }
            // A non-null entry shows its display quantity and its master record's sprite, reveals
            // the slot's parent (the button) and subscribes a long press that opens the item's
            // name and description. A null entry hides the parent, and with it the whole slot.
            if (d != null)
            {
                text.text = d.GetDisplayQuantity().ToString();
                img.sprite = ResourceUtil.GetItemSprite(d.MasterData().image_id);
                img.transform.parent.gameObject.SetActive(true);

                // long tap
                longTapSubscriptions[img] = img.transform.parent.GetComponent<UnityEngine.UI.Button>().transform.OnLongPointerDownAsObservable().Subscribe(_ =>
                {
                    ModalUtil.ItemOpen(d.MasterData().name, d.MasterData().description);
                });
            }
            else
            {
                img.transform.parent.gameObject.SetActive(false);
            }
        }
    }
}
