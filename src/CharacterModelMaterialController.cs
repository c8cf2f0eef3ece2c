/*
 * Gives one character model its own editable materials and switches its eye and mouth expressions
 * by sliding texture offsets. Setup finds the skinned renderers under Body, Body/Eye and
 * Body/Mouth, clones their shared materials so later changes stay on this instance, and assigns
 * the UnlitRim or Masking shaders. It also puts UnlitRim on the shared materials of each mesh
 * whose name starts with "weapon". EyeSet and MouthSet turn an index into an offset written to
 * both the main texture and _MaskTex; Setup has to run first, since until then the eye and mouth
 * materials are null and the offsets are skipped.
 */
using System;
using UnityEngine;
using Y3;
using biscuit.Utils;
using UnityEngine.UI;
using biscuit;

/// <summary>
///マテリアルの色や模様をいじるＳクリプト
/// キャラクター召喚やシーン改変用
/// </summary>
public class CharacterModelMaterialController : MonoBehaviour
{
    //マテリアル適用先
    [HideInInspector]
    public SkinnedMeshRenderer mainSmr = null, eyeSmr = null, mouthSmr = null;

    //マテリアル
    private Material mainMat = null;
    /// <summary>
    /// Null until Setup clones the matching shared material, and stays null when the Eye or Mouth
    /// child is missing.
    /// </summary>
    private Material eyeMat = null;
    private Material mouthMat = null;

    /// <summary>
    /// Last index passed to EyeSet and MouthSet, stored even when no case matches and the texture
    /// is left as it was.
    /// </summary>
    public int eyeSet, mouthSet;

    public Material MainMat
    {
        //Cutsceneのために必要
        get { return mainMat; }
    }

    //マスキングテクスチャをUVアニメのように使用（テクスチャ上方向と左方向が増えていく配置推奨）

    //UVをみて表情を切り替える

    /** マテリアルと適用先を取得
     * 現状characterModel「Body」「Eye」「Mouth」上のSkinnedMeshRendererを取得
     * テクスチャ名を取得したい形に変更する場合はこの関数を編集する必要あり
     */
    public void Setup()
    {
        //全身
        mainSmr = transform.FindChild("Body").gameObject.GetComponent<SkinnedMeshRenderer>();
        if (mainSmr == null) Debug.LogWarning("Body NotFound.");

        Transform Eye = transform.FindChild("Body/Eye");
        if (Eye != null)
        {
            eyeSmr = Eye.gameObject.GetComponent<SkinnedMeshRenderer>();
        }
        else
        {
            Debug.LogWarning("Eye NotFound.");
        }

        Transform Mouth = transform.FindChild("Body/Mouth");
        if (Mouth != null)
        {
            mouthSmr = Mouth.gameObject.GetComponent<SkinnedMeshRenderer>();
        }
        else
        {
            Debug.LogWarning("Mouth NotFound.");
        }

        // Cloning the shared material and assigning the copy means the shader swap and later
        // property changes affect only this model, not other renderers using the same asset.
        mainMat = Instantiate(mainSmr.sharedMaterial);
        mainSmr.material = mainMat;
        // シェーダー設定
        mainMat.shader = Shader.Find("Custom/UnlitRim");

        if (eyeSmr != null)
        {
            eyeMat = Instantiate(eyeSmr.sharedMaterial);
            eyeSmr.material = eyeMat;
            // シェーダー設定
            eyeMat.shader = Shader.Find("Custom/Masking");
        }
        if (mouthSmr != null)
        {
            mouthMat = Instantiate(mouthSmr.sharedMaterial);
            mouthSmr.material = mouthMat;
            // シェーダー設定
            mouthMat.shader = Shader.Find("Custom/Masking");
        }

        //武器
        GameObject rootWeapon = transform.FindChild("root").gameObject;
        SetWeaponShader(rootWeapon);
        SetWeaponShader(gameObject);

    }
    //武器のシェーダ適用
    private void SetWeaponShader(GameObject parent)
    {
        if (parent != null)
        {
            // 武器以下の全ての要素を取得
            MeshRenderer[] allObj = parent.GetComponentsInChildren<MeshRenderer>();
            foreach (MeshRenderer m in allObj)
            {
                // Only renderers whose GameObject name starts with "weapon" are changed, and their
                // shared material is edited directly, so the new shader reaches every renderer
                // sharing that asset.
                if (m.name.StartsWith("weapon"))
                {
                    // 名前検査
                    Debug.Log(m.name);
                    // シェーダー設定
                    m.sharedMaterial.shader = Shader.Find("Custom/UnlitRim");
                }
            }
            // 全ての要素を取得
            SkinnedMeshRenderer[] allObj2 = parent.GetComponentsInChildren<SkinnedMeshRenderer>();
            // A second pass is needed because GetComponentsInChildren<MeshRenderer> does not
            // return SkinnedMeshRenderer components.
            foreach (SkinnedMeshRenderer m in allObj2)
            {
                if (m.name.StartsWith("weapon"))
                {
                    // 名前検査
                    Debug.Log(m.name);
                    // シェーダー設定
                    m.sharedMaterial.shader = Shader.Find("Custom/UnlitRim");
                }
            }
        }
    }

