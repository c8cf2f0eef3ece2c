/*
 * Runs the battle-win scene. It reads character ids from a BattleWinAnimationParameter, loads a
 * model under the matching root for each nonzero id, and drives all the loaded animators together
 * through shared bool and trigger setters. Start fills the ids from the inspector array in debug
 * mode, points the canvas at the main camera, moves the character cameras back according to screen
 * aspect, and sets "run" on every model. EndAnimation fires "end" on the scene's own animator.
 */
using System;
using System.Collections.Generic;
using UnityEngine;



public class BattleWinAnimationController : CutsceneControllrtBase
{
    [SerializeField]
    GameObject[] charaModelRoot;

    [SerializeField]
    Camera maincamera; // メインカメラ

    [SerializeField]
    Canvas maincanvas; //メインキャンパス

    [SerializeField]
    Camera mainCharacterCamera; //キャラカメラ

    [SerializeField]
    Camera subCharacterCamera;//サブキャラカメラ
    
    [SerializeField]
    int[] characterids;

    /// <summary>
    /// Defaults to a parameter set whose ids are all zero, so if Setup is not called every model
    /// root is hidden.
    /// </summary>
    private BattleWinAnimationParameter bap = new BattleWinAnimationParameter();

    //キャラモデルコンテナ
    GameObject[] characterModels;

    Animator thisAnicon;//アニメーター

	// キャラクターモデルローを入れるリスト
	private List<Animator> charactersModelAnimator = new List<Animator>();

    public void Setup(BattleWinAnimationParameter bap)
    {
        // Must be called before Start, because Start reads these ids to load models.
        this.bap = bap;
    }

    // Use this for initialization
    void Start()
    {
        if (debugFlag)
        {
            // Debug mode overwrites the ids index by index with the inspector list, so
            // characterids needs at least as many entries as the id array.
            for (int i = 0; i < bap.CharactersIDArray.Length; i++)
            {
                bap.CharactersIDArray[i] = characterids[i];
            }
        }

        Initialize();
        ObjectInitializer();
    }

    //初期設定
    void Initialize()
    {
        thisAnicon = this.GetComponent<Animator>();
        characterModels = new GameObject[4];
        maincanvas.worldCamera = maincamera;        //キャラクター可視デフォルトセット
        SetCharacterCameraWide();
    }

    void SetCharacterCameraWide()
    {
        float screenRatio = (float)Screen.height/(float)Screen.width;
        screenRatio = Mathf.Clamp(screenRatio, 0.5625f, 0.75f); //以下は物理的に変更される 以上は左右調整
        // Distance scales with the clamped height-to-width ratio: a ratio of 0.5625 gives z values
        // of -2.6 and -3.46, while 0.75 multiplies both by about 1.333, giving about -3.467 and
        // -4.613.
        mainCharacterCamera.transform.localPosition = new Vector3(mainCharacterCamera.transform.localPosition.x, mainCharacterCamera.transform.localPosition.y, screenRatio / 0.5625f * -2.6f);
        subCharacterCamera.transform.localPosition = new Vector3(subCharacterCamera.transform.localPosition.x, subCharacterCamera.transform.localPosition.y, screenRatio / 0.5625f * -3.46f);
    }

    //オブジェクト初期化
    void ObjectInitializer()
    {
        CharacterModelSetter();
        CharactersMotionBoolSetter(charactersModelAnimator, "run", true);
    }

    void CharacterPositionSetter()
    {
        // An empty slot 4 moves root 0. An empty slot 1 moves root 2; otherwise an empty slot 2
        // moves root 1. If both 1 and 2 are empty, root 3 moves as well.
        if (bap.CharactersIDArray[4] == 0)
        {
            charaModelRoot[0].transform.localPosition = new Vector3(0.1f, 0, 0.2f);
        }
        if (bap.CharactersIDArray[1] == 0)
        {
            charaModelRoot[2].transform.localPosition = new Vector3(0.2f, 0, 1.2f);
        }
        else if (bap.CharactersIDArray[2] == 0)
        {
            charaModelRoot[1].transform.localPosition = new Vector3(0.137f, 0, 1.2f);
        }
        if (bap.CharactersIDArray[1] == 0 && bap.CharactersIDArray[2] == 0)
        {
            charaModelRoot[3].transform.localPosition = new Vector3(0.3f, 0, 0f);
        }

    }

    void CharacterModelSetter()
    {
        // Animators are added only for loaded models, so positions in the list do not match slot
        // indices; for example, ids {3,0,5,0,0} give two animators, for roots 0 and 2.
        for (int i = 0; i < bap.CharactersIDArray.Length; i++)
        {
            if (bap.CharactersIDArray[i] != 0)
            {
                // charac.id登録
                CharacterModelLoad(charaModelRoot[i].transform, 1.0f, bap.CharactersIDArray[i]);
                //  characterのanimを登録
                charactersModelAnimator.Add(characterModel.GetComponent<Animator>());
            }
            else
            {
                // Hides empty slots so that nothing shows at that root.
                charaModelRoot[i].SetActive(false);
            }
        }
    }

    //キャラモーションパラメータオン
    void CharaMotionBoolOnSetter(string aniconparam)
    {
        // Applies the change to every loaded character model at once.
        CharactersMotionBoolSetter(charactersModelAnimator, aniconparam, true);
    }

    //キャラモーションパラメータオフ
    void CharacMotionBoolOffSetter(string aniconparam)
    {
        CharactersMotionBoolSetter(charactersModelAnimator, aniconparam, false);
    }

    //キャラモーショントリガー
    void charaMotionTriggerSetter(string aniconparam)
    {
        CharactersMotionTriggerSetter(charactersModelAnimator, aniconparam);
    }

    //キャラモーションパラメータ
    private void CharactersMotionBoolSetter(List<Animator> charasAnicon, string boolparam, bool bo)
    {
        // The loop bound comes from charactersModelAnimator, which is also the list every caller
        // here passes in.
        for(int i = 0; i<charactersModelAnimator.Count; i++)
        {
            charasAnicon[i].SetBool(boolparam, bo);
        }
        return;
    }
    
    //キャラモーショントリガー
    private void CharactersMotionTriggerSetter(List<Animator> charasAnicon, string triggerparam)
    {
        for (int i = 0; i < charactersModelAnimator.Count; i++)
        {
            charasAnicon[i].SetTrigger(triggerparam);
        }
        return;
    }

    // アニメーションの終了
    public void EndAnimation()
    {
        thisAnicon.SetTrigger("end");
    }
}

/// <summary>
/// A zero id in CharactersIDArray marks an empty slot, which is hidden instead of loaded.
/// </summary>
[System.Serializable]
public class BattleWinAnimationParameter
{
    //キャラID
    //キャラ0 が左上、その順で後は下へ
    public int[] CharactersIDArray = new int[5];

    public long MvpCharacterCardImageID { get; set; }

    public long MvpCharacterPairCardImageID { get; set; }

}
