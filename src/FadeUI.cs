/*
 * Redraws a cutout mask: Range stores the value, passes it to the material's _Range, blits texture
 * into rt, then refreshes the sibling Mask.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Mask))]
[RequireComponent(typeof(RawImage))]
public class FadeUI : MonoBehaviour, IFade
{
	[SerializeField][Range(0f, 1f)]
	float cutoutRange;
	// フェードインアウトのシェーダー
	[SerializeField]
	Material mat;
	// 描画先のRenderTexture
	[SerializeField]
	RenderTexture rt;
	// 描画元のテクスチャ
	[SerializeField]
	Texture texture;

	public float Range
	{
		get
		{
			return this.cutoutRange;
		}
		set
		{
			this.cutoutRange = value;
			this.UpdateMaskCutout(this.cutoutRange);
		}
	}

	void UpdateMaskCutout(float range)
	{
		mat.SetFloat("_Range", range);
		Graphics.Blit(texture, rt, mat);

		// The Mask is toggled off and on after every blit so that it is rebuilt.
		Mask mask = GetComponent<Mask>();
		mask.enabled = false;
		mask.enabled = true;
	}
}
