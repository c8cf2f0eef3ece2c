/*
 * Fills a list cell's three text fields from an item record. It dispatches on the item's concrete
 * type. Each variant writes the id, a name-and-quantity line from the item's master data, and for
 * room items a description.
 */
using UnityEngine;
using UnityEngine.UI;
using Y3.Data;
using Y3.UI;

namespace Y3.UI
{
    public class ItemCell: BaseCell
    {

        [SerializeField]
        private Text info1;
        [SerializeField]
        private Text info2;
        [SerializeField]
        private Text info3;

        /// <summary>
        /// Casting to BaseItemData picks the typed overload below; a non-item object throws
        /// InvalidCastException, and a null passes through and matches no branch, so nothing is
        /// written.
        /// </summary>
        public override void SetData(object d)
        {
            SetData((BaseItemData)d);
        }

        public void SetData(BaseItemData data)
        {
            if (data is EnhancementItemData)
            {
                SetData((EnhancementItemData)data);
            }
            else if (data is EvolutionItemData)
            {
                SetData((EvolutionItemData)data);
            }
            else if (data is RoomItemData)
            {
                SetData((RoomItemData)data);
            }
        }

        /// <summary>
        /// Unlike the other variants this leaves info3 untouched, so a reused cell keeps its old
        /// third line.
        /// </summary>
        public virtual void SetData(EnhancementItemData data)
        {         
            MasterEnhancementItemData masterData = data.MasterData();
            info1.text = data.id.ToString();
            info2.text = string.Format("名前:{0} 所持数:{1}", masterData.name,data.GetDisplayQuantity());
        }

        public void SetData(EvolutionItemData data)
        {            
            MasterEvolutionItemData masterData = data.MasterData();
            info1.text = data.id.ToString();
            info2.text = string.Format("名前:{0} 所持数:{1}",masterData.name,data.GetDisplayQuantity());
            info3.text = string.Empty;
        }

        public void SetData(RoomItemData data)
        {
            MasterRoomItemData masterData = data.MasterData();
            info1.text = data.id.ToString();
            // Room items show the raw quantity field, while the other two variants use
            // GetDisplayQuantity.
            info2.text = string.Format("名前:{0} 所持数:{1}", masterData.name,data.quantity);
            info3.text = masterData.description;
        }
    }
}
