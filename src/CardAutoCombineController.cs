/*
 * Plays a card awakening result screen for one card at a time. SetData keeps only the composition
 * results whose potential rose, and Appear spawns the effect prefab when any remain. Start turns
 * each before/after pair into a CardAutoCombineParameter, and Setup fills the UI for the card at
 * index count. The NextPageCallback set in Awake either moves on through Replay or first shows a
 * reward popup. Replay steps count, replays the animator and calls Dismiss after the last card.
 * The static animationData must be set by SetData before Appear, because Start reads it when the
 * prefab starts.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using DG.Tweening;
using Y3;
using System.Linq;
using Y3.Data;
using Y3.Sound;

public class CardAutoCombineController : CutsceneControllrtBase
{
	[Header("レアリティ")]
	[SerializeField]
	private int rareRank;

	[SerializeField]
	[Header("覚醒値")]
	private int awakePoint;
	[Header("覚醒アップ値")]
	[SerializeField]
	private int awakePlusPoint;

	[Header("攻撃力")]
	[SerializeField]
	private int atkPoint;
	[Header("攻撃アップ値")]
	[SerializeField]
	private int atkPlusPoint;

	[Header("HP値")]
	[SerializeField]
	private int hpPoint;
	[Header("HPアップ値")]
	[SerializeField]
	private int hpPlusPoint;

	[Header("SP値")]
	[SerializeField]
	private int spPoint;
	[Header("SPアップ値")]
	[SerializeField]
	private int spPlusPoint;

	[SerializeField]
	[Header("アビリティ値")]
	private int abillityPoint;
	[Header("アビリティアップ値")]
	[SerializeField]
	private int abillityPlusPoint;

	[SerializeField]
	[Header("各精霊の獲得個数")]
	private List<int> getElementCount;

	[SerializeField]
	private Image cardImage;
	[SerializeField]
	private Image effectCardImage;
	[SerializeField]
	private Image icon;

	[SerializeField]
	private GameObject awakeText;
	[SerializeField]
	private GameObject awakePlusText;

	[SerializeField]
	private GameObject atkText;
	[SerializeField]
	private GameObject atkTextDeactive;
	[SerializeField]
	private GameObject atkPlusText;

	[SerializeField]
	private GameObject hpText;
	[SerializeField]
	private GameObject hpTextDeactive;
	[SerializeField]
	private GameObject hpPlusText;

	[SerializeField]
	private GameObject spText;
	[SerializeField]
	private GameObject spTextDeactive;
	[SerializeField]
	private GameObject spPlusText;

	[SerializeField]
	private GameObject abillityText;
	[SerializeField]
	private GameObject abillityTextDeactive;
	[SerializeField]
	private GameObject abillityPlusText;

	[SerializeField]
	private GameObject ATKPlusObject;
	[SerializeField]
	private GameObject HPPlusObject;
	[SerializeField]
	private GameObject SPPlusObject;
	[SerializeField]
	private GameObject AbillityPlusObject;

	[SerializeField]
	private GameObject[] getElementIconRoot;
	[SerializeField]
	private GameObject getElementTag;

	[SerializeField]
	private Animator energyEffectAnicon;

	[SerializeField]
	private GameObject[] charaBackFlower;
	[SerializeField]
	private GameObject[] kakuseiBurst;

	[SerializeField]
	private Image bg;

	/// <summary>
	/// Parameters of the card now on screen; Setup sets it and every setter below reads it.
	/// </summary>
	private CardAutoCombineParameter ccp;
	/// <summary>
	/// Single live instance; Appear creates it only while this is null, and Dismiss clears it so
	/// another can be made.
	/// </summary>
	private static CardAutoCombineController combineAnimation;
	private static List<CompositionCardData> animationData;

	private List<CardAutoCombineParameter> cardParams;
	/// <summary>
	/// Index into cardParams and animationData of the card being shown; it starts at 0 and only
	/// Replay raises it.
	/// </summary>
	private int count;

	void Awake()
	{
		// One modal is built here and reused for every card that earns a reward.
		var modal = new ModalObject("Layouts/Prefabs/Modal/PotentialRewardDialog");
		// Set while the reward popup is open, so further page-advance calls do nothing until its
		// OnSuccess runs Replay.
		var isDialogOpen = false;
		NextPageCallback += () => {
			if (isDialogOpen) {
				return;
			}
			var before = animationData[count].before;
			var after = animationData[count].after;
			int border = after.MasterData().potential_gift_border;
			// A gift is due only when potential crosses the border in this step, and only if a
			// gift id is set. Example: before 4, after 6, border 5 gives the popup; with border 7,
			// or before already at 5, it goes straight to Replay.
			bool isGift = before.potential < border && after.potential >= border && after.MasterData().potential_gift_id > 0;
			if (!isGift) {
				Replay();
			}
			else
			{
				isDialogOpen = true;
				modal
					.OnInit((component, OnSuccess, OnFailure) =>
					{
						var dialog = component ["base"].FetchComponent<PotentialRewardDialog>();
						dialog.SetData(after);
						// Moves the dialog's canvas to the UIFront sorting layer.
						dialog.transform.root.GetComponentInChildren<Canvas>().sortingLayerName = Y3.Data.SortingLayerName.UIFront;
						component ["title"].FetchComponent<Text>().text = "一定覚醒値報酬 獲得";
					})
					.OnSuccess((component) =>
					{
						isDialogOpen = false;
						Replay();
					})
					.ShowPopup();
			}
		};
	}

	private void Replay()
	{
		Debug.Log(string.Format("replay:{0}", count + 1));
		// Pre-increment: with 3 cards, the first two calls show cards 1 and 2, and the third makes
		// count 3 and dismisses.
		if (++count < cardParams.Count)
		{
			// The animator is restarted with the "replay" trigger before Setup refills the UI with
			// the next card's values.
			GetComponent<Animator>().SetTrigger("replay");
			Setup(count);
		}
		else
		{
			Dismiss();
		}
	}


	void Start()
	{
		if (!debugFlag)
		{
			cardParams = GetCombineData();
			// Outside debug mode the prefab's own camera is turned off, and every root canvas
			// renders through the scene's main camera instead.
			GetComponentInChildren<Camera>().gameObject.SetActive(false);
			Canvas[] canvases = GetComponentsInChildren<Canvas>();
			foreach(var canvase in canvases)
			{
				canvase.rootCanvas.worldCamera = Camera.main;
			}
		}
		Setup(count);
	}

	/// <summary>
	/// Builds one parameter set per entry of animationData, in the same order, so count indexes
	/// both lists alike.
	/// </summary>
	private List<CardAutoCombineParameter> GetCombineData()
	{
		var combineList = new List<CardAutoCombineParameter>();
		foreach (var data in animationData)
		{
			var c = new CardAutoCombineParameter();
			c.AwakePoint = data.after.potential;
			// SetData keeps only entries whose potential rose, so this gain is at least 1 here.
			var awakePlus = data.after.potential - data.before.potential;
			var master = data.after.MasterData();
			c.AwakePlusPoint=awakePlus;
			c.HpPoint = data.after.hit_point;
			// Each point field takes the after value and each plus field the difference. Example:
			// attack 1200 to 1350 gives AtkPoint 1350 and AtkPlusPoint 150.
			c.HpPlusPoint = data.after.hit_point - data.before.hit_point;
			c.AtkPoint = data.after.attack;
			c.AtkPlusPoint = data.after.attack - data.before.attack;
			c.SpPoint = data.after.support_point;
			c.SpPlusPoint = data.after.support_point - data.before.support_point;
			c.AbillityPoint = data.after.support_skill_level;
			c.AbillityPlusPoint = data.after.support_skill_level - data.before.support_skill_level;
			c.CardImageID = master.image_id;
			// The awakening gain is passed on as the quantity of every accessory reward.
			c.ElementData = GetAccessoryData(data.after,awakePlus);
			// The rank counts from 1 (N), as the arrays and art it picks do.
			c.RareRank = master.IndexRarity() + 1;
			Debug.Log(c.ToString());
			combineList.Add(c);
		}
		return combineList;
	}

	/// <summary>
	/// Reads reward accessory ids for indices 0 to evolution_level - 2 and stops at the first -1.
	/// Example: evolution level 3 reads indices 0 and 1, and level 1 or below yields an empty list.
	/// Every entry gets the same quantity.
	/// </summary>
	private List<CombineElementData> GetAccessoryData(CardData card, int quantity)
	{
		List<CombineElementData> accessoryData = new List<CombineElementData>();
		var evo_data = card.evolution_level;
		for (int i = 0; i < evo_data - 1; i++)
		{
			var a_id =  card.MasterData().GetEvolutionRewardAccessoryId(i);
			if (a_id == -1)
			{
				break;
			}
			var ad = new CombineElementData();
			ad.master_id = a_id;
			ad.quantity = quantity;
			accessoryData.Add(ad);
		}
		return accessoryData;
	}

	/// <summary>
	/// Builds a single parameter set from the inspector fields. Base plus gain is stored as the
	/// point value, so the fields mean the same as in GetCombineData. Element entries get only a
	/// quantity, with master_id left at 0.
	/// </summary>
	private List<CardAutoCombineParameter> GetDebugData()
	{
		var c = new CardAutoCombineParameter();
		c.RareRank = rareRank;
		c.AwakePoint = awakePoint + awakePlusPoint;
		c.AwakePlusPoint = awakePlusPoint;
		c.AtkPoint = atkPoint + atkPlusPoint;
		c.AtkPlusPoint = atkPlusPoint;
		c.HpPoint = hpPoint + hpPlusPoint;
		c.HpPlusPoint = hpPlusPoint;
		c.SpPoint = spPoint + spPlusPoint;
		c.SpPlusPoint = spPlusPoint;
		c.AbillityPoint = abillityPoint + abillityPlusPoint;
		c.AbillityPlusPoint = abillityPlusPoint;
		c.CardImageID = 100010;
		for (int i = 0; i < getElementCount.Count; i++)
		{
			var e = new CombineElementData();
			e.quantity = getElementCount[i];
			c.ElementData.Add(e);
		}

		var combineList = new List<CardAutoCombineParameter>();
		combineList.Add(c);
		return combineList;
	}

	public static void Appear()
	{
		// The log also fires when an instance already exists, not only when there is no data.
		if (combineAnimation == null && animationData != null && animationData.Count > 0)
		{
			combineAnimation = EffectCreator.Create<CardAutoCombineController>("Effects/Prefabs/Edit_Home_CardAutoCombine_001");
		}
		else
		{
			Debug.Log("AnimationDataがありません");
		}
	}

	public static void Dismiss()
	{
		// Clears the static reference after destroying the instance, so Appear can create a new
		// one.
		UnityEngine.Object.Destroy(combineAnimation.gameObject);
		combineAnimation = null;
	}

	public static void SetData(Dictionary<long, CompositionCardData> data)
	{
		// Dictionary keys are ignored, and the cards play in the dictionary's value order.
		animationData = data.Values.Where(x => x.after.potential > x.before.potential).ToList();
	}

	public void Setup(int index)
	{
		ccp = cardParams[index];
		// All icon roots are hidden first, so a card with fewer rewards does not keep icons left
		// from the one before.
		foreach (var go_root in getElementIconRoot)
		{
			go_root.SetActive(false);
		}
		ElementRootSetter();
		RarerityEffectSetter();
		awakeText.GetComponent<Text>().text = ccp.AwakePoint.ToString();
		awakePlusText.GetComponent<Text>().text = ccp.AwakePlusPoint.ToString();
		PlusTextSetter(ccp.AtkPlusPoint, ATKPlusObject, atkPlusText.GetComponent<Text>());
		StatusTextSetter(atkText, atkTextDeactive, ccp.AtkPlusPoint, ccp.AtkPoint);
		PlusTextSetter(ccp.HpPlusPoint, HPPlusObject, hpPlusText.GetComponent<Text>());
		StatusTextSetter(hpText, hpTextDeactive, ccp.HpPlusPoint, ccp.HpPoint);
		PlusTextSetter(ccp.SpPlusPoint, SPPlusObject, spPlusText.GetComponent<Text>());
		StatusTextSetter(spText, spTextDeactive, ccp.SpPlusPoint, ccp.SpPoint);
		PlusTextSetter(ccp.AbillityPlusPoint, AbillityPlusObject, abillityPlusText.GetComponent<Text>());
		AbillityStatusTextSetter(abillityText, abillityTextDeactive, ccp.AbillityPlusPoint, ccp.AbillityPoint);
		// The same character sprite goes to both the card image and its effect copy.
		cardImage.sprite = GameResourceManager.Instance.GetCardCharacterImage(ccp.CardImageID);
		effectCardImage.sprite = cardImage.sprite;
		icon.enabled = false;
		// Old thumbnails are destroyed before a new one is made, so replays do not stack icons.
		// Destroy is deferred by Unity to the end of the frame.
		foreach (Transform c in icon.transform)
		{
			UnityEngine.Object.Destroy(c.gameObject);
		}
		var thumbnail = CardThumbnail.Create(icon.transform, false);
		thumbnail.SetData(MasterDataStore.GetCardData(ccp.CardImageID));
		// Scales the thumbnail to the icon's height. Example: a 100-high icon and a 200-high
		// thumbnail give scale 0.5.
		var iconScale = icon.rectTransform.sizeDelta.y / thumbnail.GetComponent<RectTransform>().sizeDelta.y;
		thumbnail.transform.localScale = new Vector3(iconScale, iconScale, 1);
	}


	/// <summary>
	/// Ranks 1 or below use background 1, and higher ranks use their own. Flower and burst objects
	/// are picked by index RareRank - 1, so RareRank must lie from 1 to those arrays' length.
	/// Example: rank 3 loads Tex_AutoCombine_Bg_3 and shows element 2 of each array.
	/// </summary>
	private void RarerityEffectSetter()
	{
		if (ccp.RareRank <= 1)
		{
			BgImageSetter(1);
		}
		else if (ccp.RareRank >= 2)
		{
			BgImageSetter(ccp.RareRank);
		}
		foreach (var setbg in charaBackFlower)
		{
			setbg.SetActive(false);
		}
		foreach (var setBurst in kakuseiBurst)
		{
			setBurst.SetActive(false);
		}
		charaBackFlower[ccp.RareRank - 1].SetActive(true);
		kakuseiBurst[ccp.RareRank - 1].SetActive(true);
	}

	private void BgImageSetter(int rank)
	{
		bg.sprite = Resources.Load<Sprite>("Effects/Textures/Tex_AutoCombine_Bg_" + rank);
	}

	/// <summary>
	/// A zero gain hides the plus badge. Otherwise it shows text such as "+150 UP" for a gain of
	/// 150.
	/// </summary>
	private void PlusTextSetter(int plusvalue, GameObject plusobject,Text textval)
	{
		if (plusvalue == 0)
		{
			plusobject.SetActive(false);
		}
		else
		{
			plusobject.SetActive(true);
			textval.text = "+" + plusvalue + " UP";
		}
	}

	/// <summary>
	/// Exactly one of the two objects stays visible. The active one is used when the stat changed
	/// and the deactive one when it did not, and both show the current value.
	/// </summary>
	private void StatusTextSetter(GameObject textActiveObj, GameObject textDeactiveObj,int plusvalue, int statusvalue)
	{
		if (plusvalue == 0)
		{
			textActiveObj.SetActive(false);
			textDeactiveObj.SetActive(true);
			textDeactiveObj.GetComponentInChildren<Text>().text = statusvalue.ToString();
		}
		else
		{
			textActiveObj.SetActive(true);
			textDeactiveObj.SetActive(false);
			textActiveObj.GetComponentInChildren<Text>().text = statusvalue.ToString();
		}
	}

	/// <summary>
	/// Works like StatusTextSetter, but prefixes the level with "Lv ", for example "Lv 4".
	/// </summary>
	private void AbillityStatusTextSetter(GameObject textActiveObj, GameObject textDeactiveObj,int plusvalue, int statusvalue)
	{
		if (plusvalue == 0)
		{
			textActiveObj.SetActive(false);
			textDeactiveObj.SetActive(true);
			textDeactiveObj.GetComponentInChildren<Text>().text = "Lv " + statusvalue;
		}
		else
		{
			textActiveObj.SetActive(true);
			textDeactiveObj.SetActive(false);
			textActiveObj.GetComponentInChildren<Text>().text = "Lv " + statusvalue;

		}
	}

	/// <summary>
	/// Picks the shine animation from the awakening gain: 1, 2 and 3 map to their own trigger, any
	/// gain of 4 or more uses shine4, and 0 or less sets no trigger.
	/// </summary>
	private void EnergyEffectSetter()
	{
		if (ccp.AwakePlusPoint == 1)
		{
			energyEffectAnicon.SetTrigger("shine1");
		}
		else if(ccp.AwakePlusPoint == 2)
		{
			energyEffectAnicon.SetTrigger("shine2");
		}
		else if(ccp.AwakePlusPoint == 3)
		{
			energyEffectAnicon.SetTrigger("shine3");
		}
		else if(ccp.AwakePlusPoint >= 4)
		{
			energyEffectAnicon.SetTrigger("shine4");
		}
	}


	/// <summary>
	/// The reward tag shows only when there is at least one reward. Reward i uses icon root i, so
	/// the list must not be longer than getElementIconRoot.
	/// </summary>
	private void ElementRootSetter()
	{
		getElementTag.SetActive(ccp.ElementData.Count != 0);
		if (ccp.ElementData.Count == 0)
		{
			return;
		}
		for (int i = 0; i < ccp.ElementData.Count; i++)
		{
			CombineElementData eledata = ccp.ElementData[i];
			GameObject go_root = getElementIconRoot[i];
			go_root.SetActive(true);
			go_root.GetComponentInChildren<Text>().text = string.Format("x{0}", eledata.quantity);
			// In debug mode the entries have no master id, so only the count text is set.
			if (!debugFlag)
			{
				// The root's own image is hidden, and an accessory thumbnail is placed under it,
				// 10 units lower.
				var icon = go_root.GetComponentInChildren<Image>();
				icon.enabled = false;
				var data = Y3.Data.MasterDataStore.GetAccessoryData(eledata.master_id);
				var thumbnail = AccessoryThumbnail.Create(icon.transform, false);
				thumbnail.SetData(data);
				thumbnail.transform.localPosition = Vector2.up * -10;
				thumbnail.SetDisplayMode(AccessoryThumbnail.DisplayMode.Profile);
			}
		}
	}


	public void AimationTriggerSkip()
	{
		GetComponent<Animator>().SetTrigger("skip");
	}


	/// <summary>
	/// Turns every object on when setnum is nonzero and off when it is zero.
	/// </summary>
	private void SoloObjectSetter(int setnum , GameObject[] setobj)
	{
		foreach (var getobj in setobj)
		{
			getobj.SetActive(setnum != 0);
		}
	}



}

//ここに情報を入れる
public class CardAutoCombineParameter
{
	public int RareRank { get; set; }
	public int AwakePoint { get; set; }
	public int AwakePlusPoint { get; set; }
	public int AtkPoint { get; set; }
	public int AtkPlusPoint { get; set; }
	public int HpPoint { get; set; }
	public int HpPlusPoint { get; set; }
	public int SpPoint { get; set; }
	public int SpPlusPoint { get; set; }
	public int AbillityPoint { get; set; }
	public int AbillityPlusPoint { get; set; }

	public long CardImageID { get; set; }
	/// <summary>
	/// Starts as an empty list, so callers can Add to it directly.
	/// </summary>
	public List<CombineElementData> ElementData = new List<CombineElementData>();

	public override string ToString()
	{
		// The string leaves out RareRank and AbillityPoint. GetCombineData logs it for each card.
		return string.Format("[CardAutoCombineParameter: AwakePoint={0}, AwakePlusPoint={1}, AtkPoint={2}, AtkPlusPoint={3}, HpPoint={4}, HpPlusPoint={5}, SpPoint={6}, SpPlusPoint={7}, AbillityPlusPoint={8}, CardImageID={9}]", 
			AwakePoint, AwakePlusPoint, AtkPoint, AtkPlusPoint, HpPoint, HpPlusPoint, SpPoint, SpPlusPoint, AbillityPlusPoint, CardImageID);
	}
}

public class CombineElementData
{
	/// <summary>
	/// Accessory master id looked up in ElementRootSetter; the quantity is shown as "x{quantity}".
	/// </summary>
	public long master_id;
	public int quantity;
}
