/*
 * Drives the home screen. On load it checks pending purchases and the login bonus or a day change,
 * then wires the buttons, applies sound settings and loads cards, decks, accessories, banners and
 * enhancement items through chained API calls. The deck last chosen for battle feeds the swipeable
 * character image, and tapping it plays home voices. A news modal opens on first entry; purchase
 * completion, API errors and timeouts close it, and blockNews keeps it from reopening after a
 * purchase. StartSceneController.IsFirst is read throughout setup and cleared at its end, so it
 * governs header reloading, receipt checks and news display for one pass only.
 */
using System.Linq;
using Live2D.Presentation;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using biscuit.Network;
using biscuit.Utils;
using Y3.Data;
using Y3.Deck;
using Y3.Entities;
using Y3.Present;
using Y3.Scene;
using Y3.Sound;
using Y3.Tutorial;
using Y3.Utils;
using System;
using Y3.UI;
using DRAVILOR.Deck;
using DRAVILOR.Sound;

namespace Y3.Home
{
    public class HomeSceneRootController : GlobalNavSceneRootController
    {
        [SerializeField]
        private Button presentBoxBtn;

        [SerializeField]
        private MissionButton missionBtn;

        [SerializeField]
        private Button newsBtn;

        [SerializeField]
        private Button shopBtn;

        [SerializeField]
        private Button uiShow;

        [SerializeField]
        private Button uiDissmiss;

        [SerializeField]
        private Image presentBadge;
        [SerializeField]
        private Image missionBadge;
        [SerializeField]
        private Image newsBadge;

        [SerializeField]
        private BannerChanger bannerChanger;

        [SerializeField]
        private SwipeController charaImage;

        [SerializeField]
        private Transform guiContainer;

        [SerializeField]
        private PresentBoxDialogController presentBoxDialogController;

        [SerializeField]
        private UILoading loading;

        // ニュースモーダル
        private ModalObject newsModal;
        IDisposable tapEvent;

        private bool blockNews = false;
        private bool initialized = false;
        private bool isPlayFirstVoice;

        #region Event
        void Awake()
        {
            SoundUtil.AddCommonCueSheet();
            SoundUtil.AddDlSystemVoiceCueSheet();
            SoundUtil.PlayHomeBGM();
        }

        void Start()
        {
            // When this controller sits in any scene other than the home scene, a load of the
            // start scene is requested, and the rest of Start still runs.
            if (gameObject.scene.name != "App/Scenes/HomeScene")
            {
                SceneTransfer.LoadSceneSingle("App/Scenes/StartScene");
            }

            // Payment is initialized only while the static Initialized flag is false, so
            // re-entering home does not initialize it again.
            if (!PaymentManager.Initialized)
            {
                SingletonMonoBehaviour<PaymentManager>.Instance.Init();
            }

            SingletonMonoBehaviour<BackKeyManager>.Instance.Initialize();
            SelectChapterPage.LastSelectedIsEvent = false;

            // News is bound to the parameterless overload, which plays the button sound; Setup
            // calls News(false) for the automatic display.
            presentBoxBtn.onClick.AddListener(PresentBox);
            missionBtn.button.onClick.AddListener(Mission);
            newsBtn.onClick.AddListener(News);

            // The show-UI button starts hidden, and from then on SwitchUI keeps it opposite to the
            // GUI container's visibility.
            uiShow.gameObject.SetActive(false);
        }

        /// <summary>
        /// Stops any home voice still playing and re-enables the back key that OnLoaded disabled.
        /// </summary>
        internal override void OnUnload(SceneTransitionRoot.TRANSITION_TYPE transType = SceneTransitionRoot.TRANSITION_TYPE.NONE)
        {
            base.OnUnload(transType);

            Conductor.StopAllVOICE();
            SingletonMonoBehaviour<BackKeyManager>.Instance.enabled = true;
        }

        /// <summary>
        /// The character image object is destroyed explicitly first, so assets it held are no
        /// longer referenced when UnloadUnusedAssets runs.
        /// </summary>
        void OnDestroy()
        {
            Destroy(charaImage.gameObject);
            charaImage = null;
            Resources.UnloadUnusedAssets();
        }

        #endregion

