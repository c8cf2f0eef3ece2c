/*
 * Loads a character model under charaModelRoot at start and passes eye and mouth pattern indices
 * to that model's material controller. SelfDestroyer runs the stored callback and then destroys
 * the cutscene object.
 */
using System;
using UnityEngine;

public class SkillCutsceneController : CutsceneControllrtBase
{
    private CharacterModelMaterialController cmf;
    [SerializeField]
    private Transform charaModelRoot;
    private Action callback;

    public void SetCallback ( Action func )
    {
        callback = func;
    }

    void Start ()
    {
        // キャラモデルロードセットアップ
        CharacterModelLoad (charaModelRoot, 1f, CharacterID);
        cmf = characterModel.GetComponent<CharacterModelMaterialController>();
    }

    void SelfDestroyer ()
    {
        // With debugFlag set, nothing happens: the callback is not run and the object stays.
        if (debugFlag)
            return;

        if (callback != null)
        {
            callback ();
        }
        Destroy (gameObject);
    }
        // 目パタ変更
        void EyePatternChange(int i){
            cmf.EyeSet(i);
        }

        // 口パタ変更
        void MouthPatternChange(int i){
            cmf.MouthSet(i);
        }
}
