/*
 * Switches the eye and mouth expressions of one skinned mesh by moving texture offsets. The first
 * material is used for the eyes and the second for the mouth. Start clones both materials, and the
 * setters then write offsets through the renderer's material list. Each pattern setter records the
 * requested index but handles only 0 and 1; other indices are stored and move nothing.
 */
using UnityEngine;

public class GyukiController : MonoBehaviour {
	[SerializeField]
	private SkinnedMeshRenderer gyukiSmr;

	  private Material mouthMaterial;
    private Material eyeMaterial;

    // 目口パターン保持
    public int gyukiEyeSet = 0;
    public int gyukiMouthSet = 0;

    // Use this for initialization
    void Start () {
        eyeMaterial = Instantiate(gyukiSmr.materials[0]);
        gyukiSmr.materials[0] = eyeMaterial;
        mouthMaterial = Instantiate(gyukiSmr.materials[1]);
        gyukiSmr.materials[1] = mouthMaterial;
    }

    // 口のUVセッター
    void GyukiMouthUvSetter(float uvx, float uvy)
    {
        gyukiSmr.materials[1].mainTextureOffset = new Vector2(uvx, uvy);
    }

    // 口パターン変更
    public void GyukiMouthSet(int i)
    {
        gyukiMouthSet = i;
        switch (gyukiMouthSet)
        {
            case 0:
                GyukiMouthUvSetter(0f, 0);
                break;
            case 1:
                GyukiMouthUvSetter(0.3f, 0);
                break;
        }
    }

    // 目のUVセッター
    void GyukiEyeUvSetter(float uvx, float uvy)
    {
        gyukiSmr.materials[0].mainTextureOffset = new Vector2(uvx, uvy);
    }

    // 目パターン変更
    public void GyukiEyeSet(int i)
    {
        gyukiEyeSet = i;
        // Eye index 1 shifts x by 0.26 and mouth index 1 shifts it by 0.3; index 0 returns either
        // one to (0, 0).
        switch (gyukiEyeSet)
        {
            case 0:
                GyukiEyeUvSetter(0f, 0);
                break;
            case 1:
                GyukiEyeUvSetter(0.26f, 0);
                break;
        }
    }
}
