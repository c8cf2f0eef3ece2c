/*
 * Runs the victory result screen of a battle from the static resultParam, which must be set before
 * the scene loads because Awake reads it. Awake puts modals on the battle sorting layer and
 * camera, picks the background from stage master data, and fills the team, item, rankup and friend
 * panels. Start fades the background in, starts the win animation, plays the jingle and later the
 * BGM, and turns EventSystems back on. Each accepted OnAnimationFinish calls OnNext, which moves a
 * state machine from the team page to the item page, then to the friend page if present, and then
 * to End. OnBattleEnd covers the screen with a white fade and loads the terminator scene, passing
 * either a plain path or a SceneData for a scenario.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using LitJson;
using DG.Tweening;
using Y3;
using Y3.Scene;
using Y3.Data;
using Y3.Sound;
using Battle.BattleResult.UI;
using Battle.BattleMain;
using biscuit.Utils;
using Y3.Utils;
using UniRx;
using DRAVILOR.Sound;

namespace Battle.BattleResult
{
  public class BattleResultWinController : BattleResultController
  {
    /// <summary>
    /// Only OnNext moves this forward, one page per call, and it drives which panel is playing.
    /// </summary>
    private State state = State.Init;

    /// <summary>背景への参照</summary>
    [SerializeField]
    private Image bg = null;

    /// <summary>背景への参照</summary>
    [SerializeField]
    private Image bg2 = null;

    /// <summary>
    /// Durations in seconds of the alpha fades for bg (ShowBGAnimation) and bg2
    /// (ChangeBGSpriteToResult).
    /// </summary>
    public float ShowBGTtime = 1f;
    public float ChangeBGTime = 1f;

    /// <summary>結果情報全体が囲うオブジェクトへの参照</summary>
    [SerializeField]
    private RectTransform teamResultView = null;

    /// <summary>ユーザー情報全体が囲うオブジェクトへの参照</summary>
    [SerializeField]
    private RectTransform userResultView = null;

    /// <summary>Animatorを制御するスクリプティング用コンポーネント</summary>
    private BattleWinAnimationController animeCtr = null;

    /// <summary>結果情報をすべて保持する</summary>
    public static BattleResultParameter resultParam { get; set; }

    /// <summary>結果情報UIへの参照</summary>
    [SerializeField]
    private BattleResultTeamPanelController teamResultCtr = null;
    /// <summary>アイテム情報UIへの参照</summary>
    [SerializeField]
    private BattleResultItemPanelController itemResultCtr = null;
    /// <summary>レアリティ昇格情報UIへの参照</summary>
    [SerializeField]
    private BattleResultRankupPanelController rankupResultCtr = null;
    /// <summary>フレンド登録UIへの参照</summary>
    [SerializeField]
    private BattleResultFriendPanelController friendResultCtr = null;

    /// <summary>
    /// OnBattleEnd activates this before the scene load, which runs WhiteInTime seconds later.
    /// </summary>
    [SerializeField]
    private GameObject whiteInObject = null;
    [SerializeField]
    private Camera canvasCamera = null;

    /// <summary>
    /// Delay in seconds between showing whiteInObject and running OnBattleEndExec.
    /// </summary>
    public float WhiteInTime = 0.1f;

    /// <summary>LitJsonの拡張</summary>
    private void InitLitJsonExtension()
    {
      // float型への変換を可能とする(double型からfloatに変換する)
      JsonMapper.RegisterImporter<double, float>((input) =>
      {
        // Narrowing to float drops any precision a double has beyond single precision.
        return Convert.ToSingle(input);
      });

      // long型への変換を可能とする(int型からlongに変換する)
      JsonMapper.RegisterImporter<int, long>((input) =>
      {
        return Convert.ToInt64(input);
      });
    }

    /// <summary>Awake</summary>
    void Awake()
    {
      // Set first so any modal opened on this screen uses the battle sorting layer and this
      // scene's canvas camera; TernimateBattleResources restores Normal when leaving.
      SingletonMonoBehaviour<ModalController>.Instance.SortingLayerMode = ModalController.SortingLayerModeType.Battle;
      SingletonMonoBehaviour<ModalController>.Instance.CanvasCamera = this.canvasCamera;
      if (HeaderManager.Instance != null)
      {
        HeaderManager.Instance.ChangeToBattle(false);
      }

      // 一部のデバイスではAwake時にTimeScaleが0になっていることがあるので1に戻す
      Time.timeScale = 1f;

      // Kept hidden until ShowResultAnimation has given the controller its parameters in Start.
      resultAnimator.gameObject.SetActive(false);

      // Animatorの制御に必要な情報を生成する
      this.animeCtr = this.resultAnimator.GetComponent<BattleWinAnimationController>();
      // オーダーされたアニメーションが終了した際に実行されるコールバックを設定する
      this.animeCtr.NextPageCallback = this.OnAnimationFinish;

      // 表示する背景を決定する
      this.ChangeBGSprite();
      // リザルトパネルを初期化する、これはAPI経由の値を取得し変更によって変更される必要があるのでここで初期化する
      SetupResultPanels();
    }

    /// <summary>ロード完了後のイベント</summary>
    internal override void OnLoaded(object data = null)
    {
      base.OnLoaded(data);

      // 操作を有効化
      SetEventSystem(true);
    }

    /// <summary>リザルトパネルの情報を初期化する</summary>
    private void SetupResultPanels()
    {
      this.teamResultCtr.Setup(resultParam.teamInfo);
      this.itemResultCtr.Setup(resultParam.itemInfo);

      // The item panel gets the rankup panel even when there is no rankup info, in which case
      // rankupResultCtr is never Setup.
      itemResultCtr.rankupPanelCtr = this.rankupResultCtr;
      // A null list and an empty list both skip the rankup setup.
      if (resultParam.rankupInfo != null && 1 <= resultParam.rankupInfo.Count) // 昇格情報が存在するか
      {
        this.rankupResultCtr.Setup(resultParam.rankupInfo);
      }


      // A null friendInfo, whether from the result or cleared below, makes OnNext go from
      // ItemResult straight to End.
      if (resultParam.friendInfo != null)
      {
        if (resultParam.friendInfo.friend) // 対象のキャラがすでにフレンド登録済み
        {
          resultParam.friendInfo = null; // 後続処理が切り替わる
        }
        else
        {
          this.friendResultCtr.Setup(resultParam.friendInfo);
        }
      }
    }

    /// <summary>背景スプライトを決定する</summary>
    private void ChangeBGSprite()
    {
      // bg starts fully transparent so that ShowBGAnimation can fade its alpha from 0 to 1.
      bg.color = new Color(1f, 1f, 1f, 0f);
      if (resultParam == null || resultParam.quest == null)
      {
        throw new System.NullReferenceException("quest data is null");
      }
      // The sprite path is built from the stage's battle_background; for example, a value of 3
      // gives "Textures/BattleTemp/bg/btl_bg_3".
      var stageData = MasterDataStore.GetStageData(resultParam.quest.master_id, resultParam.quest.clientEventFlag);
      var path = string.Format("Textures/BattleTemp/bg/btl_bg_{0}", stageData.battle_background);
      var sprite = BattleUtil.GetSprite(path);
      if (sprite == null)
      {
        // When the sprite is missing, bg keeps whatever sprite it had and still fades in.
        Debug.LogError("Not found bg sprite: name = " + path);
        return;
      }
      bg.sprite = sprite;
    }

    /// <summary>WinResult - Animationに必要な情報を生成する</summary>
    private BattleWinAnimationParameter MakeResultAnimeParameter()
    {
      BattleWinAnimationParameter p = new BattleWinAnimationParameter();

      // Index 0 is the MVP, indexes 1 to 3 are the second to fourth characters, and index 4 is the
      // MVP's pair.
      int[] arr = new int[]
      {
        resultParam.mvpCharaId,
        resultParam.secondCharaId,
        resultParam.thirdCharaId,
        resultParam.fourthCharaId,
        resultParam.mvpPairCharaId
      };

      p.CharactersIDArray = arr;
      p.MvpCharacterCardImageID = resultParam.mvpCharaImageId;
      p.MvpCharacterPairCardImageID = resultParam.mvpPairCharaImageId;
      return p;
    }

    /// <summary>初期化 - Start</summary>
    void Start()
    {
      ShowBGAnimation();
      ShowResultAnimation();

      Battle.BattleMain.BattleUtil.IsSoundPlay = true;
      Battle.BattleMain.BattleUtil.PlaySound(DRAVILOR.Sound.SEList.battle_jingle_win);

      // The win BGM is scheduled 3.8 seconds after the jingle starts.
      Observable.Timer(TimeSpan.FromSeconds(3.8))
      .Subscribe(_ =>
      {
        Battle.BattleMain.BattleUtil.PlayBgm(DRAVILOR.Sound.SEList.battle_bgm_win);
      });

      // Every root object in this scene that carries an EventSystem gets the component enabled and
      // the object activated, and its earlier enabled state is logged.
      var objects = gameObject.scene.GetRootGameObjects();
      foreach (var i in objects)
      {
        EventSystem es = i.GetComponent<EventSystem>();
        if (es != null)
        {
          Debug.LogFormat("evSys.enabled {0}", es.enabled);
          es.enabled = true;
          es.gameObject.SetActive(true);
        }
      }
    }

    /// <summary>背景を表示するアニメーションを実行する</summary>
    private void ShowBGAnimation(Action cb = null)
    {
      var seq = DOTween.Sequence();
      this.bg.gameObject.SetActive(true);
      // bg2 stays hidden here; it is faded in over bg only when OnNext leaves Init.
      this.bg2.gameObject.SetActive(false);
      seq.Append(this.bg.DOColor(new Color(1f, 1f, 1f, 1f), this.ShowBGTtime));
    }

    /// <summary>リザルト情報を表示するアニメーションを実行する</summary>
    private void ShowResultAnimation()
    {
      this.animeCtr.Setup(this.MakeResultAnimeParameter());
      this.resultAnimator.gameObject.SetActive(true);
    }

    /// <summary>X - 外部インターフェース：アニメーション終了時に発火する</summary>
    public override void OnAnimationFinish()
    {
      // Callbacks that arrive while the base class's waitAnimation is false are dropped, so they
      // neither clean up nor advance the page.
      if (!waitAnimation)
        return;

      DamageCounter.Cleanup();

      SingletonMonoBehaviour<GameResourceManager>.Instance.CleanSDImages();

      base.OnAnimationFinish();
      this.OnNext();
    }

    /// <summary>次のシーン遷移、シーケンシャルなフローは内部でこれを実行する</summary>
    public void OnNext()
    {
      // Example without friendInfo: successive calls go Init to TeamResult (team panel plays),
      // then to ItemResult (team panel ends, item panel plays), then to End.
      switch (state)
      {
        case State.Init:
          this.ChangeBGSpriteToResult();
          this.state = State.TeamResult;
          this.teamResultCtr.Play();
          break;
        case State.TeamResult:
          this.state = State.ItemResult;
          this.teamResultCtr.End();
          this.itemResultCtr.Play();
          break;
        case State.ItemResult:
          this.itemResultCtr.End();
          if (resultParam.friendInfo != null) // フレンド情報が存在した場合の処理
          {
            this.state = State.FriendResult;
            this.friendResultCtr.Play();
          }
          else
          {
            this.state = State.End;
          }
          break;
        case State.FriendResult:
          // After End no case matches, so further calls do nothing.
          this.state = State.End;
          this.friendResultCtr.End();
          break;
      }
    }

    /// <summary>バトル結果表示用の背景に変更する</summary>
    private void ChangeBGSpriteToResult()
    {
      // bg2 starts transparent over bg; once its fade finishes, bg's texture is unloaded because
      // bg2 covers it.
      bg2.color = new Color(1f, 1f, 1f, 0f);
      bg2.gameObject.SetActive(true);

      var seq = DOTween.Sequence();
      seq.Append(this.bg2.DOColor(new Color(1f, 1f, 1f, 1f), this.ChangeBGTime));
      seq.OnComplete(() =>
      {
        Resources.UnloadAsset(bg.mainTexture);
      });
    }

    /// <summary>
    /// Returns a deferred action that stops the character's animator, clears the view's sprite
    /// reference and unloads that sprite's texture.
    /// </summary>
    private Action RemovePair(PlayerChara p)
    {
      return () =>
      {
        p.view.mainAnimator.enabled = false;
        var sr = p.view.charaSprite;

        p.view.charaSprite = null;
        // Addition: This Name of Function is unloading sprite resources!not destroy!
        Resources.UnloadAsset(sr.sprite.texture);
      };
    }

    /// <summary>
    /// Makes OnBattleEnd run only once, so repeated presses do not replay the sound or schedule a
    /// second transition.
    /// </summary>
    bool isMove = false; // シーン移行中かのフラグ

    /// <summary>シーン遷移の初期</summary>
    public void OnBattleEnd()
    {
      if (isMove) return;
      isMove = true;
      BattleUtil.PlaySound(SEList.battle_se_078);
      whiteInObject.SetActive(true);
      FinalizeBattleScene();
      Observable
      .Timer(TimeSpan.FromSeconds(WhiteInTime))
      .Subscribe(_ =>
      {
        OnBattleEndExec();
      });
    }

    private void OnBattleEndExec()
    {
      bg2.sprite = null;
      UnityEngine.Object.Destroy(bg2);
      bg2 = null;

      // With no scenario_id_b, or with ShowScenario set, the terminator receives the plain
      // StoryScene_Sub path; otherwise it receives a SceneData for ScenarioViewScene whose
      // download setting returns to StoryScene_Sub.
      if (String.IsNullOrEmpty(resultParam.quest.MasterData().scenario_id_b) || StorySceneController.ShowScenario)
        SceneTransfer.LoadSceneSingle("App/Scenes/Battle/BattleTerminatorScene", null,
          "App/Scenes/Story/StoryScene_Sub", false, false);
      else
      {
        var downloadSetting = new DownloadSetting();
        downloadSetting.ScenarioID = resultParam.quest.MasterData().scenario_id_b;
        downloadSetting.PrevScene = "App/Scenes/Story/StoryScene_Sub";
        downloadSetting.NextScene = "App/Scenes/Story/StoryScene_Sub";

        SceneTransfer.LoadSceneSingle("App/Scenes/Battle/BattleTerminatorScene", null,
          new BattleTerminatorSceneCtlr.SceneData("App/Scenes/Scenario/ScenarioViewScene", downloadSetting), false, false);
      }
    }

    /// <summary>フレンド登録キャンセル時のコールバック</summary>
    public void OnFriendRequestCancel()
    {
      Conductor.PlaySE(SEList.system_se_cancel_button);

      // Cancel only hides the panel; state stays FriendResult.
      this.friendResultCtr.End();
    }

    /// <summary>フレンド登録実行時のコールバック</summary>
    public void OnFriendRequestSend()
    {
      SingletonMonoBehaviour<ModalController>.Instance.SortingLayerMode = ModalController.SortingLayerModeType.Battle;
      Conductor.PlaySE(SEList.system_se_ok_button);

      // The request is sent with the friend's userId converted to a string.
      var request = new DRAVILOR.Friend.SendFellowRequestEntity.Request(resultParam.friendInfo.userId.ToString());
      DRAVILOR.Friend.SendFellowRequestEntity.Post(
        request,
        (DRAVILOR.Friend.SendFellowRequestEntity obj) =>
        {
          // In the FriendResult state this sets End and hides the friend panel; errors and
          // timeouts go to the base class handlers.
          this.OnNext(); // 送信が成功した際は次の処理に移行する
        },
        this.ApiErrorCallback,
        this.ApiTimeoutCallback
      );
    }

    /// <summary>
    /// Result pages in the order OnNext steps through them.
    /// </summary>
    private enum State
    {
      Init,
      TeamResult,
      ItemResult,
      RankupResult,
      FriendResult,
      End,
    }
  }
}
