/*
 * One draw button on a gacha tab. SetData resets the cost labels and click listeners, then shows
 * the label for the lineup's draw type and its cost unless tickets pay for it. It also decides
 * what a tap does: non-consumable billing lineups open an alert that can lead to the shop, and
 * others call back with the lineup. A null lineup hides every label and disables the button.
 * SetTicketData reuses SetData for ticket lineups, adds a days-left counter and replaces the tap
 * handler.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Y3.Entities;
using Y3.Scene;
using Y3.Utils;
using DRAVILOR.Data;
using DRAVILOR.Sound;

namespace DRAVILOR.Gacha.Top
{
    public class GachaPlayButtonView : MonoBehaviour
    {
        public enum DisplayType
        {
            Billing, //ビリングPt
            Friend,  //フレポ
            TicketOnly, //チケットのみ
        }

        public enum TextType
        {
            Single, //1単押し
            Multi,//複数押し
            Daily,//デイリー限定
            Ticket,//チケットのみ
        }

        [SerializeField]
        EnumTextDictionary gachaTextDict;

        [SerializeField]
        EnumViewDictionary countDisplayDict;

        [SerializeField]
        Image background;
        [SerializeField]
        Sprite extraButtonImage;

        Color NormalButtonColor = new Color(187, 212, 9, 255) / 255;
        Color PickupButtonColor = new Color(241, 138, 14, 255) / 255;

        Nullable<int> billingPoint = null;
        int spinCnt;
        
        public void SetTicketData(Lineup data, DateTime endDay, Action onTap = null)
        {

            // With no callback, SetData here only sets the labels, background and interactability;
            // the onTap wiring below decides what a tap does.
            SetData(data, Kind.Billing, null);
            SetEndDay(endDay);
            var button = GetComponentInChildren<Button>(true);
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() =>
            {
                if(onTap != null)
                {
                    onTap();
                }
            });
        }

        public void Start()
        {

            var button = GetComponentInChildren<Button>();

        }

        //----------モーダル押下　各シーンへ遷移
        void LoadShop(string targetScene)
        {
            Y3.Sound.Conductor.PlaySE(SEList.system_se_common_button);
            Y3.Scene.SceneTransfer.LoadSceneAdditive("App/Scenes/Shop/ShopScene", null, targetScene, false, true);
        }

        public void SetData(Lineup data, Kind kind, Action<Lineup> onTap)
        {
            // All cost labels start hidden so a reused button keeps none from an earlier lineup.
            foreach (var countView in countDisplayDict.Values)
            {
                countView.gameObject.SetActive(false);
            }

            // The buttons of a hidden tab are set up too, so inactive objects are searched as well.
            var button = GetComponentInChildren<Button>(true);
            // Drops listeners from an earlier SetData so taps don't stack handlers.
            button.onClick.RemoveAllListeners();

            if (data != null)
            {
                SetGachaTex(data);
                SetBackgroudColor(data.consumption_resource_id);

                //チケットは表示しない
                if (data.consumption_resource_id == ConsumptionResourceId.TicketMulti ||
                data.consumption_resource_id == ConsumptionResourceId.TicketSingle)
                {

                }
                else
                {
                    SetConsumePoint(data, kind);
                }

                // && binds tighter than ||, so this reads: a BillingPoint or DailyBillingPoint
                // lineup that is not consumable.
                if (data.consumption_resource_id == ConsumptionResourceId.BillingPoint && !data.consumable ||
                data.consumption_resource_id == ConsumptionResourceId.DailyBillingPoint && !data.consumable)
                {
                    //消費しない代わりに消費ptダイアログを出す
                    button.OnClickAsObservable().Subscribe(_ =>
                    {
                        ModalObject.Popup(
                            "Layouts/Prefabs/Modal/GenericMsgBoxOkCancel",
                            "Gh_Alert_Title",
                            string.Format(ConvertUtil.ConvertToString(TextData.IDs.Gh_Alert_Text), data.consumption_amount, data.lot_count),
                            "Gh_Alert_Ok",
                            "Cancel",
                            () =>
                            {
                                LoadShop("App/Scenes/Shop/ShopIABItemScene");
                            });
                    }).AddTo(this);

                    // Marking the lineup consumable lets the assignment below enable the button so
                    // the alert can open; this changes the shared Lineup object, so a later
                    // SetData with the same lineup takes the normal tap path.
                    data.consumable = true;

                }
                else
                {
                    button.onClick.AddListener(() =>
                    {
                        if (onTap != null)
                        {
                            onTap(data);
                        }
                    });
                }
                // Example: a FriendPoint lineup with consumable false stays disabled, while a
                // non-consumable BillingPoint lineup ends up enabled because of the line above.
                button.interactable = data.consumable;
            }
            else
            {
                foreach (var TextObj in gachaTextDict.Values)
                {
                    TextObj.gameObject.SetActive(false);
                }
                button.interactable = false;
            }
        }

        void SetBackgroudColor(ConsumptionResourceId id)
        {
            // Only DailyBillingPoint swaps in the extra sprite; other ids leave the sprite as it
            // is.
            if (id == ConsumptionResourceId.DailyBillingPoint)
            {
                background.sprite = extraButtonImage;
            }
        }

        void SetGachaTex(Lineup data)
        {
            foreach (var item in gachaTextDict.Values)
            {
                item.gameObject.SetActive(false);
            }

            // Example: lot_count 10 paid with BillingPoint gives Multi and a label formatted with
            // 10. A DailyBillingPoint lineup becomes Daily whatever its lot_count, and ticket
            // lineups become Ticket.
            TextType setType = (data.lot_count == 1) ? TextType.Single : TextType.Multi;

            switch (data.consumption_resource_id)
            {
                case DRAVILOR.Data.ConsumptionResourceId.DailyBillingPoint:
                    //デイリー限定
                    setType = TextType.Daily;
                    break;
                case DRAVILOR.Data.ConsumptionResourceId.TicketSingle:
                case DRAVILOR.Data.ConsumptionResourceId.TicketMulti:
                    //チケット限定
                    setType = TextType.Ticket;
                    break;
            }

            var textObj = gachaTextDict[setType];
            textObj.gameObject.SetActive(true);
            if (setType == TextType.Multi || setType == TextType.Single)
            {
                //1,複数回押しのみ回数変換表示
                var text = TextData.Get(TextData.IDs.Gh_UI_PlayGaha).text;
                textObj.text = string.Format(text, data.lot_count);
            }
        }

        void SetEndDay(DateTime time)
        {
            var obj = countDisplayDict[DisplayType.TicketOnly];
            obj.gameObject.SetActive(true);
            // TimeSpan.Days truncates, so 1 is added: 36 hours left shows 2 and 5 hours left shows
            // 1.
            obj.SetCount((time - DateTime.Now).Days + 1);
        }

        void SetConsumePoint(Lineup data, Kind kind)
        {
            //通常ガチャ
            var type = (kind == Kind.Billing) ? DisplayType.Billing : DisplayType.Friend;
            var countView = countDisplayDict[type];
            countView.gameObject.SetActive(true);
            countView.SetCount(data.consumption_amount);
        }
    }

    [Serializable]
    public class EnumTextDictionary : SerializableDictionaryBase<GachaPlayButtonView.TextType, Text> { }

    [Serializable]
    public class EnumViewDictionary : SerializableDictionaryBase<GachaPlayButtonView.DisplayType, CountDisplayView> { }

}