        /// <summary>
        /// Listens for completed purchases for the lifetime of this GameObject, then asks
        /// PaymentManager to process any unconsumed product. When a purchase completes, blockNews
        /// stops News from opening, and an open news modal is dismissed at once and again one
        /// second later if one is still referenced.
        /// </summary>
        void CheckReceipt()
        {
            SingletonMonoBehaviour<PaymentManager>.Instance.OnCompleteBuyProcess()
                   .Subscribe(_ =>
                   {
                       blockNews = true;
                       if (newsModal != null)
                       {
                           newsModal.DismissPopup(true);
                       }
                       Observable.Timer(TimeSpan.FromSeconds(1)).Subscribe(x =>
                       {
                           if (newsModal != null)
                           {
                               newsModal.DismissPopup(true);
                           }
                       }).AddTo(this);
                   })
                   .AddTo(gameObject);
            SingletonMonoBehaviour<PaymentManager>.Instance.CheckIfAnyUnconsumeProduct(ApiErrorCallback, ApiTimeoutCallback);
        }

        /// <summary>
        /// Shows the loading indicator and disables the back key; DeckSuccess hides the indicator
        /// and OnUnload re-enables the key.
        /// </summary>
        internal override void OnLoaded(object data)
        {
            base.OnLoaded(data);

            loading.SetLoading(true);
            SingletonMonoBehaviour<BackKeyManager>.Instance.enabled = false;
            // Unconsumed purchases are checked only on the first home entry after the start scene.
            if (StartSceneController.IsFirst)
            {
                CheckReceipt();
            }

            // If the header is not ready yet, CheckLoginBonus is stored in onLoadedHeader to run
            // later instead of now.
            if (HeaderManager.Instance != null)
            {
                CheckLoginBonus();
            }
            else
            {
                onLoadedHeader = CheckLoginBonus;
            }
        }

        /// <summary>
        /// Decides whether Setup runs. When TutorialRootController.Tutee is set, it runs at once.
        /// Otherwise, a required login-bonus check that is not already loading runs first and
        /// receives Setup as its continuation. Failing that, Setup runs only when CheckUpdateDate
        /// reports the same day; on a day change the player is sent toward the title instead.
        /// </summary>
        void CheckLoginBonus()
        {
            // チュートリアル中は省く
            if (!TutorialRootController.Tutee)
            {
                // ログインボーナスを確認する
                if (LoginBonusEntity.RequireCheck && LoginBonusEntity.status != LoginBonusEntity.Status.Loading)
                {
                    LoginBonusEntity.Progress(Setup);
                }
                else if (CheckUpdateDate())
                {
                    Setup();
                }
            }
            else
            {
                Setup();
            }
        }

        /// <summary>
        /// 日にちが変わったかどうかの確認
        /// 朝4時を基点として、日にちが変わったらfalse, それ以外は全部true
        /// </summary>
        /// <returns></returns>
        bool CheckUpdateDate()
        {
            // チュートリアル攻略し終わった時
            if (SingletonMonoBehaviour<UserManager>.Instance.Data.UpdateTimeStamp.CompareTo(default(System.DateTime)) == 0)
            {
                // 初期化用
                SingletonMonoBehaviour<UserManager>.Instance.Data.UpdateTimeStamp = System.DateTime.Now;
                // A default stamp means no date has been recorded yet, so it is set to now and the
                // day counts as unchanged.
                return true;
            }
            // Days are counted from 04:00, because four hours are subtracted before Date is taken.
            // With a stored stamp of 23:00 and now at 03:59 the next morning, both map to the same
            // date, rate is 0 and true is returned. With now at 04:10 instead, rate is 1 and the
            // popup appears.
            var motif = new System.TimeSpan(4, 0, 0);
            var now = (System.DateTime.Now - motif).Date;
            var last = (SingletonMonoBehaviour<UserManager>.Instance.Data.UpdateTimeStamp - motif).Date;

            var rate = (now - last).Days;
            // The stamp is overwritten with the current time before rate is acted on, so the next
            // call measures from this moment.
            SingletonMonoBehaviour<UserManager>.Instance.Data.UpdateTimeStamp = System.DateTime.Now;

            if (rate > 0)
            {
                new ModalObject("Layouts/Prefabs/Modal/GenericMsgBoxOk")
                    .OnInit((component, success, failure) =>
                    {
                        component["title"].FetchComponent<Text>().text = ConvertUtil.ConvertToString(TextData.IDs.Return_Title);
                        component["label"].FetchComponent<Text>().text = ConvertUtil.ConvertToString(TextData.IDs.ChangedDate);
                    })
                    .OnSuccess(component =>
                    {
                        // Confirming the popup goes back to the title, and Setup is not called for
                        // this load.
                        APICallBack.AssertToTitle();
                    })
                    .PushPopup();

                return false;
            }
            return true;
        }

