/*
 * Runs the card power-up result cutscene from the values in cpup, which must be assigned before
 * Start. Start loads the two character and two item sprites, or in debug mode only forces the good
 * result. Then ObjectInitializer shows the matching success effect and texts. Voice1On plays the
 * first voice and fires the animator's "end" trigger when it finishes, while Voice2On just plays
 * the second voice. A SuccesType of 0 means the normal result and 1 or more the good one.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;
using Y3;
using Y3.Sound;
using Y3.Data;

/// <summary>
/// カード強化完了演出
/// </summary>
public class CardPowerUpController : CutsceneControllrtBase {

	public CardPowerUpParameter cpup;

	//キャラ画像
	[SerializeField]
	private Image cookCharaImage;
	[SerializeField]
	private Image customerCharaImage;
	//アイテム画像
	[SerializeField]
	private Image noodleImage;
	[SerializeField]
	private Image noodleSourceImage;
	[SerializeField]
	private Text noodleNameText;


	//提供演出物
	[SerializeField]
	private GameObject[] successEffect;

	//料理のアニメーション
	[SerializeField]
	private Animator cookAnicon;
	[SerializeField]
	private Animator customerAnicon;

	//結果ボードアニメ
	[SerializeField]
	private Animator succesTextAnicon;

	//セリフテキスト
	[SerializeField]
	private Text character1Comment;
	[SerializeField]
	private Text character2Comment;

	public void NextAnimation()
	{
		// Unity's overloaded equality makes this true once the object is destroyed. A voice
		// callback that arrives after teardown therefore does nothing.
		if (this == null) {
			return;
		}
		if (GetComponent<Animator>() != null)
		{
			GetComponent<Animator>().SetTrigger("end");
		}
	}

	public void Voice1On()
	{
		if (cpup != null && !string.IsNullOrEmpty(cpup.character1VoiceId)) {
			// The cutscene moves to its end only after the first voice finishes, so a missing
			// voice id leaves the "end" trigger unset here.
			Conductor.PlayVOICE(cpup.character1VoiceId, (x) => {
				NextAnimation();
			});
		}
	}

	public void Voice2On()
	{
		if (!string.IsNullOrEmpty(cpup.character2VoiceId)) {
			Conductor.PlayVOICE(cpup.character2VoiceId);
		}
	}

	// Use this for initialization
	void Start()
	{
		if (debugFlag)
		{
			SetSampleDate();
		}
		else
		{
			cookCharaImage.sprite = GetSdCharaImage(cpup.SDcharacter1ID);
			customerCharaImage.sprite = GetSdCharaImage(cpup.SDcharacter2ID);
			noodleImage.sprite = GetItemImage(cpup.NoodleID);
			noodleSourceImage.sprite = GetItemImage(cpup.NoodleSourceID);
		}
		ObjectInitializer();
	}

	private void SetSampleDate()
	{
		cpup.SuccesType = 1;
	}

	private void ObjectInitializer()
	{
		// All effects are turned off first, then element 0 (normal) or element 1 (good) is turned
		// on, so at least two entries are needed. A negative type leaves them all off.
		foreach (var effect in successEffect)
		{
			effect.SetActive(false);
		}
		if (cpup.SuccesType == 0)
		{
			successEffect[0].SetActive(true);
		}
		else if (cpup.SuccesType >= 1)
		{
			successEffect[1].SetActive(true);
		}
		character1Comment.text = cpup.Character1Comment;
		character2Comment.text = cpup.Character2Comment;
		noodleNameText.text = cpup.NoodleName;
	}

	/// <summary>
	/// Uses the same split as ObjectInitializer: 0 plays "normal", and 1 or more plays "good".
	/// </summary>
	private void SuccesTextAnimationTriggerSetter()
	{
		if (cpup.SuccesType == 0)
		{
			succesTextAnicon.SetTrigger("normal");
		}
		else if (cpup.SuccesType >= 1)
		{
			succesTextAnicon.SetTrigger("good");
		}
	}

	private void CustomerAnimationBoolOnSetter(string param)
	{
		customerAnicon.SetBool(param, true);
	}

	private void CookAnimationBoolOnSetter(string param)
	{
		cookAnicon.SetBool(param, true);
	}

	private void CookAnimationBoolOffSetter(string param)
	{
		cookAnicon.SetBool(param, false);
	}
}

//ここに情報を入れる(SDはキャラ図鑑のをしようすること)
public class CardPowerUpParameter : MonoBehaviour
{
	public int SDcharacter1ID{ get; set;}
	public int SDcharacter2ID{ get; set;}
	public int NoodleID{ get; set;}
	public int  NoodleSourceID{ get; set;}
	public string NoodleName{ get; set;}
	public int SuccesType{get;set;}

	/// <summary>
	/// True maps to the good result (1) and false to normal (0).
	/// </summary>
	public void SetBigHit(bool bigHit)
	{
		SuccesType = bigHit ? 1 : 0;
	}

	private string character1Comment;
	public string Character1Comment
	{
		get { return character1Comment; }
		set { character1Comment = value; }
	}

	private string character2Comment;
	public string Character2Comment
	{
		get { return character2Comment; }
		set { character2Comment = value; }
	}

	public string character1VoiceId { get; set;}
	public string character2VoiceId { get; set;}

	private System.Action nextPageCallback;

	public System.Action NextPageCallback {
		get { return nextPageCallback; }
		set { nextPageCallback = value; }
	}
}
