/*
 * Drives a bar-style gauge: the fill image tweens to Value/MaxValue over 1.2 seconds and the
 * optional text shows "Value/MaxValue" in place of the base format. It refreshes on Start and
 * whenever the inherited Value setter runs.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 体力のバーゲージ
/// </summary>
public class BarGauge : BaseGauge
{
	/// <summary>バープログレスバー</summary>
	[SerializeField]
	private Image barProgress;

	/// <summary>増えていくバーの背景</summary>
	[SerializeField]
	private Image barBg;

	/// <summary>バー左右一辺の余白</summary>
	[SerializeField]
	private int rightMargin;

	/// <summary>
	/// Reads and writes the same static instance field as BaseGauge.Instance, so whichever accessor
	/// runs first decides which prefab is loaded, and the other accessor returns that object.
	/// </summary>
	public static new BaseGauge Instance
	{
		get
		{
			if (instance == null)
			{
				var res = Instantiate( Resources.Load(pathBarGauge)) as GameObject;
				instance = res.GetComponent<BaseGauge>();
			}

			return instance;
		}
	}
	private void Start()
	{
		FillProgress();
	}

	public override void FillProgress()
	{
		if (MaxValue <= 0) return;
		// Example: Value 3 and MaxValue 10 give a fill of 0.3 and the text "3/10". The guard above
		// skips everything when MaxValue is zero or negative, which avoids a division by zero.
		var progress = (float)Value / (float)MaxValue;

		// Fill 値アニメーション
		barProgress.DOFillAmount(progress, 1.2f).SetEase(Ease.OutCubic);

		if (text != null)
		{
            if (MaxValue < 1)
            {
                text.text = Value.ToString();
            }
            else
            {
                text.text = string.Format("{0}/{1}", this.Value, this.MaxValue);
            }                
		}
	}
}