        /// <summary>
        /// セットアップを行う
        /// </summary>
        /// 
        void Setup()
        {
            // Order matters here. Listeners and the cache come first, the cache is then read for
            // beginner missions and volumes, and LoadEntity must run before IsFirst is cleared at
            // the end because it reads that flag.
            SetButtonListener();
            SingletonMonoBehaviour<UserManager>.Instance.RestoreCache();

            // Header data updates the mission and present badges for as long as this GameObject
            // lives.
            HeaderManager.Instance.Entity
                .Subscribe(UpdateBadge)
                .AddTo(gameObject);

            // ビギナーミッションの数調整
            missionBtn.IsBeginner = !SingletonMonoBehaviour<UserManager>.Instance.Cache.mission_beginner_complete;

            // 音量設定を反映
            SetVolumes(SingletonMonoBehaviour<UserManager>.Instance.Cache);

            LoadEntity();

            if (!TutorialRootController.Tutee)
            {
                // News opens automatically on the first entry after the start scene, or on the
                // first entry after the tutorial is completed, and its close handler plays the
                // first voice. Otherwise isPlayFirstVoice makes DeckSuccess play that voice once
                // the character image is set up.
                if (StartSceneController.IsFirst || !SingletonMonoBehaviour<UserManager>.Instance.Cache.TutorialCompleteAndIntoHome)
                {
                    News(false);
                    // トップ画面に入った
                    SingletonMonoBehaviour<UserManager>.Instance.Cache.TutorialCompleteAndIntoHome = true;
                    SingletonMonoBehaviour<UserManager>.Instance.Cache.SavePref();
                }
                else
                {
                    isPlayFirstVoice = true;
                }
            }

            StartSceneController.IsFirst = false;
        }

        /// <summary>
        /// Reloads header data before the inventory except on the first entry, where inventory
        /// loading starts directly.
        /// </summary>
        void LoadEntity()
        {
            if (!StartSceneController.IsFirst)
            {
                HeaderManager.Instance.LoadData((obj) =>
                {
                    LoadInventory();
                });
                return;
            }
            LoadInventory();
        }

        /// <summary>
        /// Loads cards, then accessories, then banners, each request starting inside the previous
        /// success callback, and finally enhancement items. CardsSuccess also starts the deck
        /// request, which runs alongside the accessory request. A failure goes to this class's
        /// error or timeout callback, and later steps in the chain do not start.
        /// </summary>
        void LoadInventory()
        {
            CardsEntity.Get(x =>
            {
                CardsSuccess(x);
                // アクセサリーのデータ
                AccessoryListEntity.Get(a =>
                {
                    DataStore.UpdateAccessoryData(a);
                    // バナーのデータ
                    BannerEntity.Get(b =>
                    {
                        OnBannerLoaded(b);
                        InitEnhancementItem();
                    }, ApiErrorCallback, ApiTimeoutCallback);
                }, ApiErrorCallback, ApiTimeoutCallback);
            }, ApiErrorCallback, ApiTimeoutCallback);

        }

        /// <summary>
        /// An empty banner list hides the banner changer instead of passing it data.
        /// </summary>
        void OnBannerLoaded(BannerEntity data)
        {
            if (data.banners.Count < 1)
            {
                bannerChanger.gameObject.SetActive(false);
                return;
            }
            bannerChanger.gameObject.SetActive(true);
            bannerChanger.SetData(data);
        }

        #region ボタンリスナー

