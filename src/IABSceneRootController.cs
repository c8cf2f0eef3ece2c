/*
 * Drives the in-app billing shop scene. It fetches the billing product list from the server and
 * builds one button per product in a horizontally scrolling grid with paging dots. A selection
 * goes either to a birthdate registration popup or to PaymentManager for purchase. It registers
 * itself as PaymentManager's loading indicator and reloads the list after each completed purchase
 * and after a birthdate is registered. The legal information buttons open scrollable text modals.
 */
using Boomlagoon.JSON;
using DG.Tweening;
using Holoville.HOTween.Plugins.Core;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using DRAVILOR;
using Y3.Scene;
using Y3.Utils;
using Y3;

public class IABSceneRootController : SceneRootController, ILoading
{
    [SerializeField] GridLayoutGroup gridOfListBuyItem;
    [SerializeField] BuyIABItemButton IABItemBuyButtonPrefab;
    [SerializeField] ConfirmUserAgePopupView confirmUserAgePopupPrefab;
    ConfirmUserAgePopupView confirmUserAgePopup;
    [SerializeField] Transform popupContainer;
    [SerializeField] Button btnTradeLaw;
    [SerializeField] Button btnTradeMethod;
    [SerializeField] UILoading loading;
    [SerializeField] Button nextButton;
    [SerializeField] Button prevButton;
    [SerializeField] Y3.UI.Pagenation pagenation;

    private bool hasRegistered;

    void Start()
    {
        // Loaded under any other scene name, it sends the player to the start scene instead of
        // setting up the shop.
        if (gameObject.scene.name != "App/Scenes/Shop/ShopIABItemScene")
        {
            SceneTransfer.LoadSceneSingle("App/Scenes/StartScene");
            return;
        }

        PaymentManager.Instance.indicator = this;
        PaymentManager.Instance.OnCompleteBuyProcess()
            .Subscribe(_ => LoadProducts())
            .AddTo(this.gameObject);

        btnTradeLaw.GetComponentInChildren<Text>().text = TextData.Get(TextData.IDs.Shop_LegalInfo1).text;
        btnTradeMethod.GetComponentInChildren<Text>().text = TextData.Get(TextData.IDs.Shop_LegalInfo2).text;

        btnTradeLaw.onClick.AddListener(() =>
        {
            string content = string.Empty;      
            TextData.Param param = TextData.Get(TextData.IDs.Specified_Commercial_Transactions_Law_android);
            content = param.text;           
            ShowTradeLaw(TextData.Get(TextData.IDs.Shop_TitleTradeLaw).text, content);
        });

        btnTradeMethod.onClick.AddListener(() => ShowTradeLaw(TextData.Get(TextData.IDs.Shop_TitleTradeChangeMethod).text, TextData.Get(TextData.IDs.Shop_Act_On_Settlement).text));

        LoadProducts();
        loading.SetLoading(true);
    }

    void LoadProducts()
    {
        loading.SetLoading(true);
        pagenation.Reset();
        // Old buttons are destroyed before the request so a reload does not duplicate products.
        foreach (Transform child in gridOfListBuyItem.transform)
        {
            Destroy(child.gameObject);
        }

        BillingItemListEntity.Get(OnReceiveProduct, ApiErrorCallback, ApiTimeoutCallback);
    }

    void OnReceiveProduct(BillingItemListEntity data)
    {
        loading.SetLoading(false);
        // hasRegistered is refreshed only when products exist; an empty list keeps the previous
        // flag and shows a fixed no-products message.
        if (data.products.Length > 0)
        {
            this.hasRegistered = data.birthdate_registration;

            ShowIABItems(data.products);
        }
        else
        {
            ModalObject m = new ModalObject("Layouts/Prefabs/Modal/GenericMsgBoxOk");
            m.OnInit((component, OnSuccess, OnFailure) =>
            {
                component["title"].GetComponent<Text>().text = ConvertUtil.ConvertToString(TextData.IDs.Confirm);
                component["label"].GetComponent<Text>().text = "販売物がありません";
            }).ShowPopup();
        }

    }

