/*
 * Runs the login bonus scene, showing each bonus entry the server returned one after another and
 * then moving to the home scene. The entity arrives through OnLoaded, and Start calls OnNextItem
 * for the first entry. OnNextItem advances currentPage, signals subscribers and builds a view for
 * the entry through Setup. OnNext, reached from the view or directly from Setup, opens the reward
 * dialog, and confirming that dialog calls OnNextItem again. The called flag lets OnNext open at
 * most one dialog per OnNextItem.
 */
using System;
using UniRx;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Y3.Constants;
using Y3.Entities;
using Y3.UI;
using Y3.Scene;
using Y3.Data;
using biscuit.Network;
using Y3.Sound;
using Y3.LocalData;
using biscuit.Utils;
using Y3.Utils;
using DRAVILOR.Sound;

public class LoginBonusRootController : SceneRootController
{
	#region inner class
	[Serializable]
	public class PrefabDictionary : SerializableDictionaryBase<BonusCategory, string> { }
	#endregion

	#region define
	private const string ParticleFlower = "Layouts/Prefabs/LoginBonus/ParticleFlower";
	private const string LoginSlotPrefab = "Layouts/Prefabs/LoginBonus/LoginBonusSlot";
	private const string Daily = "Layouts/Prefabs/LoginBonus/daily";
	private const string StartDash = "Layouts/Prefabs/LoginBonus/startdash";
	private const string Continue = "Layouts/Prefabs/LoginBonus/continuebonus";
	private const string Custom = "Layouts/Prefabs/LoginBonus/custom";
	#endregion

	#region serialize fileld
	[SerializeField]
	private RectTransform prefabArea = null;
	#endregion
	
	#region privatevariable
	private LoginBonusView loginBonusInstance = null;
	private LoginBonusEntity entity = null;

	private GameObject particleFlower = null;
	#endregion

	#region Property
	public LoginBonusData CurrentData { get { return currentData; } }
	public int Days { get { return days; } }
	#endregion

	#region memberVariable
	private bool called = false;
	private LoginBonusData currentData = null;
	private int currentPage = -1;
	private Subject<Unit> onNextItemObserver = new Subject<Unit>();
	private PrefabDictionary prefabItems = new PrefabDictionary()
	{
		{BonusCategory.Daily, Daily},
		{BonusCategory.StartDash, StartDash},
		{BonusCategory.Continue, Continue},
		{BonusCategory.Custom, Custom},
	};
	private int days = 0;
	#endregion

	#region MonoBehaiviour
	/// <summary>
	/// If the scene was loaded under any other name, it goes to the start scene instead and nothing
	/// else runs.
	/// </summary>
	void Start()
	{
		if (gameObject.scene.name != "App/Scenes/LoginBonus/LoginBonusScene")
		{
			SceneTransfer.LoadSceneSingle("App/Scenes/StartScene", null, null, true, false);
			return;
		}

		UserManager.Instance.Data.UpdateTimeStamp = DateTime.Now;

		// original登録マスタ(初期化)
		MasterDataStore.Init(false);
		// OnLoaded must already have stored the entity, since OnNextItem reads its login_bonuses.
		OnNextItem();
	}
	#endregion

	#region publicfuncion

	public IObservable<Unit> AsNextItemObservable()
	{
		return onNextItemObserver.AsObservable();
	}


	#endregion

	internal override void OnLoaded(object data)
	{
		base.OnLoaded(null);
		MenuItem.CreateSoundObject();
		Conductor.Initialize();
		SoundUtil.AddCommonCueSheet();
		SoundUtil.AddDlSystemVoiceCueSheet();

		// Unchecked cast: the scene expects its load data to be a LoginBonusEntity, as
		// LoginBonusEntity.Progress passes.
		entity = (LoginBonusEntity)data;
	}

	internal override void OnUnload(SceneTransitionRoot.TRANSITION_TYPE transType = SceneTransitionRoot.TRANSITION_TYPE.NONE)
	{
		base.OnUnload(transType);
		Conductor.StopAllVOICE();
	}