        /// <summary>
        /// ボタンのリスナーを設定する
        /// </summary>
        private void SetButtonListener()
        {
            // ショップ画面へ
            shopBtn.onClick.RemoveAllListeners();
            // Existing listeners are removed before each button is bound, so repeated Setup calls
            // do not stack handlers.
            shopBtn.onClick.AddListener(() =>
            {
                HeaderManager.Instance.ShowShop();
            });

            // UI表示へ
            uiShow.onClick.RemoveAllListeners();
            uiShow.onClick.AddListener(() =>
            {
                SwitchUI(true);
            });

            // UI非表示へ
            uiDissmiss.onClick.RemoveAllListeners();
            uiDissmiss.onClick.AddListener(() =>
            {
                SwitchUI(false);
            });
        }

        /// <summary>
        /// 設定から各種音量を反映する
        /// </summary>
        /// <param name="setting"></param>
        private void SetVolumes(UserSetting setting)
        {
            // Setting values are cast to float for the CRI categories named BGM, SE and VOICE.
            CriAtom.SetCategoryVolume("BGM", (float)setting.BgmVolume);
            CriAtom.SetCategoryVolume("SE", (float)setting.SeVolume);
            CriAtom.SetCategoryVolume("VOICE", (float)setting.VoiceVolume);
        }

        /// <summary>
        /// UI表示切替
        /// </summary>
        /// <param name="active">表示するならtrue, 非表示ならfalse</param>
        private void SwitchUI(bool active)
        {
            // The button sound plays even when the requested state is already set; in that case
            // only the animations and toggles are skipped.
            Conductor.PlaySE(SEList.system_se_common_button);

            if (guiContainer.gameObject.activeSelf == active) { return; }

            // Header and footer animate together with the GUI container, and the show button takes
            // the opposite state.
            HeaderManager.Instance.DoAnimation(active);
            FooterManager.Instance.DoAnimation(active);

            guiContainer.gameObject.SetActive(active);
            uiShow.gameObject.SetActive(!active);
        }

        /// <summary>
        /// プレゼントを開く
        /// </summary>
        private void PresentBox()
        {
            Conductor.PlaySE(SEList.system_se_common_button);
            presentBoxDialogController.ShowPopup();
        }

        /// <summary>
        /// ミッションを開く
        /// </summary>
        private void Mission()
        {
            Conductor.PlaySE(SEList.system_se_common_button);
            SceneTransfer.LoadSceneAdditive("App/Scenes/Mission/Mission");
        }

        /// <summary>
        /// ニュースを開く
        /// </summary>
        private void News()
        {
            News(true);
        }
        /// <summary>
        /// Returns early once a purchase has blocked news. The reference kept in newsModal lets
        /// purchase handling and API failures dismiss the modal, and OnClose clears it and plays
        /// the character's first voice.
        /// </summary>
        private void News(bool playSE)
        {
            if (blockNews)
            {
                return;
            }
            if (playSE)
            {
                Conductor.PlaySE(SEList.system_se_common_button);
            }
            newsModal = new ModalObject("Layouts/Prefabs/Modal/DoubleTabDialog")
                .OnInit((component, OnSuccess, OnFailure) =>
                {
                    var modal = component["base"].FetchComponent<DoubleTabDialog>();
                    modal.title.text = Utils.ConvertUtil.ConvertToString(TextData.IDs.Infomation);
                    modal.okButton.gameObject.SetActive(false);
                    modal.cancelButton.GetComponentInChildren<ExText>().TextDataId = TextData.IDs.Close;
                    modal.cautionLabel.text = String.Empty;
                    // Passes the update and failure texts together with the topics and
                    // defect_topics article URLs, in a 1580 by 600 rect.
                    modal.SetUpWebview(
                        Utils.ConvertUtil.ConvertToString(TextData.IDs.Infomation_Update),
                        Utils.ConvertUtil.ConvertToString(TextData.IDs.Infomation_Failure),
                        ArticleEntity.GetURL("topics"),
                        ArticleEntity.GetURL("defect_topics"),
                        new Rect(0, 0, 1580, 600));
                });
            newsModal.OnClose(() =>
            {
                charaImage.PlayFirstVoice();
                newsModal = null;
            });
            newsModal.ShowPopup();
        }

        /// <summary>
        /// バトルへ
        /// </summary>
        public void Battle()
        {
            SceneTransfer.LoadSceneSingle("BattleDeckSelectDummyScene");
        }

        #endregion

        #region API callback