    void ShowIABItems(BillingItemListEntity.IABItem[] lstItems)
    {
        foreach (BillingItemListEntity.IABItem product in lstItems)
        {
            BuyIABItemButton itemButton = Instantiate(IABItemBuyButtonPrefab, gridOfListBuyItem.transform, false);
            itemButton.ShowItemDetail(product);
            // product is the foreach variable, so each closure captures its own item.
            itemButton.onSelect = () => OnSelect(product);
        }

        // The code treats three items as one visible page: arrows appear only from four items, and
        // the indicator starts by highlighting indices 0 to 2.
        int numItems = lstItems.Length;
        nextButton.gameObject.SetActive(numItems > 3);
        prevButton.gameObject.SetActive(numItems > 3);
        pagenation.Setup(lstItems.Length);
        pagenation.SetActiveIndex(0, 2);
        pagenation.transform.localPosition = new Vector3(780 - pagenation.Width / 2, -385);

        // Scroll and arrow handlers are wired only when there is more than one page.
        if (numItems < 4) return;

        var scrollview = gridOfListBuyItem.GetComponentInParent<ScrollRect>();
        scrollview.OnValueChangedAsObservable()
            .Subscribe(pos =>
            {
                // Maps the normalized horizontal scroll to the leftmost visible index; with 7
                // items and pos.x 0.5, left is round(4 * 0.5) = 2, highlighting 2 to 4.
                int left = Mathf.RoundToInt((numItems - 3) * pos.x);
                pagenation.SetActiveIndex(left, left + 2);
            });

        nextButton.OnClickAsObservable()
            .Subscribe(_ => {
            // Moves the content 400 units left, clamped so its right edge stays at the viewport's;
            // a 1200 wide viewport with 2000 wide content limits x to -800.
            float x = scrollview.content.localPosition.x - 400;
            x = Mathf.Max(scrollview.GetComponent<RectTransform>().sizeDelta.x - scrollview.content.sizeDelta.x, x);

            scrollview.content.DOLocalMoveX(x, 0.5f);            
        }).AddTo(this.gameObject);

        prevButton.OnClickAsObservable()
            .Subscribe(_ => {
                // Moves 400 units right, clamped at 0 so the first item stays at the left edge.
                float x = scrollview.content.localPosition.x + 400;
                x = Mathf.Min(0, x);

                scrollview.content.DOLocalMoveX(x, 0.5f);
            }).AddTo(this.gameObject);
    }

    void ShowPopupConfirmUserAge()
    {
        // Reuses an open popup; the field compares as null again once the popup object has been
        // destroyed.
        if (null == confirmUserAgePopup)
        {
            confirmUserAgePopup = Instantiate(confirmUserAgePopupPrefab, popupContainer, false);
            confirmUserAgePopup.onStartRegister = OnRegister;

            MotionUtil.FadeIn(confirmUserAgePopup.transform, 0.2f);
        }
    }

    void OnRegister(string birthdate)
    {
        loading.SetLoading(true);

        // On success the list is reloaded, which refreshes hasRegistered from the server, and the
        // popup is closed.
        BirthdateRegistrationEntity.Post(new BirthdateRegistrationEntity.Request(birthdate), t =>
        {
            LoadProducts();
            confirmUserAgePopup.Hide();
        }
        , ApiErrorCallback, ApiTimeoutCallback);
    }
    void ShowTradeLaw(string title, string content)
    {
        // Clears everything under popupContainer, including an open age popup, before pushing the
        // modal.
        foreach (Transform child in popupContainer)
        {
            Destroy(child.gameObject);
        }

        ModalObject trade = new ModalObject("Layouts/Prefabs/Modal/ScrollMsgBoxCancel");

        trade.OnInit((component, OnSucces, OnFailure) => 
        {
            component["title"].FetchComponent<Text>().text = title;
            Text label = component["label"].FetchComponent<Text>().gameObject.GetComponent<Text>();
            label.text = content;
            label.alignment = TextAnchor.MiddleLeft;
            component["cancel"].FetchComponent<Button>().GetComponentInChildren<Text>().text = TextData.Get(TextData.IDs.Close).text;
        }).PushPopup();
    }


    void OnSelect(BillingItemListEntity.IABItem data)
    {
        // Purchases start only after the server reports a registered birthdate.
        if (!this.hasRegistered)
        {
            ShowPopupConfirmUserAge();
            return;
        }

        // The point count is passed as the purchase quantity used later in the completion message.
        AdSdkManager.SendPurchase(data.price);
        PaymentManager.Instance.PurchaseProduct(data.product_id, data.point);

    }
}
