/*
 * Recycle-scroll row for one stack of gacha tickets. It reads the name and icon from the ticket's
 * master data, shows the stack size capped at the ticket display maximum, and prints the expiry as
 * month/day hour:minute.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UniRx;
using DRAVILOR.Data;
using Y3.Utils;
using static DRAVILOR.UI.RecycleScrollView;
using DRAVILOR.Sound;
using Y3.Data;

namespace DRAVILOR.Gacha
{
    public class GachaTicketView : BaseItem<GachaTicketView.ViewModel>
    {
        [SerializeField]
        Image icon;
        [SerializeField]
        Text titleTxt;
        [SerializeField]
        Text countTxt;
        [SerializeField]
        Text expirationTxt;

        [SerializeField]
        public Button button;


        public override void SetData(ViewModel model)
        {
            MasterGachaTicketData master = model.data.MasterData();
            icon.sprite = ResourceUtil.GetItemSprite(master.image_id);
            titleTxt.text = master.name;
            countTxt.text = model.GetDisplayQuantity().ToString();
            expirationTxt.text = UnixTime.FromUnixTime(model.data.expired_at).ToString("MM/dd HH:mm");
        }

        public class ViewModel
        {
            public GachaTicketData data;
            /// <summary>
            /// How many identical tickets this row stands for; only the displayed number is capped,
            /// not this stored count.
            /// </summary>
            public int sameQuantity;

            public int GetDisplayQuantity()
            {
                return Mathf.Min(DisplayMaxCount.GachaTicket, sameQuantity);
            }
            /// <summary>
            /// Applies the same cap to a quantity the caller supplies.
            /// </summary>
            public int GetDisplayQuantity(int q)
            {
                return Mathf.Min(DisplayMaxCount.GachaTicket, q);
            }
        }


    }
}