        /// <summary>
        /// Stores the fetched cards, then requests the decks; DeckSuccess continues from there.
        /// </summary>
        void CardsSuccess(CardsEntity result)
        {
            Debug.Log("my/cards success.");

            DataStore.UpdateCardData(result);

            BaseEntity<DeckEntity>.Get(DeckSuccess, ApiErrorCallback, ApiTimeoutCallback);
        }

        void DeckSuccess(DeckEntity result)
        {
            // ToDictionary throws if two decks share an id, and First below throws when no deck is
            // returned.
            DataStore.DeckData = result.decks.ToDictionary(arg => arg.id, arg => arg);

            // 最後に設定したデッキデータを取得する
            long idx = SingletonMonoBehaviour<UserManager>.Instance.Cache.LastBattleDeck;
            // Defaults to the first deck in the dictionary. A positive LastBattleDeck replaces it
            // with the deck of that id, and an id with no match keeps the default.
            CardDataWithSupport[] cardList = DataStore.DeckData.First().Value.cards;
            if (idx > 0)
            {
                foreach (var deck in DataStore.DeckData.Values)
                {
                    if (deck.id == idx)
                    {
                        cardList = deck.cards;
                        break;
                    }
                }
            }

            loading.SetLoading(false);
            // Slots with master_id 0 or less are dropped before the cards reach the character
            // image.
            cardList = cardList.Where(arg => arg.master_id > 0).Cast<CardDataWithSupport>().ToArray();
            charaImage.Setup(cardList, "App/Scenes/HomeScene");

            // Any previous tap subscription is disposed, so a repeated DeckSuccess does not make
            // taps play voices twice.
            if (tapEvent != null)
            {
                tapEvent.Dispose();
            }
            if (isPlayFirstVoice)
            {
                charaImage.PlayFirstVoice();
            }
            // Each tap stops any playing voice, then plays the home voice for the tapped card's
            // master id.
            tapEvent = charaImage.AsTapObserver().Subscribe(master_card_id =>
            {
                Conductor.StopAllVOICE();
                SoundUtil.PlayHomeVoice(master_card_id);
            }).AddTo(gameObject);
        }

        #endregion

        #region Tutorial
        /// <summary>
        /// チュートリアルを開始する
        /// </summary>
        internal override void StartTutorial(TutorialSendData data)
        {
            // Moves the tutorial to its home step and shows the home dialog; once that dialog is
            // dismissed, the footer is pointed at the enhancement step.
            TutorialRootController.Instance.ProcessUpdateState(TutorialState.Home);
            var obj = transform.GetOrAddComponent<TutorialDialogObject>();

            // ポップアップをDisMissした時に
            obj.AsDismissPopup().Subscribe(_ =>
            {
                transform.GetOrAddComponent<TutorialCommonUIObject>().FooterShow(TutorialState.Enhancement);
            }).AddTo(gameObject);
            obj.ShowPopup(TutorialState.Home, 500);
        }
        #endregion


        #region Badge
        public void ShowBadge()
        {
            // Reloads header data and refreshes the badges; the subscription made in Setup also
            // updates them.
            HeaderManager.Instance.LoadData(UpdateBadge);
        }

        void UpdateBadge(Y3.Entities.HeaderEntity res)
        {
            // A null header result leaves the badges unchanged.
            if (res == null) return;

            missionBadge.gameObject.SetActive(res.header.has_complete_mission);
            presentBadge.gameObject.SetActive(res.header.has_present);
        }

        #endregion

        private void InitEnhancementItem()
        {
            // Enhancement items are fetched only while the store has none. Failures here use the
            // global APICallBack handlers rather than this class's overrides, so they do not
            // dismiss the news modal.
            if (DataStore.EnhancementItemData == null)
            {
                EnhancementItemsEntity.Get(DataStore.UpdateEnhancementItems, APICallBack.Error, APICallBack.Timeout);
            }
        }

        /// <summary>
        /// Closes any open news modal before the base error handling runs; the timeout override
        /// below does the same.
        /// </summary>
        public override void ApiErrorCallback(APIClient.ErrorInfo error)
        {
            if (newsModal != null)
            {
                newsModal.DismissPopup(true);
            }
            base.ApiErrorCallback(error);
        }

        public override void ApiTimeoutCallback(Action retry = null)
        {
            if (newsModal != null)
            {
                newsModal.DismissPopup(true);
            }
            base.ApiTimeoutCallback(retry);
        }
    }
}
