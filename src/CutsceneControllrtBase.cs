/*
 * Base for cutscene scenes, adding helpers on top of SceneRootController. CharacterModelLoad
 * spawns a character prefab under a given transform, resets its local pose, scales it and attaches
 * a CharacterModelMaterialController that it sets up. The animator helpers then act on that model,
 * so a load has to come first. Other helpers load sprites, append list contents, set material
 * floats and fire the next-page callback.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Y3;
using Y3.Scene;
using Y3.Utils;
using biscuit.Utils;

/// <summary>
///カットシーンベースとなるスクリプト
/// キャラクター召喚やシーン改変用
/// </summary>

public class CutsceneControllrtBase : SceneRootController {

    protected readonly bool debugFlag = false;
    protected readonly bool forceSkipFlag = false;
    protected GameObject characterModel;
    protected Animator characterModelAnicon;
    public long CharacterID = 0; //最終召喚キャラ

    Action nextPageCallback;

    public Action NextPageCallback
    {
        get { return nextPageCallback; }
        set { nextPageCallback = value; }
    }


    /// <summary>
    /// キャラクター召喚
    /// </summary>
    /// <param name="modelPos">パーツの親になるTransform</param>
    /// <param name="scalefactor">スケール</param>
    /// <param name="charaid">キャラクターID</param>
    protected void CharacterModelLoad(Transform modelPos, float scalefactor, long charaid)
    {
        // An ID of 0 loads nothing, leaving characterModel and its Animator as they were.
        if (charaid != 0)
        {
            characterModel = (GameObject)Instantiate(GameResourceManager.Instance.GetCharacterModel(charaid));
            characterModelAnicon = characterModel.GetComponent<Animator>();
            // Position and rotation are zeroed after parenting so the model sits exactly on
            // modelPos; scalefactor applies to all three axes, so 0.5 halves the model.
            characterModel.transform.parent = modelPos;
            characterModel.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
            characterModel.transform.localRotation = Quaternion.Euler(new Vector3(0.0f,0.0f,0.0f));
            characterModel.transform.localScale = new Vector3(scalefactor, scalefactor, scalefactor);

            CharacterModelMaterialController c = characterModel.AddComponent<CharacterModelMaterialController>();
            if (c != null)
            {
                // Setup clones the model's materials and assigns its shaders, so the loaded model
                // is ready for expression and material changes.
                c.Setup();
            }
        }
    }

    //カード召喚
    protected Sprite CardImageLoad()
    {
        Sprite cardImage = Resources.Load<Sprite>("Effects/Textures/Samples/sr_0006_us");
        return cardImage;
    }

    protected Sprite SampleCardImageLoad(int num)
    {
        Sprite sampleImage = Resources.Load<Sprite>("Effects/Textures/SampleMaterials/sampleCard_" + num);
        return sampleImage;
    }

    //SDキャラ画像召喚
    protected Sprite GetSdCharaImage(long sdcharaid)
    {

        return GameResourceManager.Instance.GetSDCharacterImage(sdcharaid);
    }

    //アイテム画像召喚
    protected Sprite GetItemImage(long id)
    {

        return ResourceUtil.GetItemSprite(id);
    }


    //===============================
    //アニメーション切り替え処理
    //===============================
    #region アニメーション切り替え処理

    //AnimatorのTriggerを"st"の名称のものにする
    public void CharacterModelAnimatorTrigger(string st)
    {
        // Acts on the Animator taken from the last model loaded by CharacterModelLoad.
        characterModelAnicon.SetTrigger(st);
    }

    //Animatorの"st"の名称のBoolをtrueにする
    public void CharacterModelAnimatorBoolOn(string st)
    {
        characterModelAnicon.SetBool(st, true);
    }

    //Animatorの"st"の名称のBoolをfalseにする
    public void CharacterModelAnimatorBoolOff(string st)
    {
        characterModelAnicon.SetBool(st, false);
    }

    //次のアニメーションをスタート
    protected void NextAnimationAtTrigger(Animator anicon, string aniconparam)
    {
        anicon.SetTrigger(aniconparam);
    }
    #endregion

    //===============================
    //リスト、配列操作
    //===============================
    #region リスト、配列操作
    //空リストに中身をコピー
    protected void AddList(List<int> emptylist, List<int> paramlist)
    {
        // Appends rather than replaces: items already in emptylist are kept and paramlist's items
        // follow in order.
        for (int i = 0; i < paramlist.Count; i++)
        {
            emptylist.Add(paramlist[i]);
        }
    }

    //空リストに中身をコピー
    protected void AddGameobjectList(List<GameObject> emptylist, List<GameObject> paramlist)
    {
        // A null source list adds nothing.
        if (paramlist != null)
        {
            for (int i = 0; i < paramlist.Count; i++)
            {
                emptylist.Add(paramlist[i]);
            }
        }
    }
    #endregion

    //マテリアルセッター
    protected void CharacterModelMaterialSetter(Material mat, string paramName, float num)
    {
        mat.SetFloat(paramName, num);
    }

    /// <summary> 次ページへ進む </summary> 
    public void NextPage()
    {
        // Does nothing when no callback has been assigned.
        if (NextPageCallback != null)
        {
            NextPageCallback();
        }
    }
}
