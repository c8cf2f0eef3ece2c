/*
 * Holds references to an item panel's widgets. SetThumbnail builds an item thumbnail inside
 * thumbTarget, sized to it, with the item's sprite and the given frame and background indices.
 */
using UnityEngine;
using UnityEngine.UI;
using Y3.Data;
using Y3.Utils;
using Y3.UI;
using DG.Tweening;

namespace Y3.Card.Enhancement
{
    public class ItemInfoView : MonoBehaviour
    {
        public Text familiarityRank;

        public Image familiarityFill;

        public Text upFamiliarity;

        public Text itemName;

        public Text itemCount;

        public RectTransform thumbTarget;

        public Image charaImg;

        public void SetThumbnail(long imageId, int frameIndex, int bgIndex)
        {
            var thumb = EnhancementItemThumbnail.Create(thumbTarget, false);

            // Copy the target's size so the new thumbnail fills the slot.
            thumb.GetComponent<RectTransform>().sizeDelta = thumbTarget.sizeDelta;

            thumb.icon.sprite = ResourceUtil.GetItemSprite(imageId);

            //	Set frame and bg
            thumb.frame.SetIndex(frameIndex);
            thumb.bg.SetIndex(bgIndex);
        }
    }
}
