/*
 * One row of the misc tab, drawn in one of three modes chosen by ViewModel.type: stamina item,
 * brave coin balance or story item. SetData dispatches to one setter per mode. Each setter sets
 * the active state of the description and the extra button itself, because a recycled row may last
 * have shown another mode. Create instantiates the row prefab from Resources under a given parent.
 */
using UnityEngine;
using UnityEngine.UI;
using Y3.Data;
using static DRAVILOR.UI.RecycleScrollView;
using Y3.Utils;

namespace Y3.Itemlist
{
    public class MiscItemView : BaseItem<MiscItemView.ViewModel>
    {
        public const string prefabPath = "Layouts/Prefabs/Item/MiscItemView";

        // Misc
        [SerializeField]
        private Text title;

        [SerializeField]
        private Text countTxt;

        [SerializeField]
        private Text descTxt;

        [SerializeField]
        public UnityEngine.UI.Button button;

        [SerializeField]
        private UnityEngine.UI.Button dummyButton;

        [SerializeField]
        private Image iconImg;
        
        /// <summary>
        /// Loads the prefab from the Resources path in prefabPath. worldPositionStays defaults to
        /// false, so the row takes the parent's local layout.
        /// </summary>
        public static MiscItemView Create(Transform parent, bool worldPositionStays = false)
        {
            MiscItemView prefab = Resources.Load<MiscItemView>(prefabPath);
            return Instantiate(prefab, parent, worldPositionStays);
        }

        public enum ViewType
        {
            StaminaItem,
            BraveCoin,
            StoryItem
        }
        /// <summary>
        /// Only the field that matches type is read: staminaItemData for StaminaItem, quantity for
        /// BraveCoin and evolutionItemData for StoryItem.
        /// </summary>
        public class ViewModel
        {
            public StaminaItemData staminaItemData;

            public EvolutionItemData evolutionItemData;

            public int quantity;
            public ViewType type;

            public ViewModel(ViewType type)
            {
                this.type = type;
            }
        }
        
        public override void SetData(ViewModel d)
        {
            switch (d.type)
            {
                case ViewType.StaminaItem:
                    SetStaminaItem(d.staminaItemData);
                    break;
                case ViewType.BraveCoin:
                    SetBraveCoin(d.quantity);
                    break;
                case ViewType.StoryItem:
                    SetStoryItem(d.evolutionItemData);
                    break;
            }
        }
        
        /// <summary>
        /// Shows the description and the extra button. Title, description and icon come from the
        /// item's master record.
        /// </summary>
        private void SetStaminaItem(StaminaItemData d)
        {
            descTxt.gameObject.SetActive(true);
            dummyButton.gameObject.SetActive(true);
            var data = d.MasterData();
            title.text = data.name;
            countTxt.text = d.GetDisplayQuantity().ToString();
            descTxt.text = data.description;
            iconImg.sprite = ResourceUtil.GetItemSprite(data.image_id);
        }
        
        private void SetBraveCoin(int count)
        {
            descTxt.gameObject.SetActive(false);
            dummyButton.gameObject.SetActive(false);
            title.text = ConvertUtil.ConvertToString(TextData.IDs.BraveCoin);
            // N0 adds group separators with no decimals, so 12345 shows as 12,345 under an English
            // culture.
            countTxt.text = count.ToString("N0");
            iconImg.sprite = ResourceUtil.GetBraveCoinPointIcon();
        }
        
        /// <summary>
        /// Shows the description but hides the extra button. Name, description and icon come from
        /// the master record, while the count comes from the user's data.
        /// </summary>
        private void SetStoryItem(EvolutionItemData d)
        {
            descTxt.gameObject.SetActive(true);
            dummyButton.gameObject.SetActive(false);
            var data = d.MasterData();
            title.text = data.name;
            countTxt.text = d.GetDisplayQuantity().ToString();
            descTxt.text = d.MasterData().description;
            iconImg.sprite = ResourceUtil.GetItemSprite(data.image_id);
        }
    }
}
