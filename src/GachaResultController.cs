/*
 * Shows the result of a gacha draw as a grid of card and accessory thumbnails with a summary line,
 * and sends the user back to the gacha top when they confirm. OnLoaded receives the result data,
 * blocks the back key, optionally starts the tutorial, and builds the grid. OnUnload rebuilds the
 * scene history so that back navigation leads through Home and the gacha scene. When a newly
 * obtained card is among the results, the card list is fetched again from the API while a loading
 * indicator is shown.
 */
using DG.Tweening;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using biscuit.Utils;
using DRAVILOR;
using DRAVILOR.Data;
using Y3.Entities;
using DRAVILOR.Gacha;
using Y3.Scene;
using Y3.Tutorial;
using Y3.Utils;
using Y3.Data;
using Y3.Gacha;

public class GachaResultController : GlobalNavSceneRootController
{
    [SerializeField] private RectTransform gachaResultCardThumbnailContainer;    //!< ガチャ結果カードの表示領域
    [SerializeField] private RectTransform detailViewContainer;                  //!< 個別表示画面のカードの表示領域
    [SerializeField] private CardThumbnail cardThumbnail;                        //!< ヒーロープレハブ
    [SerializeField] private AccessoryThumbnail accessoryThumbnail;              //!< アクセサリープレハブ
    [SerializeField] private AccessoryDetailView accessoryDetailView;            //!< アクセサリー詳細表示 
    [SerializeField] private Button decideButton;                                //!< 決定ボタン
    [SerializeField] private Text resultInfo;                                //!< 結果情報
    [SerializeField] private UILoading loading; //!< 判定中表示イメージ



    void Start()
    {
        // If this controller is running outside its expected scene, the start scene is loaded
        // additively.
        if (gameObject.scene.name != "App/Scenes/Gacha/GachaResult")
        {
            SceneTransfer.LoadSceneAdditive("App/Scenes/StartScene");
        }
        Y3.Sound.Conductor.PlayBGM("bgm_home", 0);
        Y3.Sound.Conductor.StopAllVOICE();
    }

    internal override void OnLoaded(object data = null)
    {
        base.OnLoaded(data);
        // Without result data nothing is built, and the back key stays unblocked.
        if (data == null)
        {
            return;
        }
        // The back key stays blocked for the whole time the result is shown and is released in
        // OnUnload.
        SingletonMonoBehaviour<BackKeyManager>.Instance.BlockBackKey = true;

        // チュートリアル開始処理
        if (TutorialRootController.Tutee)
        {
            StartTutorial();
        }

        ReserveData(data as GachaResultData);

        CardAutoCombineController.Appear();
    }

    internal override void OnUnload(SceneTransitionRoot.TRANSITION_TYPE transType = SceneTransitionRoot.TRANSITION_TYPE.NONE)
    {
        base.OnUnload(transType);
        SingletonMonoBehaviour<BackKeyManager>.Instance.BlockBackKey = false;

        // ホーム画面へ戻る履歴の修正
        var historyCount = SceneTransfer.History.Peek().scenePath;
        // The history is rebuilt as Home (single), then the gacha scene (additive), then the
        // previous top scene if that scene was not the gacha scene itself.
        SceneTransfer.ClearHistory();
        SceneTransfer.PushHistory("App/Scenes/HomeScene", UnityEngine.SceneManagement.LoadSceneMode.Single);
        SceneTransfer.PushHistory("App/Scenes/Gacha/GachaScene", UnityEngine.SceneManagement.LoadSceneMode.Additive);
        if (historyCount != "App/Scenes/Gacha/GachaScene")
            SceneTransfer.PushHistory(historyCount, UnityEngine.SceneManagement.LoadSceneMode.Additive);
    }

    /// <summary>
    /// データをもとに画面に反映させます
    /// </summary>
    /// <param name="data">データ</param>
    void ReserveData(GachaResultData data)
    {
        // Only one listener is added here, and the result's kind is passed so the user returns to
        // the same gacha.
        decideButton.onClick.AddListener(() => ReturnGachaTop(data.kind));

        SetThumbnailData(data);
    }

