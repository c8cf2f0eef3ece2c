/*
 * Runs an interim scene after a battle, then routes onward two seconds after loading. In tutorial
 * mode it advances the tutorial state instead. Otherwise it reads the target from the load data,
 * which is either a SceneData holding a path and a payload or any object whose ToString gives the
 * path. MoveScene resets the scene history to Home, tears down battle sound and cached resources,
 * restores the common BGM and normal modal settings, and then loads the Story scene or the given
 * target.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

//-------------------------------------------
using UniRx;
using Y3.Scene;
using Y3.Tutorial;
using Y3.Utils;
using biscuit.Utils;
using Battle.BattleMain;

namespace Battle.BattleResult
{
  /// <summary>通常のバトルが終了したときに呼ばれるシーン
  /// </summary>
  public class BattleTerminatorSceneCtlr : Y3.Scene.SceneRootController
  {
    /// <summary>
    /// Pairs the next scene's path with the data it should receive, so that a caller can route
    /// through this scene to another one with data.
    /// </summary>
    public class SceneData
    {
      public string scenePath;
      public object data;
      public SceneData(string scenePath, object data)
      {
        this.scenePath = scenePath;
        this.data = data;
      }
    }
    /// <summary>ロード完了後のイベント</summary>
    internal override void OnLoaded(object data = null)
    {
      base.OnLoaded(data);
      Debug.Log(data);
      Observable
      .Timer(TimeSpan.FromSeconds(2))
      .Subscribe(_ =>
      {
        if (!TutorialRootController.Tutee)
        {
          SceneData sceneData = data as SceneData;
          if (sceneData == null)
          {
            // Here data must be non-null, since its ToString result is used as the scene path.
            MoveScene(data.ToString(), null);
          }
          else
          {
            MoveScene(sceneData.scenePath, sceneData.data);
          }
        }
        else
        {
          SingletonMonoBehaviour<Y3.Tutorial.TutorialRootController>.Instance.ProcessUpdateState(Y3.Tutorial.TutorialState.Battle1_Terminator);
          Y3.Tutorial.TutorialRootController.Instance.MoveTo();
        }
      });
    }

    private void MoveScene(string path, object data)
    {
      // History is cleared and Home is pushed, so backing out of the next scene leads to Home.
      Y3.Scene.SceneTransfer.ClearHistory();
      Y3.Scene.SceneTransfer.PushHistory("App/Scenes/HomeScene");
      TernimateBattleResources();
      // BGM変更
      Y3.Sound.SoundUtil.PlayHomeBGM();

      // Any path outside App/Scenes, or the exact StoryScene path, loads StoryScene without data;
      // for example, "App/Scenes/Story/StoryScene_Sub" passes the check, so it is loaded with
      // StoryScene pushed as the back target.
      if (!path.StartsWith("App/Scenes") || path == "App/Scenes/Story/StoryScene")
      {
        Y3.Scene.SceneTransfer.LoadSceneSingle("App/Scenes/Story/StoryScene");
      }
      else
      {
        // 機能キャンセルしたときの戻り先
        Y3.Scene.SceneTransfer.PushHistory("App/Scenes/Story/StoryScene");
        // 遷移先はアドベンチャー等
        Y3.Scene.SceneTransfer.LoadSceneSingle(path, null, data);
      }
    }

    /// <summary>コントロール用に保持していたリソースを破棄する</summary>
    private void TernimateBattleResources()
    {
      // The sound object is created and Conductor initialized before anything is stopped or
      // removed.
      DRAVILOR.Sound.MenuItem.CreateSoundObject();
      Y3.Sound.Conductor.Initialize();
      Y3.Sound.Conductor.StopBGM();
      Y3.Sound.Conductor.StopAllSE();
      Y3.Sound.Conductor.StopAllVOICE();

      // Battle and character cue sheets are dropped before the common BGM sheet is added, which
      // PlayHomeBGM then uses in MoveScene.
      Y3.Sound.Conductor.RemoveCueSheet("battle_bgm");
      Y3.Sound.Conductor.RemoveCueSheet("battle_se");
      Y3.Sound.Conductor.RemoveCueSheet("adv_bgm");

      Y3.Sound.Conductor.RemoveCueSheet("chara_01");
      Y3.Sound.Conductor.RemoveCueSheet("chara_02");
      Y3.Sound.Conductor.RemoveCueSheet("chara_03");
      Y3.Sound.Conductor.RemoveCueSheet("chara_04");
      Y3.Sound.Conductor.RemoveCueSheet("chara_05");
      Y3.Sound.Conductor.RemoveCueSheet("chara_06");
      Y3.Sound.Conductor.RemoveCueSheet("chara_07");
      Y3.Sound.Conductor.RemoveCueSheet("chara_08");
      Y3.Sound.Conductor.RemoveCueSheet("chara_09");
      Y3.Sound.Conductor.RemoveCueSheet("chara_10");
      Y3.Sound.Conductor.RemoveCueSheet("chara_11");
      Y3.Sound.Conductor.RemoveCueSheet("chara_12");
      Y3.Sound.Conductor.RemoveCueSheet("chara_13");
      Y3.Sound.Conductor.RemoveCueSheet("chara_14");
      Y3.Sound.Conductor.RemoveCueSheet("chara_16");
      Y3.Sound.Conductor.RemoveCueSheet("chara_17");

      Y3.Sound.Conductor.AddCueSheet(Y3.Utils.PathUtil.ToPersistentDataPathDirectoryPath("snd/common_bgm.acb"), Y3.Utils.PathUtil.ToPersistentDataPathDirectoryPath("snd/common_bgm.awb"), "common_bgm");
      Y3.Sound.SoundUtil.AddDlSystemVoiceCueSheet();

      // Time scale and resource caches are reset, and the back key and modal sorting layer return
      // to their non-battle settings, undoing what the win screen's Awake changed.
      Time.timeScale = 1f;
      DamageCounter.Cleanup();
      ResourceController.ClearAll();
      SingletonMonoBehaviour<Y3.GameResourceManager>.Instance.CleanSDImages();
      SingletonMonoBehaviour<Y3.GameResourceManager>.Instance.UnloadAllAssetBundles();
      Resources.UnloadUnusedAssets();
      SingletonMonoBehaviour<BackKeyManager>.Instance.BlockBackKey = false;
      SingletonMonoBehaviour<ModalController>.Instance.IsCompleteBlockBackKeyNoChange = false;
      SingletonMonoBehaviour<ModalController>.Instance.SortingLayerMode = ModalController.SortingLayerModeType.Normal;
    }
  }
}
