/*
 * Singleton that runs Google Play purchases through the Prime31 GoogleIAB plugin and an Android
 * event listener. PurchaseProduct starts a purchase and blocks further requests until the listener
 * reports success, failure or cancellation. On success the receipt is posted to the server,
 * OnCompleteBuyProcess subscribers are notified, the user's billing points are updated with a
 * completion message, and the product is consumed. CheckIfAnyUnconsumeProduct queries the
 * inventory for the server's product list.
 */
using biscuit.Network;
using biscuit.Utils;
using DG.Tweening;
using Holoville.HOTween.Plugins.Core;
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using DRAVILOR;
using Y3.Utils;

public class PaymentManager : SingletonMonoBehaviour<PaymentManager>
{
    /// <summary>
    /// Emits each receipt after the server accepts it; nothing here completes it.
    /// </summary>
    private Subject<Receipt> onCompleteBuyProcess = new Subject<Receipt>();

	private IABEventListener payment;
    /// <summary>
    /// Guards against overlapping purchases; cleared by every listener callback except the
    /// inventory query.
    /// </summary>
    private bool blockedInput = false;
    public ILoading indicator;
    private static string key = "YOUR_GOOGLE_PLAY_LICENSE_KEY";

    public IObservable<Receipt> OnCompleteBuyProcess()
    {
        return onCompleteBuyProcess.AsObservable();
    }

    void Awake()
    {
		this.payment = AndroidIABEventListener.Instance;
    }
    
	void OnEnable()
    {
        Debug.Log("PaymentManager OnEnable");
		// Relies on Awake having set payment, which Unity runs before OnEnable; handlers are
		// detached on disable, so a disabled manager ignores billing events.
		this.payment.OnCompletedQueryInventory += OnReceivedProductListFromPaymentServer;
        this.payment.OnRequestPurchase += OnRequestBuyProduct;
        this.payment.OnFailedPurchase += OnTransactionFailed;
        this.payment.OnCancelledPurchase += OnTransactionCancelled;
    }
	
    void OnDisable()
    {
		this.payment.OnCompletedQueryInventory -= OnReceivedProductListFromPaymentServer;
        this.payment.OnRequestPurchase -= OnRequestBuyProduct;
        this.payment.OnFailedPurchase -= OnTransactionFailed;
        this.payment.OnCancelledPurchase -= OnTransactionCancelled;
    }

    private static bool initialized;
    public static bool Initialized
    {
        get { return initialized; }
    }

    public void Init()
    {
        initialized = true;
        Prime31.GoogleIAB.init(key);
    }

    public struct Receipt
    {
        public string order_id;
        public string product_id;
        public string payment_date;
        public string receipt;
        public string receipt_state;
    }

    int buyQuantity;
    public void PurchaseProduct(string product_id, int buyQuantity)
    {
        if (this.blockedInput) return;
        this.blockedInput = true;
        // The quantity is kept in a field because the completion message is built later in
        // UpdateUserData.
        this.buyQuantity = buyQuantity;
        Prime31.GoogleIAB.purchaseProduct(product_id);
    }

    public void Consume(string productId)
    {
        Prime31.GoogleIAB.consumeProduct(productId);
    }

    #region Transaction Callbacks
    void OnReceivedProductListFromPaymentServer(string[] productIDs)
    {

    }

    void OnRequestBuyProduct(Receipt receipt)
    {
        this.blockedInput = false;

        if (indicator != null)
        {
            indicator.ShowLoading();
        }

        UpdateUserPaymentEntity.Request query = new UpdateUserPaymentEntity.Request(receipt);

        // Order on success: hide the indicator, notify subscribers, update points and show the
        // message, then consume the product so it can be bought again.
        UpdateUserPaymentEntity.Post(query, rst =>
        {
            if (indicator != null) {
                indicator.HideLoding();
            }

            this.onCompleteBuyProcess.OnNext(receipt);

            UpdateUserData(rst, () => {});

            Consume(receipt.product_id);

        }, ApiErrorCallback, ApiTimeoutCallback);
    }

