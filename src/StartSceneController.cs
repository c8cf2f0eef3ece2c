/*
 * Runs the title screen. Awake and Start clean out cached files and sound cue sheets, set volumes
 * and start the title audio. Start also begins a chain that checks the required app version, picks
 * the API endpoint and fetches articles, and that chain must succeed before a tap can log in.
 * After that, a tap opens a session, registering first if there is no saved user data. It then
 * walks through tutorial progress, regulation agreement and name entry, and ends in either the
 * resource download scene or the login bonus and home scene. The same screen hosts the sub menu,
 * account transfer and cache deletion, and the fields prepareLoaded, subMenuOpen, inheritedOpen
 * and currentRegulationVersion link these callback chains.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UniRx;
using Y3.UI;
using DG.Tweening;
using Y3.Scene;
using Y3.Utils;
using Y3.Entities;
using Y3.Tutorial;
using Y3.Sound;
using biscuit.Utils;
using biscuit.Network;
using Y3.LocalData;
using biscuit.ABControl;
using Y3.Download;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using Y3.Data;
using DRAVILOR;
using DRAVILOR.Sound;
using DRAVILOR.UI;
using Y3;

/// <summary>
/// スタートシーンコントローラクラス.
/// </summary>
public class StartSceneController : SceneRootController
{
    [SerializeField] private Text applicationVersion;
    [SerializeField] private Text userIdArea;
    [SerializeField] private GameObject subMenu;
    /// <summary>
    /// True from the moment the sub menu starts scaling open until its close tween completes.
    /// OnPress, OpenSubMenu and OpenInheritedDialog read it and close the menu instead of acting.
    /// </summary>
    private bool subMenuOpen = false;
    [SerializeField] private GameObject inheritedMenu;
    /// <summary>
    /// Works like subMenuOpen but for the account transfer menu. It is set true when opening starts
    /// and false only when the close tween finishes.
    /// </summary>
    private bool inheritedOpen = false;
    [SerializeField] private GameObject uiloading;
    [SerializeField] private GameObject touchStartTxt;
    [SerializeField] private GameObject androidAchivementButton;
    /// <summary>
    /// Set only by ArticleSuccess, after the version check and the article fetch have both
    /// succeeded. Until then a tap on the screen reruns that startup chain instead of logging in.
    /// </summary>
    private bool prepareLoaded = false;
    /// <summary>
    /// Length in seconds of every open and close scale tween of both menus.
    /// </summary>
    private readonly float scaleDuration = 0.2f;
    [SerializeField] private Text buildNumber = null;
    [SerializeField] private Text osName = null;
    /// <summary>最新の規約バージョン.</summary>
    private int currentRegulationVersion;

    /// <summary>初めてスタート画面を表示時かどうか.</summary>
    public static bool IsFirst { get; set; }

    /// <summary>初起動.</summary>
    public void Awake()
    {
        // Turns off Unity logging for the rest of the run, so the Debug.Log calls in this class
        // print nothing.
        Debug.logger.logEnabled = false;

        // A failure while unloading resources is caught, so the rest of the scene setup still
        // runs.
        try
        {
            UnloadResource();
        }
        catch (Exception e)
        {
            Debug.Log(e);
        }

        Application.targetFrameRate = 60;

        Input.multiTouchEnabled = false;

        // Both close actions scale the panel's height to zero and clear the open flag only in the
        // tween's completion callback. A menu that is still closing therefore still counts as
        // open.
        TitleSubMenu sub = subMenu.GetComponent<TitleSubMenu>();
        sub.SetCloseAction(() =>
        {
            Conductor.PlaySE(SEList.system_se_cancel_button);
            sub.GetComponent<RectTransform>().DOScale(new Vector3(1f, 0f), scaleDuration).OnComplete(() =>
            {
                subMenuOpen = false;
            });
        });
        
        sub.SetInformationAction(OpenInformation);
        sub.SetInquiryAction(OpenInquiry);
        sub.SetCacheDeleteAction(OpenCacheDeleteDialog);

        InheritedMenu inherited = inheritedMenu.GetComponent<InheritedMenu>();
        inherited.SetCloseAction(() =>
        {
            Conductor.PlaySE(SEList.system_se_cancel_button);
            inherited.GetComponent<RectTransform>().DOScale(new Vector3(1f, 0f), scaleDuration).OnComplete(() =>
            {
                inheritedOpen = false;
            });
        });
        inherited.SetInheritedAction(InheritedCheck);

        // The sound object and Conductor are set up before any cue sheet is added or removed
        // below, because those calls go through Conductor.
        MenuItem.CreateSoundObject();
        Conductor.Initialize();

        // システムボイスの必要がないので削除
        SoundUtil.RemoveSystemVoiceCueSheet();

        // ゲーム開始前に不要なCSを削除
        SoundUtil.CleanCueSheet();

        // インゲーム音声のCSを読み込み
        Conductor.AddCueSheet("in_app_sound.acb", "in_app_sound.awb", "in_app_sound");

        // DLしたCSが残っていると音声が変になるので削除
        Conductor.RemoveCueSheet("common_bgm");
        Conductor.RemoveCueSheet("system_voice");
        Conductor.RemoveCueSheet("system_se");
        Conductor.RemoveCueSheet("jingle");

        this.applicationVersion.text = "ver. " + ApplicationVersion.Number;

        // The parent is read before the build number object is destroyed. The build number text,
        // its parent object and the OS name text are all removed at once, so none of them appears
        // on this screen.
        Transform parent = this.buildNumber.transform.parent;
        DestroyImmediate(this.buildNumber.gameObject);
        DestroyImmediate(parent.gameObject);
        DestroyImmediate(this.osName.gameObject);

        // Deletes scenario folders, manifest files and sound files whose names match fixed
        // patterns; see RemoveScenarioResource.
        RemoveScenarioResource();
    }

    /// <summary>Start.</summary>
    private void Start()
    {
        // A static flag marking the screen as shown. This class sets it here and never resets it.
        IsFirst = true;

        if (androidAchivementButton != null)
        {
            androidAchivementButton.SetActive(true);
        }

        // Makes Google Play Games the active Social platform, which OnClickAchivement later casts
        // to PlayGamesPlatform.
        PlayGamesPlatform.Activate();

        SingletonMonoBehaviour<ModalController>.Instance.SortingLayerMode = ModalController.SortingLayerModeType.Normal;

        AdSdkManager.Create();
        AdSdkManager.InitializeAppsFlyer();
        AdSdkManager.SendConversionData();
        AdSdkManager.SendLogin();

        SingletonMonoBehaviour<BackKeyManager>.Instance.Initialize();

        DataStore.Purge();

        SceneTransfer.KillAll();
        SceneTransfer.ClearHistory();

        UserGameData userGameData = Singleton<UserGameData>.Instance;
        // Shows the user code when user data is already in memory or loads from storage. On a
        // fresh install neither succeeds and the field keeps its prefab text.
        if (userGameData.IsLoaded())
        {
            userIdArea.text = userGameData.UserCode;
        }
        else if (userGameData.Load(false))
        {
            userIdArea.text = userGameData.UserCode;
        }
        
        SingletonMonoBehaviour<TouchEffect>.Instance.Initialize();
        SingletonMonoBehaviour<UserManager>.Instance.RestoreCache();
        // The volumes come from the cache restored on the line above, so RestoreCache must run
        // first.
        SetVolumes(SingletonMonoBehaviour<UserManager>.Instance.Cache);
        
        Conductor.StopBGM();
        Conductor.PlayVOICE("title_call");
        Conductor.PlayBGM("bgm_title");

        // Assigned before the first request below, so a session reconnect during the startup calls
        // already has its handler.
        SingletonMonoBehaviour<APIClient>.Instance.ReconnectSession = APICallBack.ReconnectSession;

        // Starts the chain of version check, endpoint setup and article fetch. ArticleSuccess ends
        // it by hiding the loading view and setting prepareLoaded.
        ShowLoading();
        ProcessRequirementVersion();
        PushNotification.Register();
        PushNotification.ClearRemoteNotifications();
    }

    /// <summary>画面クリック.</summary>
    public void OnPress()
    {
        // 規約を見てもらうまだ見ていない可能性がある
        if (!prepareLoaded)
        {
            // Reruns the startup chain that Start began. Nothing else happens on this tap.
            ShowLoading();
            ProcessRequirementVersion();
            return;
        }

        // An open menu takes the tap, and the sub menu is checked first. The menu is closed and no
        // login starts.
        if (subMenuOpen)
        {
            TitleSubMenu menu = subMenu.GetComponent<TitleSubMenu>();
            menu.CloseAction();
            return;
        }

        if (inheritedOpen)
        {
            InheritedMenu inherited = inheritedMenu.GetComponent<InheritedMenu>();
            inherited.CloseAction();
            return;
        }

        Conductor.PlaySE(SEList.system_se_050);
        ShowLoading();

        // IsLoaded chooses the path. Saved data means a stored UUID to open a session with;
        // otherwise a registration first creates one.
        UserGameData userGameData = Singleton<UserGameData>.Instance;

        // 2回目以降はセッション経由でユーザー情報を取得
        if (userGameData.IsLoaded())
        {
            ProcessSessionsEntity(userGameData);
        }
        // 初回起動(インストール)なので登録だけする
        else
        {
            ProcessRegistrationsEntity();
        }
    }
    
    /// <summary>
    /// 要求されているアプリのAPIバージョンを処理する.
    /// </summary>
    private void ProcessRequirementVersion()
    {
        RequirementVersionEntity.Get(res =>
        {
            Debug.Log(res.requirement_version.api_server);
            // When an update is required, the loading view is hidden and the update prompt is
            // shown. No endpoint or article request follows, so prepareLoaded stays false.
            if (res.requirement_version.need_update)
            {
                HideLoding();
                APICallBack.EncourageAppUpdate();
                return;
            }

            APIClient api = SingletonMonoBehaviour<APIClient>.Instance;
            // Basic auth is switched on for every response that passes the update check, not only
            // for review responses.
            api.EnableBasicAuth = true;

            // A null server becomes empty, and the path is joined with exactly one slash. A server
            // ending in "/" gets "api/v1" and one without gets "/api/v1", while an empty server
            // yields just "/api/v1".
            string api_end_point = res.requirement_version.api_server ?? string.Empty;
            if (api_end_point.EndsWith("/"))
            {
                api_end_point += "api/v1";
            }
            else
            {
                api_end_point += "/api/v1";
            }

            // A review response always sets the endpoint, even to the bare "/api/v1" built from an
            // empty server. Otherwise the endpoint changes only when a server was sent, and the
            // previous endpoint stays in place.
            if (res.requirement_version.review)
            {
                // Reviewのサーバーはベーシック認証付き
                api.EnableBasicAuth = true;
                api.EndPoint = api_end_point;
            }
            else if (!string.IsNullOrEmpty(res.requirement_version.api_server))
            {
                SingletonMonoBehaviour<APIClient>.Instance.EndPoint = api_end_point;
            }

            // Articles are requested only after the endpoint has been chosen, so the request goes
            // to the selected server.
            LoadArticle();
        }, ApiErrorCallback, ApiTimeoutCallback);
    }

    /// <summary>
    /// お知らせ情報を取得する.
    /// </summary>
    private void LoadArticle()
    {
        // On success ArticleSuccess completes the startup chain. Errors and timeouts go to the
        // shared callbacks and leave prepareLoaded false.
        ArticleEntity.Get(ArticleSuccess, ApiErrorCallback, ApiTimeoutCallback);
    }

    /// <summary>ボリューム設定反映.</summary>
    /// <param name="setting">ユーザー設定.</param>
    private void SetVolumes(UserSetting setting)
    {
        CriAtom.SetCategoryVolume("BGM", setting.BgmVolume);
        CriAtom.SetCategoryVolume("SE", setting.SeVolume);
        CriAtom.SetCategoryVolume("VOICE", setting.VoiceVolume);
    }

    /// <summary>登録通信.</summary>
    private void ProcessRegistrationsEntity()
    {
        UserGameData userGameData = Singleton<UserGameData>.Instance;

        RegistrationsEntity.Request req = new RegistrationsEntity.Request();
        // The UUID joins two GUIDs in "N" form, each 32 hex digits without hyphens, giving 64 hex
        // characters.
        req.uuid = System.Guid.NewGuid().ToString("N");
        req.uuid += System.Guid.NewGuid().ToString("N");

        RegistrationsEntity.Post(req, result =>
        {
            // The UUID and the returned user code are saved only after the server accepts the
            // registration. The user cache is then cleared and a session is opened with the new
            // UUID.
            userGameData.UUID = req.uuid;
            userGameData.UserCode = result.code;
            userGameData.Save();
            SingletonMonoBehaviour<UserManager>.Instance.ClearCache();
            ProcessSessionsEntity(userGameData);
        }, ApiErrorCallback, ApiTimeoutCallback);
    }

    /// <summary>セッション通信.</summary>
    private void ProcessSessionsEntity(UserGameData userGameData)
    {
        SessionsEntity.Reqeust req = new SessionsEntity.Reqeust();
        req.uuid = userGameData.UUID;
        SessionsEntity.Post(req, obj =>
        {
            // A clock outside the tolerance of 90 given to TimeUtil only raises the time warning.
            // The flow still continues below.
            if (!TimeUtil.CheckTimeCorrect(obj.unixtime, 90))
            {
                APICallBack.TimeIsIncorrect();
            }
            // The key from the session is stored before tutorial progress is requested and the
            // push token is sent. Both of those are started from this callback.
            SingletonMonoBehaviour<Y3GK>.Instance.SetKey(obj.gk_key, true);

            ProgressTutorialProgressEntity();
            SendPushToken();
        }, ApiErrorCallback, ApiTimeoutCallback);
    }

    /// <summary>チュートリアル進捗検索.</summary>
    private void ProgressTutorialProgressEntity()
    {
        TutorialRootController.Instance.ProcessGetState(x =>
        {
            // A player who is not in the tutorial goes straight to the regulation check.
            if (!x.tutee)
            {
                ProgressRegulationEntity();
                return;
            }

            // The server's progress value is mapped to a state. Any state other than None and
            // RegulationAgree skips agreement and name entry and goes to login.
            TutorialState state = TutorialRootController.Instance.GetTutorialState(x.progress);
            switch (state)
            {
                // 規約へ同意
                case TutorialState.None:
                    ProgressRegulationEntity();
                    break;
                
                // アプリを開いたタイミングがちょうど規約へ同意した後にだった
                // 名前入力部分から再開していい
                case TutorialState.RegulationAgree:
                    ShowInputNamePopup();
                    break;

                default:
                    GotoLogin();
                    break;
            }

            // Runs after every branch of the switch, but not for non-tutee players, who returned
            // above. The flag is cleared and written to prefs.
            SingletonMonoBehaviour<UserManager>.Instance.Cache.TutorialCompleteAndIntoHome = false;
            SingletonMonoBehaviour<UserManager>.Instance.Cache.SavePref();
        }, ApiErrorCallback, ApiTimeoutCallback);
    }

    /// <summary>規約情報通信.</summary>
    private void ProgressRegulationEntity()
    {
        // RegulationInfoSuccess then chooses between the agreement popup and login.
        RegulationEntity.Get(RegulationInfoSuccess, ApiErrorCallback, ApiTimeoutCallback);
    }

    /// <summary>規約情報も取得できた場合.</summary>
    /// <param name="result">規約情報.</param>
    private void RegulationInfoSuccess(RegulationEntity result)
    {
        HideLoding();
        // Kept so ProcessRegulationEntity can send it back when the player agrees.
        this.currentRegulationVersion = result.regulation_version.current_version;
        
        // For example, a checked version of 3 with a current version of 4 shows the popup. A
        // checked version of 4 with a current version of 4 goes to login, unless the player is a
        // tutee, who always sees the popup.
        if (result.regulation_version.checked_version < result.regulation_version.current_version ||
            TutorialRootController.Tutee)
        {
            ShowAgreePopup();
        }
        else
        {
            GotoLogin();
        }
    }

    /// <summary>ゲームへログインする.</summary>
    private void GotoLogin()
    {
        // The loading view stays shown across both resource checks, and the second check starts
        // only after the first succeeds.
        ShowLoading();
        GameResourceVersion.Check(
            ResourceType.Game,
            /* success */ hasResources =>
            {
                GameResourceVersion.Check(
                    ResourceType.ScenarioCommon,
                    /* success */ hasScenerio =>
                    {
                        // If either check returns true, the player is sent to the download scene,
                        // set up to come back to this scene and then continue to home. Local
                        // master data loads here only when both checks are false.
                        if (hasResources || hasScenerio)
                        {
                            SmartBeat.SmartBeat.setUserId(Singleton<UserGameData>.Instance.UserCode);
                            // リソース取得画面へ遷移する
                            string nextScene = "App/Scenes/Download/FirstResourceDownloadScene";
                            DownloadSetting setting = new DownloadSetting();
                            setting.ResourceType = ResourceType.Game;
                            setting.PrevScene = "App/Scenes/StartScene";
                            setting.NextScene = "App/Scenes/HomeScene";
                            SceneTransfer.LoadSceneSingle(
                                nextScene,
                                null,
                                setting);
                        }
                        else
                        {
                            try
                            {
                                // An exception here shows the master data error and returns, so
                                // neither the tutorial nor the login bonus runs.
                                MasterDataStore.Init(true);
                            }
                            catch (Exception)
                            {
                                APICallBack.MasterDataError();
                                return;
                            }

                            // チュートリアル中ならここから自動で再開してゲーム開始する
                            if (TutorialRootController.Tutee)
                            {
                                TutorialRootController.Instance.MoveTo();
                                return;
                            }

                            ProgressLoginBonusEntity();
                        }
                    },
                    ApiErrorCallback);
            },
            ApiErrorCallback);
    }

    /// <summary>ログインボーナスの取得して処理する.</summary>
    private void ProgressLoginBonusEntity()
    {
        // Home is loaded only in the completion callback of the login bonus progress.
        LoginBonusEntity.Progress(() => SceneTransfer.LoadSceneSingle("App/Scenes/HomeScene", null, null, true));
    }

    /// <summary>規約の同意ポップアップ.</summary>
    private void ShowAgreePopup()
    {
        ModalObject dialog = ModalObject.CreateModal("Layouts/Prefabs/Tutorial/RegulationAgreePopup");
        dialog.OnInit((component, OnSuccess, OnFailure) =>
        {
            // 規約リンク
            component["term"].GetComponent<Button>().onClick.AsObservable().Subscribe(_ =>
            {
                OpenTermOfUse();
            });
        });

        dialog.OnSuccess(component =>
        {
            // Non-tutee players send the agreement and go to login. Tutees first record
            // RegulationAgree, then send the agreement and continue to name entry.
            ShowLoading();
            // チュートリアル未チュートリアル状態
            if (!TutorialRootController.Tutee)
            {
                ProcessRegulationEntity(() => GotoLogin());
            }
            // チュートリアル中
            else
            {
                // 規約へ同意
                TutorialRootController.Instance.ProcessUpdateState(
                    TutorialState.RegulationAgree, null, null, null);
                ProcessRegulationEntity(() => ShowInputNamePopup());
            }
        });

        dialog.ShowPopup();
    }

    /// <summary>PUT規約情報.</summary>
    /// <param name="onComplete">成功時の返しだけ規定.</param>
    private void ProcessRegulationEntity(Action onComplete)
    {
        // Sends back the version stored by RegulationInfoSuccess, so that method must have run
        // first. onComplete runs only when the request succeeds.
        RegulationEntity.ReglationAgreeRequest req = new RegulationEntity.ReglationAgreeRequest();
        req.current_version = this.currentRegulationVersion;
        RegulationEntity.Put(req, obj => onComplete.Invoke(), ApiErrorCallback, ApiTimeoutCallback);
    }

    /// <summary>ユーザー名入力画面を表示するポップアップ.</summary>
    private void ShowInputNamePopup()
    {
        HideLoding();
        // Captured by both subscriptions below, so the OK handler always sees the latest field
        // text.
        string inputText = string.Empty;
        ModalObject dialog = new ModalObject("Layouts/Prefabs/Tutorial/InputNamePopup");
        dialog.OnInit((component, OnSuccess, OnFailure) =>
        {
            // The OK button's dismissal is set to None, so this popup stays open after OK.
            // CheckName dismisses it only once the player confirms the name.
            Button okButton = component["ok"].GetComponent<Button>();
            okButton.GetComponentInChildren<Text>().text = ConvertUtil.ConvertToString(TextData.IDs.Ok);

            // Okボタン抑止
            component["ok"].GetComponent<ModalComponent>().ComponentDismiss = ModalComponent.ComponentDissmissEnum.None;

            // フィールド部分
            InputField input = component["input"].GetComponent<InputField>();
            input.OnValueChangedAsObservable().Subscribe(_ =>
            {
                inputText = input.text;
                // OK is enabled only while the field holds at least one character.
                okButton.interactable = input.text.Length > 0;
            });

            okButton.OnClickAsObservable().Subscribe(_ =>
            {
                CheckName(inputText, dialog);
            });
        }).ShowPopup();
    }

    /// <summary>名前が正しいか確認するポップアップ.</summary>
    /// <param name="inputText">入力した結果のデータ.</param>
    /// <param name="dialog">このダイアログ自体.</param>
    private void CheckName(string inputText, ModalObject dialog)
    {
        // The confirmation dialog is pushed over the name popup, which stays open beneath it until
        // the player confirms.
        ModalObject checkDialog = new ModalObject("Layouts/Prefabs/Modal/GenericMsgBoxOkCancel");
        checkDialog.OnInit((c, s, f) =>
        {
            c["title"].FetchComponent<Text>().text = "入力確認";
            c["label"].FetchComponent<Text>().text = inputText + "でよろしいですか";
        }).OnSuccess(x =>
        {
            // On confirmation the profile update starts and the name popup is dismissed without
            // waiting for the response. ProfileUpdateSuccess continues the flow.
            ShowLoading();
            // 規約へ同意した後
            ProcessProfileEntity(inputText, ProfileUpdateSuccess);
            dialog.DismissPopup(true);
        }).PushPopup();
    }

    /// <summary>プロフィールなどの更新.</summary>
    /// <param name="nicname">ニックネーム.</param>
    /// <param name="onComplete">終わった時の動作.</param>
    private void ProcessProfileEntity(string nicname, Action onComplete)
    {
        // One of these five default messages is sent with the nickname.
        List<string> thanks = new List<string>();
        thanks.Add(TextData.Get(TextData.IDs.Menu_Profile_Default_Msg1).text);
        thanks.Add(TextData.Get(TextData.IDs.Menu_Profile_Default_Msg2).text);
        thanks.Add(TextData.Get(TextData.IDs.Menu_Profile_Default_Msg3).text);
        thanks.Add(TextData.Get(TextData.IDs.Menu_Profile_Default_Msg4).text);
        thanks.Add(TextData.Get(TextData.IDs.Menu_Profile_Default_Msg5).text);
        // Random.Range with integer bounds excludes the upper bound, so i runs from 0 to 4 and
        // thanks[i] is always in range.
        int i = UnityEngine.Random.Range(0, thanks.Count);

        ProfileEntity.Request req = new ProfileEntity.Request(nicname, thanks[i]);
        ProfileEntity.Put(req, x =>
        {
            SingletonMonoBehaviour<UserManager>.Instance.ClearCache();
            onComplete();
        }, ApiErrorCallback, ApiTimeoutCallback);
    }

    /// <summary>プロフィール更新完了コールバック.</summary>
    private void ProfileUpdateSuccess()
    {
        // Records InputName, which is neither None nor RegulationAgree, so that state is treated
        // like any later progress and leads to login on a later start.
        TutorialRootController.Instance.ProcessUpdateState(TutorialState.InputName, null, null, null);
        HideLoding();
        GotoLogin();
    }

    /// <summary>アンドロイド実績ボタン.</summary>
    public void OnClickAchivement()
    {
        // Acts as a toggle: an authenticated user is signed out through Play Games, and otherwise
        // authentication is requested. The result is not used.
        if (Social.localUser.authenticated)
        {
            ((PlayGamesPlatform)Social.Active).SignOut();
        }
        else
        {
            Social.localUser.Authenticate(success => { if (success) { } });
        }
    }

    /// <summary>サブメニューを開く.</summary>
    public void OpenSubMenu()
    {
        // An open transfer menu is closed first, so only one panel shows. A second press on an
        // open sub menu closes it.
        Conductor.PlaySE(SEList.system_se_common_button);

        if (inheritedOpen)
        {
            inheritedMenu.GetComponent<InheritedMenu>().CloseAction();
        }

        if (subMenuOpen)
        {
            subMenu.GetComponent<TitleSubMenu>().CloseAction();
            return;
        }

        // The flag is set before the opening tween ends, so a tap during the animation is treated
        // as a close.
        subMenuOpen = true;
        RectTransform menu = subMenu.GetComponent<RectTransform>();
        menu.DOScale(new Vector3(1f, 1f), scaleDuration);
    }

    /// <summary>
    /// Shows two web view tabs, one for topics and one for defect topics. The OK button is hidden
    /// and the cancel button is relabelled Close.
    /// </summary>
    private void OpenInformation()
    {
        ModalObject dialog = new ModalObject("Layouts/Prefabs/Modal/DoubleTabDialog");
        dialog.OnInit((component, OnSuccess, OnFailure) =>
        {
            DoubleTabDialog goods = component["base"].FetchComponent<DoubleTabDialog>();
            goods.title.text = ConvertUtil.ConvertToString(TextData.IDs.Infomation);
            goods.okButton.gameObject.SetActive(false);
            goods.cancelButton.GetComponentInChildren<ExText>().TextDataId = TextData.IDs.Close;

            goods.cautionLabel.text = string.Empty;
            goods.SetUpWebview(
                ConvertUtil.ConvertToString(TextData.IDs.Infomation_Update),
                ConvertUtil.ConvertToString(TextData.IDs.Infomation_Failure),
                ArticleEntity.GetURL("topics"),
                ArticleEntity.GetURL("defect_topics"),
                new Rect(0f, 0f, 1580, 600f));
        }).ShowPopup();
    }

    /// <summary>
    /// Shows the inquiry page in the support web view dialog with the OK button hidden.
    /// </summary>
    private void OpenInquiry()
    {
        ModalObject dialog = new ModalObject("Layouts/Prefabs/Modal/SupportWebViewDialog");
        dialog.OnInit((component, OnSuccess, OnFailure) =>
        {
            SupportWebViewDialog webview = component["base"].FetchComponent<SupportWebViewDialog>();
            webview.okButton.gameObject.SetActive(false);
            webview.closeButton.GetComponentInChildren<Text>().text = ConvertUtil.ConvertToString(TextData.IDs.Close);
            webview.SetUpWebview(
                Y3.Utils.ConvertUtil.ConvertToString(Y3.Utils.TextData.IDs.Menu_Support_Contact),
                ArticleEntity.GetURL("inquiry"),
                new Rect(0f, 0f, 1580, 600f)
            );
        }).ShowPopup();
    }

    /// <summary>キャッシュを削除する.</summary>
    private void OpenCacheDeleteDialog()
    {
        // Only the yes callback deletes anything. It clears the temporary folder, asset bundles,
        // sound files and version lists, then cleans both resource managers.
        ModalObject.Popup(
            "Layouts/Prefabs/Modal/AutoTextModal",
            "キャッシュクリア",
            TextData.Get(TextData.IDs.CacheDeleteAlert).text,
            "はい", "いいえ", () =>
            {
                // キャッシュディレクトリ
                DeleteGameData(PathUtil.ToTemporaryDirectoryPath(string.Empty));
                DeleteGameData(AssetManager.AssetBundlePath());
                DeleteGameData(Application.persistentDataPath + "/snd");
                DeleteGameData(Application.persistentDataPath + "/v_lists/");

                SingletonMonoBehaviour<GameResourceManager>.Instance.Clean();
                SingletonMonoBehaviour<ScenarioCommonResourceManager>.Instance.Clean();
            });
    }

    /// <summary>
    /// ファイルを削除する.
    /// </summary>
    private void DeleteGameData(string targetPath)
    {
        // A missing folder is skipped, so each target path may or may not exist.
        if (!Directory.Exists(targetPath))
        {
            return;
        }

        var files = Directory.GetFiles(targetPath);

        foreach (var filepath in files)
        {
            try
            {
                // Attributes are reset to normal first so that read-only files can be deleted. A
                // file that still fails to delete is skipped silently.
                File.SetAttributes(filepath, FileAttributes.Normal);
                File.Delete(filepath);
            }
            catch (Exception)
            {
            }
        }

        // Subfolders are emptied and removed depth first before their parent.
        var directorys = Directory.GetDirectories(targetPath);
        foreach (var dir in directorys)
        {
            DeleteGameData(dir);
        }

        // This is a non-recursive delete, so it succeeds only if every file and subfolder above
        // was removed. Otherwise Directory.Delete throws an IOException out of this method.
        Directory.Delete(targetPath, false);
    }

    /// <summary>
    /// アカウントの引き継ぎメニューをひらく
    /// </summary>
    public void OpenInheritedDialog()
    {
        // Mirrors OpenSubMenu: the sub menu is closed, a second press on an open transfer menu
        // closes it, and otherwise the transfer menu opens.
        Conductor.PlaySE(SEList.system_se_common_button);

        if (subMenuOpen)
        {
            subMenu.GetComponent<TitleSubMenu>().CloseAction();
        }

        if (inheritedOpen)
        {
            inheritedMenu.GetComponent<InheritedMenu>().CloseAction();
            return;
        }

        inheritedOpen = true;
        RectTransform menu = inheritedMenu.GetComponent<RectTransform>();
        menu.DOScale(new Vector3(1f, 1f), scaleDuration);
    }

    /// <summary>
    /// 引継ぎチェックを行う
    /// </summary>
    /// <param name="id"> Id </param>
    /// <param name="pass"> Password </param>
    private void InheritedCheck(string id, string pass)
    {
        Conductor.PlaySE(SEList.system_se_ok_button);
        // The ID is checked before the password. Each empty field shows its own message and stops
        // before any request is sent.
        if (string.IsNullOrEmpty(id))
        {
            ModalObject.Popup(
            "Layouts/Prefabs/Modal/GenericMsgBoxOk",
            "IDが入力されていません。",
            "IDが入力されていません。",
            "とじる", null, null, null);
            return;
        }

        if (string.IsNullOrEmpty(pass))
        {
            ModalObject.Popup(
            "Layouts/Prefabs/Modal/GenericMsgBoxOk",
            "パスワードが入力されていません。",
            "パスワードが入力されていません。",
            "とじる", null, null, null);
            return;
        }

        // Only the confirm button sends the transfer; cancel does nothing.
        ModalObject.Popup(
            "Layouts/Prefabs/Modal/AutoTextModal",
            "データの引き継ぎを行います",
            "ユーザーデータの引き継ぎを行います。\n引き継ぎ後、元の端末ではこのIDでゲームをプレイする事はできなくなります。\n本当に引き継ぎを行ってよろしいですか？",
            "引き継ぐ", "キャンセル",
            () =>
            {
                // ユーザーを引き継ぐ
                InheritedRequest(id, pass);
            },
            null, false).PushPopup();
    }

    /// <summary>
    /// 引継ぎ要求
    /// </summary>
    /// <param name="id"> Id </param>
    /// <param name="pass"> Password </param>
    private void InheritedRequest(string id, string pass)
    {
        this.ShowLoading();

        InheritedExcuteEntity.Request request = new InheritedExcuteEntity.Request();
        request.code = id;
        request.inherited_password = pass;
        // A new 64-hex-character UUID is built as in registration. On success, however, the UUID
        // saved is the one the server returns.
        request.uuid = System.Guid.NewGuid().ToString("N");
        request.uuid += System.Guid.NewGuid().ToString("N");

        InheritedExcuteEntity.Post(request, result =>
        {
            UserGameData userGameData = Singleton<UserGameData>.Instance;
            // The server's UUID and the code the player typed replace the account stored on this
            // device, and the cached user data is cleared.
            userGameData.UUID = result.uuid;
            userGameData.UserCode = request.code;
            userGameData.Save();

            SingletonMonoBehaviour<UserManager>.Instance.ClearCache();

            HideLoding();

            InheritedMenu inherited = inheritedMenu.GetComponent<InheritedMenu>();
            inherited.CloseAction();

            ModalObject.Popup(
                        "Layouts/Prefabs/Modal/GenericMsgBoxOk",
                        TextData.Format(
                            TextData.IDs.Success_1,
                            TextData.IDs.Data_Takeover),
                        "データの引き継ぎに成功しました。\nアプリを再起動します。",
                        ConvertUtil.ConvertToString(TextData.IDs.Close),
                        string.Empty,
                        () =>
                        {
                            // The app restarts through the splash scene. History is cleared and
                            // the key is reset only after that scene has loaded.
                            SceneTransfer.LoadSceneSingle("App/Scenes/SplashScene", scene =>
                            {
                                SceneTransfer.ClearHistory();
                                SingletonMonoBehaviour<Y3GK>.Instance.ResetKey();
                            });
                        },
                        null, false).PushPopup(0.5f);
        }, this.InheritedExecuteFailed);
    }

    /// <summary>
    /// 引継ぎ失敗時
    /// </summary>
    /// <param name="error"> エラー内容 </param>
    private void InheritedExecuteFailed(APIClient.ErrorInfo error)
    {
        // On failure the server's error message is shown, and the transfer menu closes when the
        // player dismisses it.
        HideLoding();

        ModalObject.Popup(
            "Layouts/Prefabs/Modal/GenericMsgBoxOk",
            TextData.Format(
                TextData.IDs.Fail_1,
                TextData.IDs.Data_Takeover),
            error.errorMessage,
            ConvertUtil.ConvertToString(TextData.IDs.Close),
            string.Empty,
            () =>
            {
                InheritedMenu inherited = inheritedMenu.GetComponent<InheritedMenu>();
                inherited.CloseAction();
            },
            null, false).PushPopup(0.5f);
    }

    /// <summary>
    /// The terms of use open in a support web view, pushed so it stacks over the agreement popup.
    /// </summary>
    private void OpenTermOfUse()
    {
        ModalObject dialog = new ModalObject("Layouts/Prefabs/Modal/SupportWebViewDialog");
        dialog.OnInit((component, OnSuccess, OnFailure) =>
        {
            SupportWebViewDialog webview = component["base"].FetchComponent<SupportWebViewDialog>();
            webview.okButton.gameObject.SetActive(false);
            webview.SetUpWebview(
                Y3.Utils.ConvertUtil.ConvertToString(Y3.Utils.TextData.IDs.Menu_Support_TermOfUse),
                ArticleEntity.GetURL("terms"),
                new Rect(0f, 0f, 1580, 600f)
            );
        }).PushPopup();
    }

    /// <summary>お知らせ取得完了.</summary>
    /// <param name="result">取得できたお知らせ情報.</param>
    private void ArticleSuccess(ArticleEntity result)
    {
        // The last step of the startup chain; after this, taps go to login.
        HideLoding();
        this.prepareLoaded = true;
    }

    /// <summary>プッシュトークンを送信する.</summary>
    private void SendPushToken()
    {
        // The token is sent only when the notification setting is on.
        if (SingletonMonoBehaviour<UserManager>.Instance.Cache.NotificationChkbox)
        {
            PushTokenEnity.SendToken();
        }
    }

    /// <summary>ローディング.</summary>
    public override void ShowLoading()
    {
        // The loading view and the tap prompt are always toggled together, one shown and the other
        // hidden.
        uiloading.SetActive(true);
        touchStartTxt.SetActive(false);
    }

    /// <summary>ローディングを消す.</summary>
    public override void HideLoding()
    {
        uiloading.SetActive(false);
        touchStartTxt.SetActive(true);
    }

    /// <summary>
    /// 旧データ(〜2.1)のシナリオリソースを削除.
    /// </summary>
    private void RemoveScenarioResource()
    {
        // Each cache location is handled only if it exists. Here every file in the folder is
        // deleted, then the empty folder is removed.
        string legacyScenarioPath = Application.temporaryCachePath + "/assets/scenario";
        if (Directory.Exists(legacyScenarioPath))
        {
            foreach (var url in Directory.GetFiles(legacyScenarioPath))
            {
                File.Delete(url);
            }

            Directory.Delete(legacyScenarioPath);
        }

        string legacyResourcePath = Application.temporaryCachePath + "/yuyuyui";
        if (Directory.Exists(legacyResourcePath))
        {
            string[] legacyDirectories = Directory.GetDirectories(legacyResourcePath);
            // The patterns are unanchored and are matched against the full path. Each matching
            // folder loses its direct files and is then removed.
            foreach (var url in legacyDirectories)
            {
                string directoryName = Path.GetFileName(url);

                // 1st gen
                if (Regex.IsMatch(url, @"[a-z][a-z][0-9][0-9][0-9]_[a-z][0-9][0-9][0-9]_[a-z]"))
                {
                    foreach (var subUrl in Directory.GetFiles(url))
                    {
                        File.Delete(subUrl);
                    }

                    // Directory.Delete without recursion needs an empty folder, but only the
                    // folder's direct files were deleted above.
                    Directory.Delete(url);
                }

                // 2nd gen
                if (Regex.IsMatch(url, @"[a-z][a-z][0-9][0-9][0-9]_[0-9][0-9][0-9]_[a-z][0-9][0-9][0-9]_[a-z]"))
                {
                    foreach (var subUrl in Directory.GetFiles(url))
                    {
                        File.Delete(subUrl);
                    }

                    Directory.Delete(url);
                }
            }
        }

        string legacyManifestCachePath = Application.persistentDataPath + "/v_lists";
        if (Directory.Exists(legacyManifestCachePath))
        {
            // Only files whose names match one of the two patterns are deleted. Other files and
            // the folder itself stay.
            foreach (var url in Directory.GetFiles(legacyManifestCachePath))
            {
                string fileName = Path.GetFileName(url);

                // 1st gen
                if (Regex.IsMatch(fileName, @"[a-z][a-z][0-9][0-9][0-9]_[a-z][0-9][0-9][0-9]_[a-z]_r_v.json"))
                {
                    File.Delete(url);
                }

                // 2nd gen
                if (Regex.IsMatch(fileName, @"[a-z][a-z][0-9][0-9][0-9]_[0-9][0-9][0-9]_[a-z][0-9][0-9][0-9]_[a-z]_r_v.json"))
                {
                    File.Delete(url);
                }
            }
        }

        string legacyCryCachePath = Application.persistentDataPath + "/snd";
        if (Directory.Exists(legacyCryCachePath))
        {
            // Applies the same two-pattern matching to the sound files, and this folder also
            // stays.
            foreach (var url in Directory.GetFiles(legacyCryCachePath))
            {
                string fileName = Path.GetFileName(url);

                // 1st gen
                if (Regex.IsMatch(fileName, @"[a-z][a-z][0-9][0-9][0-9]_[a-z][0-9][0-9][0-9]_[a-z].acb"))
                {
                    File.Delete(url);
                }

                // 2nd gen
                if (Regex.IsMatch(fileName, @"[a-z][a-z][0-9][0-9][0-9]_[0-9][0-9][0-9]_[a-z][0-9][0-9][0-9]_[a-z].acb"))
                {
                    File.Delete(url);
                }
            }
        }
    }
}