	private void Setup(LoginBonusData data)
	{
		currentData = data;
		// The category comes from bonus_category_id, with BonusCategory.None as the fallback, and
		// selects the view prefab path in prefabItems.
		BonusCategory category = ConvertUtil.ToEnum(data.bonus_category_id, BonusCategory.None);
		LoginBonusView prefab = ResourceController.ResourcesLoad<LoginBonusView>(prefabItems[category]);
		// A Continue entry neither creates nor removes a view here and goes straight to the reward
		// dialog.
		if (category == BonusCategory.Continue)
		{
			OnNext();
		}
		else
		{
			if (category == BonusCategory.StartDash)
			{
				particleFlower = GameObject.Instantiate(ResourceController.ResourcesLoad(ParticleFlower) as GameObject);
			}
			// Instantiated under prefabArea, then moved to the root canvas with unit scale and
			// zero position and size delta; SetAsFirstSibling draws it behind the other canvas
			// children.
			loginBonusInstance = (LoginBonusView)GameObject.Instantiate(prefab, prefabArea, false);
			loginBonusInstance.transform.SetParent(this.RootCanvas.transform, false);
			loginBonusInstance.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			(loginBonusInstance.transform as RectTransform).anchoredPosition = Vector2.zero;
			(loginBonusInstance.transform as RectTransform).sizeDelta = Vector2.zero;
			loginBonusInstance.transform.SetAsFirstSibling();
			loginBonusInstance.gameObject.SetActive(true);

			loginBonusInstance.SetupData(data, ResourceController.ResourcesLoad<LoginBonusSlot>(LoginSlotPrefab));

			if (category == BonusCategory.StartDash)
			{
				var raw = loginBonusInstance.GetComponentInChildren<RawImage>(true);
				// The flower particles render through their own camera into a texture, which is
				// shown on the view's first RawImage, inactive children included.
				raw.texture = particleFlower.GetComponentInChildren<Camera>().targetTexture;
			}
		}
	}

	private void GotoHome()
	{
		SceneTransfer.LoadSceneSingle("App/Scenes/HomeScene", null, null, false, false);
	}

	public void OnNextItem()
	{
		called = true;
		// currentPage starts at -1, so the first call shows entry 0; after the last entry it
		// equals the array length and the scene moves home.
		currentPage++;
		// Fired before the bounds check so that the character and view cancel pending timers and
		// voices even when leaving for home.
		onNextItemObserver.OnNext(Unit.Default);
		if (currentPage >= entity.login_bonuses.Length)
		{
			Clean();
			GotoHome();
			return;
		}
		var loginBonusItem = entity.login_bonuses[currentPage];
		if (loginBonusInstance != null)
		{
			// The current view is kept when the next entry's bonus_category_id is 3 and destroyed
			// otherwise before Setup runs.
			if (loginBonusItem.bonus_category_id != 3)
			{
				Clean();
			}
		}
		Setup(loginBonusItem);
	}

	private void Clean()
	{
		if (particleFlower != null)
		{
			GameObject.Destroy(particleFlower);
			particleFlower = null;
		}

		if (loginBonusInstance != null)
		{
			GameObject.Destroy(loginBonusInstance.gameObject);
			loginBonusInstance = null;
		}
	}

	public void OnNext()
	{
		// Cleared here and set again only by OnNextItem, so repeated calls before the dialog is
		// confirmed are ignored.
		if (called == false) return;
		called = false;

		var modal = new ModalObject("Layouts/Prefabs/Modal/LoginBonus/RewardDialog");
		modal.OnInit(delegate (Dictionary<string, ModalComponent> component, UnityAction OnSuccess, UnityAction OnFailure)
		{
			RewardDialog rd = component["base"].FetchComponent<RewardDialog>();
			rd.Setup(currentData);
		});
		modal.SetPreferedSize(ModalObject.ModalScaleEnum.NoScale);
		modal.OnSuccess(delegate(Dictionary<string, ModalComponent> component)
		{
			OnNextItem();
		});
		modal.ShowPopup(0.0f);
	}
}