    void OnTransactionCancelled()
    {
        this.blockedInput = false;
    }

    void OnTransactionFailed(string message)
    {
        this.blockedInput = false;

        // 購入処理に失敗しました
        string content = ConvertUtil.ConvertToString(TextData.IDs.Shop_BuyFail);
        
        this.MessageDialog(content, ConvertUtil.ConvertToString(TextData.IDs.Shop_Buy_Fail_Title));
    }

    void UpdateUserData(UpdateUserPaymentEntity data, Action onClose)
    {
        // Billing points become paid plus free coins as returned by the server, e.g. 100 paid and
        // 20 free gives 120.
        UserManager.IData.BillingPoint.Value = data.paid_coin + data.free_coin;

        string content = TextData.Format(TextData.IDs.Shop_BuyGoldComplete, buyQuantity);
        // Message choice: a quantity under 1 or state AlreadyRegiste gives the already-registered
        // text, state Other gives the update text, and otherwise the completion text with the
        // quantity is shown.
        if (buyQuantity < 1) {
          content = ConvertUtil.ConvertToString(TextData.IDs.Shop_Buy_IABItem_AlreadyRegister);   
        }
        
        if (data.state == UpdateUserPaymentEntity.RceiptUpdateState.AlreadyRegiste)
        {
            content = ConvertUtil.ConvertToString(TextData.IDs.Shop_Buy_IABItem_AlreadyRegister);
        }
        else if (data.state == UpdateUserPaymentEntity.RceiptUpdateState.Other)
        {
            content = ConvertUtil.ConvertToString(TextData.IDs.Shop_Buy_IABItem_Update);
        }

        ModalObject m = new ModalObject("Layouts/Prefabs/Modal/GenericMsgBoxOk");
        m.OnInit((component, OnSuccess, OnFailure) =>
        {
            component["title"].GetComponent<Text>().text = ConvertUtil.ConvertToString(TextData.IDs.Shop_Buy_Comp_Title);
            component["label"].GetComponent<Text>().text = content;

        }).OnClose(() => { onClose(); }).ShowPopup();

    }
    
    void MessageDialog(string content, string title)
    {
        ModalObject m = new ModalObject("Layouts/Prefabs/Modal/GenericMsgBoxOk");
        m.OnInit((component, OnSuccess, OnFailure) =>
        {
            component["title"].GetComponent<Text>().text = title;
            component["label"].GetComponent<Text>().text = content;
        }).PushPopup();
    }

    #endregion Transaction Callbacks

    public void CheckIfAnyUnconsumeProduct(Action<biscuit.Network.APIClient.ErrorInfo> errorCallback = null, Action<Action> timeoutCallback = null)
    {
        Debug.Log("CheckIfAnyUnconsumeProduct");
        // Missing callbacks fall back to this manager's own error and timeout handlers.
        errorCallback = errorCallback ?? ApiErrorCallback;
        timeoutCallback = timeoutCallback ?? ApiTimeoutCallback;
        BillingItemListEntity.Get(OnReceiveProduct, errorCallback, timeoutCallback);
    }

    void OnReceiveProduct(BillingItemListEntity data)
    {
		// The server's product list is handed to the plugin's inventory query; results come back
		// through the listener's OnCompletedQueryInventory event.
		Prime31.GoogleIAB.queryInventory(data.GetProductList());
    }

	void ApiErrorCallback(biscuit.Network.APIClient.ErrorInfo error)
    {
        // Hides the loading indicator before reporting the error so the screen is not left showing
        // loading.
        if (indicator != null)
        {
            indicator.HideLoding();
        }

		APICallBack.Error(error);
    }

	void ApiTimeoutCallback(Action retry)
    {
		APICallBack.Timeout(retry);
    }

    
    public void TestPayment()
    {
		payment.TestPayment();
    }
}
