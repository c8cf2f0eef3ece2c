/*
 * Gives one character model its own copies of its body, eye and mouth materials, then switches eye
 * and mouth expressions by shifting texture offsets on those copies. Setup must run first. It
 * clones each shared material and assigns the clone back, so later offset changes touch only this
 * model. The eye and mouth renderers may be left empty, but the main one may not.
 */
using UnityEngine;

// ガチャ用キャラモデルマテリアル制御
public class GachaCharacterModelMaterialController : MonoBehaviour
{
	[SerializeField]
	public SkinnedMeshRenderer mainSmr;
	[SerializeField]
	public SkinnedMeshRenderer eyeSmr;
	[SerializeField] 
	public SkinnedMeshRenderer mouthSmr;
	/// <summary>
	/// Stores the last index requested, even when no case matches it and the offset stays
	/// unchanged.
	/// </summary>
	public int eyeSet = 0;
	public int mouthSet = 0;

	Material mainMat;
	public Material MainMat
	{
		get { return mainMat;}
	}
	Material eyeMat;
	Material mouthMat;

	public void Setup()
	{
		mainMat = Instantiate(mainSmr.sharedMaterial);
		mainSmr.material = mainMat;

		if(eyeSmr != null)
		{
			eyeMat = Instantiate(eyeSmr.sharedMaterial);
			eyeSmr.material = eyeMat;
		}

		if(mouthSmr != null)
		{
			mouthMat = Instantiate(mouthSmr.sharedMaterial);
			mouthSmr.material = mouthMat;
		}
	}

	void EyeUvSetter(float uvx, float uvy)
	{
		if(eyeMat != null)
		{
			eyeMat.mainTextureOffset = new Vector2(uvx,uvy);
		}
	}
	
	public void EyeSet(int i)
	{
		eyeSet = i;
		// Offsets step 0.25 in both x and y, so index 5 gives (0.25, -0.25): the second column,
		// one step down. Before Setup, the setter does nothing.
		switch (eyeSet)
		{
		case 0:
			EyeUvSetter(0f,0);
			break;
		case 1:
			EyeUvSetter(0.25f,0);
			break;
		case 2:
			EyeUvSetter(0.5f, 0);
			break;
		case 3:
			EyeUvSetter(0.75f, 0);
			break;
		case 4:
			EyeUvSetter(0, -0.25f);
			break;
		case 5:
			EyeUvSetter(0.25f, -0.25f);
			break;
		case 6:
			EyeUvSetter(0.5f, -0.25f);
			break;
		case 7:
			EyeUvSetter(0.75f, -0.25f);
			break;
		case 8:
			EyeUvSetter(0.5f, -0.5f);
			break;
		case 9:
			EyeUvSetter(0.75f, -0.5f);
			break;
		}
	}

	void MouthUvSetter(float uvx, float uvy)
	{
		// Unity's bool conversion of the material does the same job here as the null check in
		// EyeUvSetter.
		if(mouthMat)
		{
			mouthMat.mainTextureOffset = new Vector2(uvx,uvy);
		}
	}

	public void MouthSet(int i)
	{
		mouthSet = i;
		// Mouth rows step 0.125, half the eye step, so index 8 gives (0.25, -0.375).
		switch (mouthSet)
		{
		case 0:
			MouthUvSetter(0, 0);
			break;
		case 1:
			MouthUvSetter(0.25f, 0);
			break;
		case 2:
			MouthUvSetter(0, -0.125f);
			break;
		case 3:
			MouthUvSetter(0.25f, -0.125f);
			break;
		case 4:
			MouthUvSetter(0, -0.25f);
			break;
		case 5:
			MouthUvSetter(0.25f, -0.25f);
			break;
		case 6:
			MouthUvSetter(0.5f, -0.25f);
			break;
		case 7:
			MouthUvSetter(0, -0.375f);
			break;
		case 8:
			MouthUvSetter(0.25f, -0.375f);
			break;
		case 9:
			MouthUvSetter(0.5f, -0.375f);
			break;
		}
	}
}
