/*
 * Binds the player values in UserManager.IData to the header: the experience gauge and
 * remaining-exp text, counting coin and billing labels, the level, and a stamina full-recovery
 * countdown. Initialize, run from Start, sets up these subscriptions. SetupUI then writes a
 * HeaderEntity into the same reactive values, and the subscriptions draw the result. The billing
 * button opens the shop. The stamina button opens a dialog of owned stamina items, fetching them
 * first if nothing is cached, or opens the shop when none are owned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Y3.Scene;
using Y3.Utils;
using Y3.Entities;
using biscuit.Utils;
using Y3.View;
using Y3.UI;
using Y3.Itemlist;
using Y3.Data;
using Y3.Sound;
using UniRx;
using DRAVILOR.Sound;
using DRAVILOR.UI;

public class HeaderUI : MonoBehaviour
{
    /// <summary>
    /// ユーザーのレベル
    /// </summary>
    [SerializeField]
    protected Text userLevelLabel;

    /// <summary>
    /// ユーザーの経験値
    /// </summary>
    [SerializeField]
    protected Text userExpLabel;

    /// <summary>
    /// ゲームコイン所持数
    /// </summary>
    [SerializeField]
    [Range(0.1f, 2.0f)]
    float gameCoinPtTxtSpeed = 1.0f;

    [SerializeField]
    protected Text gameCoinPtTxt;

    /// <summary>
    /// 課金ポイント
    /// </summary>
    [Range(0.1f, 2.0f)]
    [SerializeField]
    float billingPtTxtSpeed = 1.0f;

    [SerializeField]
    protected Text billingPtTxt;

    /// <summary>
    /// 経験値ゲージ
    /// </summary>
    [SerializeField]
    protected Image levelFill;

    [SerializeField]
    protected StaminaBar staminaBar;

    [SerializeField]
    protected Button billingButton;
    public Button BillingButton { get { return billingButton; } }

    [SerializeField]
    protected Button staminaButton;
    public Button StaminaButton { get { return staminaButton; } }

    [SerializeField]
    protected Text recoveryTxt;

    [SerializeField]
    private MiscItemView itemViewPrefab;

    /// <summary>
    /// Local time at which stamina becomes full; TimerStart sets it and every UpdateStamina tick
    /// reads it.
    /// </summary>
    private DateTime fullRecoveryAt;

    /// <summary>
    /// Repeating countdown sequence; it is killed before a new one starts or once stamina is full.
    /// </summary>
    private Sequence countDown;

    void Start()
    {
        Initialize();
    }

    protected virtual void Initialize()
    {
        // CombineLatest fires once both values exist, then on each change of either. The fill is
        // (current - start) / (next - start), clamped at 0; for example, start 100, next 300 and
        // current 250 give 0.75. A smaller fill, as after a level-up, snaps the gauge to 0 first,
        // so it refills instead of draining.
        UserManager.IData.CurrentExp.CombineLatest(
                UserManager.IData.ExpToNextLevel,
                (current, next) =>
                {
                    // 初期値：UserLevel.max_exp
                    var start = UserManager.IData.InitialExp.Value;
                    float f = Mathf.Max(((float)(current - start) / (next - start)), 0);
                    if (f < levelFill.fillAmount)
                    {
                        levelFill.DOFillAmount(0, 0);
                    }
                    levelFill.DOFillAmount(f, 1.2f)
                        .SetEase(Ease.InOutCubic);
                    // The remaining experience, next - current, is shown and never drops below 0.
                    return String.Format("あと {0:#0}", Mathf.Max(0, next - current));
                }
                ).SubscribeToText(userExpLabel)
            .AddTo(this.gameObject); ;

        UserManager.IData.GameCoinPoint.Subscribe(val =>
        {
            // ゲームコインはカンストしても画面にはカンストした値を表示
            if (val > UserManager.IData.GameCoinPoint.OldValue)
            {

            }

            val = UserManager.IData.GetDisplayGameCoinPoint();
            int old = UserManager.IData.GetDisplayGameCoinPoint(UserManager.IData.GameCoinPoint.OldValue);
            // Counts from the display value of the old amount to the new one, formatting each step
            // through GetDisplayGameCoinPoint with separators. OnComplete writes the final value
            // again, so the label ends exact.
            DOTween.To(() => old, x => gameCoinPtTxt.text = UserManager.IData.GetDisplayGameCoinPoint(x).ToString("N0"), val, gameCoinPtTxtSpeed)
                .OnComplete(() =>
                {
                    gameCoinPtTxt.text = UserManager.IData.GetDisplayGameCoinPoint().ToString("N0");
                })
                .SetEase(Ease.OutExpo);
        }).AddTo(this.gameObject);

        UserManager.IData.BillingPoint.Subscribe(val =>
        {
            val = UserManager.IData.GetDisplayBillingPoint();
            int old = UserManager.IData.GetDisplayBillingPoint(UserManager.IData.BillingPoint.OldValue);
            // Works the same way as the coin counter, but for billing points at billingPtTxtSpeed.
            DOTween.To(() => old, x => billingPtTxt.text = UserManager.IData.GetDisplayBillingPoint(x).ToString("N0"), val, billingPtTxtSpeed)
                .OnComplete(() =>
                {
                    billingPtTxt.text = UserManager.IData.GetDisplayBillingPoint().ToString("N0");
                })
                .SetEase(Ease.OutExpo);
        }).AddTo(this.gameObject);

        UserManager.IData.Rank.Subscribe(r =>
        {
            userLevelLabel.text = string.Format("{0:#,0}", r);
        });

        // フル回復す時間を取得
        UserManager.IData.StaminaFullRecoveryAt.Subscribe(
                recoveryAt => TimerStart(recoveryAt));

        //課金リンク登録
        billingButton.OnClickAsObservable().Subscribe(_ =>{
                LoadShop("App/Scenes/Shop/ShopIABItemScene");
                });
        //スタミナアイテム表示
        staminaButton.OnClickAsObservable().Subscribe(_ =>
                {
                OpenStaminaItem();
                });
    }

    /// <summary>
    /// Caches the fetched items in DataStore and calls OpenStaminaItem again, which then finds the
    /// data.
    /// </summary>
    private void LoadStaminia()
    {
        StaminaItemsEntity.Get((StaminaItemsEntity obj) =>
                {
                    DataStore.UpdateStaminaItemData(obj);
                    OpenStaminaItem();
                },
                APICallBack.Error, APICallBack.Timeout);
    }
    

    /// <summary>
    /// While nothing is cached, it only starts the fetch, and the dialog opens when the fetch
    /// returns. When the total quantity is below 1, it opens the shop instead of the dialog.
    /// </summary>
    public void OpenStaminaItem()
    {
        if (DataStore.StaminaItemData == null)
        {
            LoadStaminia();
            return;
        }
        Conductor.PlaySE(SEList.system_se_common_button);

        // 数値が0になったら課金導線
        if (DataStore.StaminaItemData.Values.Sum(arg => arg.quantity) < 1)
        {
            LoadShop("App/Scenes/Shop/ShopAccountingItemScene");
            return;
        }
        var popup = new ModalObject("Layouts/Prefabs/Modal/ScrollViewDialog");
        popup.playSuccessCloseSE = false;
        popup.OnInit((Dictionary<string, ModalComponent> component, UnityEngine.Events.UnityAction OnSuccess, UnityEngine.Events.UnityAction OnFailure) =>
        {
            var modal = component["base"].FetchComponent<ScrollViewDialog>();
            modal.GetComponent<RectTransform>().sizeDelta = new Vector2(1260, 800);
            modal.okButton.gameObject.SetActive(false);
            modal.attentionButton.gameObject.SetActive(false);
            modal.cancelButton.GetComponentInChildren<ExText>().TextDataId = TextData.IDs.Close;
            modal.scrollView.SetLayout(1, 6, 2,
                    new Rect(-460, 110, 920, 220),
                    new Vector2(0, 20), new RectOffset(140, 0, 20, 20));
            modal.title.text = ConvertUtil.ConvertToString(TextData.IDs.Shop_BuyRecoverStamina)+"\t\t\t\t\t";
            modal.headerMsg.gameObject.SetActive(false);
            // A copy of the stamina bar is placed on the dialog title, offset 120 on x.
            var stamina = Instantiate(staminaBar, modal.title.transform) as Component;
            stamina.transform.localPosition = new Vector3(120f, 0 , 0);

            // Only items with a positive quantity become rows; each cell's DataIndex looks up its
            // model in this list.
            List<MiscItemView.ViewModel> data = DataStore.StaminaItemData.Values
                .Where(arg => arg.quantity > 0)
                .Select(arg =>
                    {
                    var model = new MiscItemView.ViewModel(MiscItemView.ViewType.StaminaItem);
                    model.quantity = arg.quantity;
                    model.staminaItemData = arg;
                    return model;
                    })
                .ToList();

            var cells = modal.scrollView.Setup(data, itemViewPrefab);
            cells.ForEach(obj =>
            {
                var item = (MiscItemView)obj;
                var model = data[item.DataIndex];
                item.button.OnClickAsObservable().Subscribe(_ =>
                        {
                            // Using an item closes the dialog through the success callback passed
                            // to ProcessUseStaminaItem.
                            ItemListSceneRootController.ProcessUseStaminaItem(model.staminaItemData, () => popup.DismissPopup(true));
                        }
                        ).AddTo(this.gameObject);
            });
        }).PushPopup();
    }

    internal void LoadShop(string targetScene)
    {
        Conductor.PlaySE(SEList.system_se_common_button);
        // Loads the shop scene additively and passes targetScene as the page to open.
        SceneTransfer.LoadSceneAdditive("App/Scenes/Shop/ShopScene", null, targetScene, false, true, true);
    }

    /// <summary>
    /// InitialExp is the max_exp of the previous level, or 0 at level 1, and serves as the gauge's
    /// start. It is set before CurrentExp, so the gauge recalculates against the new start.
    /// </summary>
    public virtual void SetupUI(HeaderEntity data)
    {
        // 初期値
        if (data.header.level > 1)
        {
            UserManager.IData.InitialExp.Value = MasterDataStore.GetUserLevel(data.header.level - 1).max_exp;
        }
        else
        {
            UserManager.IData.InitialExp.Value = 0;
        }

        // データ更新
        UserManager.Instance.UpdateData(data.header);

        UserManager.IData.Rank.Value = data.header.level;
        UserManager.IData.ExpToNextLevel.Value = data.header.next_level_exp;
        UserManager.IData.CurrentExp.Value = data.header.exp;
        UserManager.IData.StaminaRecoverySec.Value = data.header.stamina_recovery_second;
        UserManager.IData.StaminaFullRecoveryAt.Value = data.header.stamina_full_recover_at;
    }

    /// <summary>
    /// フル回復までのカウントダウンを動かす
    /// </summary>
    /// <param name="recoveryAt">Recovery at.</param>
    private void TimerStart(int recoveryAt)
    {
        // A future full-recovery time refreshes once at once, then every 0.5 s until UpdateStamina
        // kills the sequence. A past time only shows "00:00" and leaves stamina unchanged.
        if (countDown != null)
        {
            countDown.Kill();
        }

        fullRecoveryAt = UnixTime.FromUnixTime(recoveryAt);
        TimeSpan span = fullRecoveryAt - DateTime.Now;
        int recoveryEstimatedTime = (int)span.TotalSeconds;

        if (recoveryEstimatedTime > 0)
        {
            UpdateStamina();

            countDown = DOTween.Sequence()
                .AppendInterval(0.5f)
                .AppendCallback(UpdateStamina)
                .SetLoops(-1);
        }
        else
        {
            //0になるとき
            recoveryTxt.text = "00:00";
        }
    }

    private void UpdateStamina()
    {
        //カウント
        TimeSpan span = fullRecoveryAt - DateTime.Now;
        int recoveryTime = (int)span.TotalSeconds;

        // Once the time has passed, stamina is set to max and the loop stops.
        if (recoveryTime < 1)
        {
            recoveryTxt.text = "00:00";
            UserManager.IData.CurrentStamina.Value = UserManager.IData.MaxStamina.Value;
            countDown.Kill();
            return;
        }

        int interval = UserManager.IData.StaminaRecoverySec.Value;
        // For example, 650 s remaining with an interval of 300 shows 650 % 300 = 50 s until the
        // next point, and stamina becomes max - ceil(650/300), that is max - 3.
        int reviceTime = recoveryTime % interval;

        recoveryTxt.text = TimeUtil.ConvertRemainingTime(reviceTime, "mm:ss");
        UserManager.IData.CurrentStamina.Value = UserManager.IData.MaxStamina.Value - Mathf.CeilToInt((float)recoveryTime / interval);
    }
}
