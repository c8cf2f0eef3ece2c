/*
 * Stores an integer value and maximum and writes the value into an optional text through a
 * serialized format string. Setting Value calls the virtual FillProgress at once, so subclasses
 * redraw on every change. Setting MaxValue does not redraw, so assign MaxValue before Value. A
 * single static instance is created lazily from a prefab under Resources.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ゲージの表示制御
/// </summary>
public class BaseGauge : MonoBehaviour
{
	/// <summary>スライダーゲージのパス</summary>
	public const string pathSimpleGauge = "Layouts/Prefabs/BarGauge/SimpleGauge";

	/// <summary>バーゲージのパス</summary>
	public const string pathBarGauge = "Layouts/Prefabs/BarGauge/BarGauge";

	/// <summary>数値の表示フォーマット</summary>
	[SerializeField]
	private string textFormat;

	/// <summary> 数値表示テキスト</summary>
	[SerializeField]
	protected Text text;

	[SerializeField]
	private int maxValue = 10;

	[SerializeField]
	private int value;

	/// <summary>
	/// Shared by this class and the subclass Instance accessors, so only one gauge of either kind
	/// is created through them.
	/// </summary>
	protected static BaseGauge instance;

	public static BaseGauge Instance
	{
		get
		{
			if (instance == null)
			{
				//プレファブから生成
				var res = Instantiate(Resources.Load(pathSimpleGauge)) as GameObject;
				instance = res.GetComponent<BaseGauge>();
			}

			return instance;
		}
	}

	private void Start()
	{
		//初回値セット
		this.FillProgress();
	}

	/// <summary>ゲージの値</summary>
	public int Value
	{
		set
		{
			this.value =value;
			FillProgress();
		}
		get { return this.value;}
	}

	/// <summary>ゲージの最大値</summary>
	public int MaxValue
	{
		set { maxValue = value; }
		get { return this.maxValue; }
	}

	/// <summary>外部から呼んでスタミナの値を更新する</summary>
	public virtual void FillProgress()
	{
		if (text != null)
		{
			// Example: with textFormat "{0} pt" and value 7, the text reads "7 pt". MaxValue plays
			// no part here.
			text.text = string.Format(textFormat, value);
		}
	}

}