    //=====================
    //見た目切り替え処理
    //=====================
    #region 見た目切り替え処理

    private void EyeUvSetter(float uvx, float uvy)
    {
        if (eyeMat != null)
        {
            // マテリアル設定
            eyeMat.mainTextureOffset = new Vector2(uvx, uvy);

            // The mask texture is shifted by the same amount as the main texture so both stay on
            // the same cell.
            eyeMat.SetTextureOffset("_MaskTex", new Vector2(uvx, uvy));
        }
    }

    public void EyeSet(int i)
    {
        eyeSet = i;

        switch (eyeSet)
        {
            // Cells sit on a quarter-texture grid: x steps of 0.25 pick the column and y steps of
            // -0.25 move down a row, so index 5 gives (0.25, -0.25), the second cell of the second
            // row; indices outside 0 to 9 leave the offset unchanged.
            case 0: EyeUvSetter(0, 0); break;
            case 1: EyeUvSetter(0.25F, 0); break;
            case 2: EyeUvSetter(0.5F, 0); break;
            case 3: EyeUvSetter(0.75F, 0); break;
            case 4: EyeUvSetter(0, -0.25F); break;
            case 5: EyeUvSetter(0.25F, -0.25F); break;
            case 6: EyeUvSetter(0.5F, -0.25F); break;
            case 7: EyeUvSetter(0.75F, -0.25F); break;
            case 8: EyeUvSetter(0.5F, -0.5F); break;
            case 9: EyeUvSetter(0.75F, -0.5F); break;
        }
    }

    private void MouthUvSetter(float uvx, float uvy)
    {
        if (mouthMat)
        {
            // マテリアル設定
            mouthMat.mainTextureOffset = new Vector2(uvx, uvy);

            mouthMat.SetTextureOffset("_MaskTex", new Vector2(uvx, uvy));
        }
    }

    public void MouthSet(int i)
    {
        mouthSet = i;

        switch (mouthSet)
        {
            // The mouth grid has columns 0.25 wide but rows only 0.125 tall, so index 7 gives (0,
            // -0.375), the first cell of the fourth row; other indices leave the offset unchanged.
            case 0: MouthUvSetter(0, 0); break;
            case 1: MouthUvSetter(0.25F, 0); break;
            case 2: MouthUvSetter(0.0F, -0.125F); break;
            case 3: MouthUvSetter(0.25F, -0.125F); break;
            case 4: MouthUvSetter(0.0F, -0.25F); break;
            case 5: MouthUvSetter(0.25F, -0.25F); break;
            case 6: MouthUvSetter(0.5F, -0.25F); break;
            case 7: MouthUvSetter(0.0F, -0.375F); break;
            case 8: MouthUvSetter(0.25F, -0.375F); break;
            case 9: MouthUvSetter(0.5F, -0.375F); break;
        }
    }
    #endregion
}