    /// <summary>
    /// ガチャ結果カードのデータを設定する
    /// </summary>
    /// <param name="data"></param>
    void SetThumbnailData(GachaResultData data)
    {
        int itemCounter = 0;   //!< 引いたアイテム数
        int heroCounter = 0;   //!< ヒーロー数
        int accessoryCounter = 0;  //!< アクセサリー数
        bool isNew   = false; //!< 新しく取得したカードを含むかどうか
        //  ヒーローの処理を行う
        foreach(AnimationItemData item in data.items)
        {
            // Category 1 items are heroes and get a thumbnail right away. Category 2 items are
            // only counted, because accessory thumbnails come from accessory_data below. Other
            // categories count toward itemCounter only.
            if(item.item_category_id == 1)
            {
                heroCounter++;
                CreateCard(item);
                if (item.is_new)
                {
                    isNew = true;
                }
            }
            else if(item.item_category_id == 2)
            {
                accessoryCounter++;
            }
            itemCounter++;
        }

        // アクセサリーの処理を行う
        data.accessory_data.Values.All((i) =>
        {
            CreateAccessory(i.before, i.after);
            return true;
        });

        string addString = "";
        // Empty parts are dropped from the summary. For example, 3 heroes and 2 accessories give
        // "<Hero> x 3 <Accessory> x 2", and 0 heroes with 2 accessories gives " <Accessory> x 2".
        addString += heroCounter <= 0 ? string.Empty : string.Format(ConvertUtil.ConvertToString(TextData.IDs.Hero) + " x {0}", heroCounter);
        addString += accessoryCounter <= 0 ? string.Empty : string.Format(" " + ConvertUtil.ConvertToString(TextData.IDs.Accessory) + " x {0}", accessoryCounter);

        resultInfo.text = TextData.Format(TextData.IDs.Gh_Result_Comment, addString);
        // もらったはいいがカード枚数は変わらないケースの為　応急処置
        if (isNew)
        {
            loading.SetLoading(true);
            // カード情報を再取得するようAPIと通信する
            BaseEntity<CardsEntity>.ProcessAPIRx(new EntityRequest(), APIType.GET, null, null, false)
                .Subscribe(res =>
                {
                    // The local card data is updated only when the response has no error and a
                    // result. The loading indicator is cleared in either case.
                    if (!res.hasError && null != res.result)
                    {
                        DataStore.UpdateCardData(res.result);
                    }
                    loading.SetLoading(false);
                });
        }
    }

    /// <summary>
    /// ヒーローのガチャ結果枠を追加する
    /// </summary>
    /// <param name="data"></param>
    void CreateCard(AnimationItemData data)
    {
        // Builds a thumbnail in gacha display mode. A long press opens the card detail, and the
        // subscription ends with this scene object.
        var card = new CardData(data.id, data.master_id, -1);
        CardThumbnail thumb = Instantiate(cardThumbnail, gachaResultCardThumbnailContainer, false);
        thumb.SetData(card);
        thumb.SetDisplayMode(CardThumbnail.DisplayMode.Gacha);
        //ディテールボタン
        thumb.transform.OnLongPointerDownAsObservable().Subscribe(longtap =>
        {
            ModalUtil.CardOpne(card);
        }).AddTo(gameObject);
    }

    void CreateAccessory(AccessoryData before, AccessoryData after)
    {
        AccessoryThumbnail thumb = Instantiate(accessoryThumbnail, gachaResultCardThumbnailContainer, false);
        thumb.SetData(after);
        // The thumbnail's potential display is driven by the quantity before the draw, the
        // quantity after it, and the next quantity.
        thumb.SetPotential(before.quantity, after.quantity, after.next_quantity);
        thumb.SetDisplayMode(AccessoryThumbnail.DisplayMode.Gacha);
        //ディテールボタン
        thumb.transform.OnLongPointerDownAsObservable().Subscribe(longtap =>
        {
            ModalUtil.AccessoryOpen(after, AccessoryThumbnail.DisplayMode.Gacha);
        }).AddTo(gameObject);
    }

    /// <summary>
    /// ガチャトップ画面へ遷移します
    /// </summary>
    /// <param name="kind">ガチャの種類</param>
    void ReturnGachaTop(DRAVILOR.Gacha.Kind kind)
    {
        Y3.Sound.Conductor.PlaySE(DRAVILOR.Sound.SEList.system_se_ok_button);
        // The gacha kind is passed to the gacha scene as its argument in string form.
        SceneTransfer.LoadSceneAdditive("App/Scenes/Gacha/GachaScene", null, kind.ToString());
    }

    /// <summary>
    /// TUTORIAL:チュートリアル開始
    /// </summary>
    override internal void StartTutorial(TutorialSendData data = null)
    {
        // Moves the tutorial to the GachaResult state before its dialog appears.
        SingletonMonoBehaviour<TutorialRootController>.Instance.ProcessUpdateState(TutorialState.GachaResult);
        // get Abstract Component
        var afterGachaResultTutorialDialog = gameObject.AddComponent<TutorialDialogObject>();
        afterGachaResultTutorialDialog.AsDismissPopup()
            .Subscribe(_ =>
            {
                // When the dialog is dismissed, the footer tutorial guidance for the Deck step is
                // shown.
                transform.GetOrAddComponent<TutorialCommonUIObject>().FooterShow(TutorialState.Deck);
            })
            .AddTo(gameObject);
        // order Show Tutorial Dialog
        afterGachaResultTutorialDialog.ShowPopup(TutorialState.GachaResult, 500);
    }
}
