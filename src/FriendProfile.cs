/*
 * Shows a user profile panel, either the player's own or a friend's: name, message, level, ID,
 * last login, friend count, and the leader card with its support card and accessories.
 * SetupOwnProfile fetches the player's data from the server, then passes it through the same
 * CommonProcess rendering path that friend profiles use. The name and message editors open modal
 * dialogs. Their accepted text is stored in serverString and sent by OnTapChangeName or
 * OnTapChangeMessage through ProcessProfileEntity. Delete and close clicks are exposed as
 * observables for the caller to handle.
 */
using biscuit;
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using System;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Y3.Data;
using Y3.Deck;
using Y3.Sound;
using Y3.UI;
using Y3.Utils;
using DRAVILOR.Deck;
using DRAVILOR.Sound;

public class FriendProfile : MonoBehaviour
{

	/// <summary>
	/// Placeholder for a null nickname or comment; the edit flows compare label text against it, so
	/// it is never pre-filled or resent as real content.
	/// </summary>
	const string DefaultText = "---";

	[Header("--- Main")]
	[SerializeField] Text userName;
	[SerializeField] Text userId;
	[SerializeField] Text userLevel;
	[SerializeField] ExText lastLogin;
	[SerializeField] ExText friendCount;
	[SerializeField] Text userMessage;
	[SerializeField] Button changeName;
	[SerializeField] Button copyId;
	[SerializeField] Button changeMessage;

	[SerializeField] Button deleteFriend;

	[SerializeField] Button close;

	/// <summary>
	/// Index 0 of these label arrays is the leader card, index 1 the support card, and from index 2
	/// upward the accessories (label index 2 + accessory index).
	/// </summary>
	[SerializeField, Header("--- Units")] Text[] characterName;
	[SerializeField] Image[] rarityIcon;
	[SerializeField] ExText[] characterlevel;
	[SerializeField] DeckSlot[] accessorySlot;
	[SerializeField] Image[] mainSubImage;
	[SerializeField] DeckSlot supporterSlot;

	ModalObject renameDialog;
	ModalObject messageDialog;
	/// <summary>
	/// Built in Awake as main image, sub image, accessory slot 0, accessory slot 1; SetIndexRarity
	/// activates a leading run of this array.
	/// </summary>
	GameObject[] imageObject;
	/// <summary>
	/// Holds the text last accepted from either edit dialog, shared by the name and message flows
	/// and read by OnTapChangeName and OnTapChangeMessage.
	/// </summary>
	string serverString = string.Empty;

	public void Awake()
	{
		// All is used only for its side effect; each lambda returns true so that every element is
		// visited.
		characterName.All(nameLabel => { nameLabel.text = string.Empty; return true; });
		rarityIcon.All(icon => { icon.gameObject.SetActive(false); return true; });
		// Requires at least two entries in both mainSubImage and accessorySlot.
		imageObject = new GameObject[] {mainSubImage[0].gameObject, mainSubImage[1].gameObject, accessorySlot[0].gameObject, accessorySlot[1].gameObject };
	}

	public void Start()
	{
		// The Where filter passes every click unchanged.
		changeName.OnClickAsObservable()
			.Where(_ => true)
			.Subscribe(_ => OnChangeNameDialog());
		changeMessage.OnClickAsObservable()
			.Where(_ => true)
			.Subscribe(_ => OnChangeMessageDialog());
		copyId.OnClickAsObservable().Subscribe(_ => OnCopyIDDialog());
	}

	public IObservable<UniRx.Unit> DeleteFriendAsObservable()
	{
		return deleteFriend.OnClickAsObservable();
	}

	public IObservable<UniRx.Unit> CloseAsObservable()
	{
		return close.OnClickAsObservable();
	}

	public void SetupOwnProfile()
	{
		// The delete button is hidden for the player's own profile.
		deleteFriend.gameObject.SetActive(false);
		LoadingManager.Instance.Show();
		UserInfoEntity.Get(
			new UserInfoEntity.Request(biscuit.Utils.Singleton<Y3.LocalData.UserGameData>.Instance.UserCode),
			(result => {
				LoadingManager.Instance.Hide();
				SetupOwnProfile(result.user);
			}),
			ApiErrorCallback,
			ApiTimeoutCallback
		);
	}

	/// <summary>
	/// UpdateSlotLock runs before CommonProcess, so slots that actually hold a card or accessory
	/// can be switched from the lock state to NORMAL or UNUSED afterwards.
	/// </summary>
	public void SetupOwnProfile(UserInfoData user)
	{
		SetModal(false);
		UserManager.IData.Username.Value = user.nickname;
		UserManager.Instance.SaveCache();
		UpdateSlotLock(user.leader_card);
		CommonProcess(user);
	}

	/// <summary>
	/// CommonProcess runs first, so the HideBarAndAnimation mode set in the loop overrides the
	/// Profile mode that SetAccessory gives each thumbnail; slots without a thumbnail are skipped.
	/// </summary>
	public void SetupFriendProfile(UserInfoData friend, bool isDelete)
	{
		deleteFriend.gameObject.SetActive(isDelete);
		changeName.gameObject.SetActive(false);
		changeMessage.gameObject.SetActive(false);
		SetModal(true);
		CommonProcess(friend);
		foreach (DeckSlot slot in accessorySlot)
		{
			if (slot.AccThumb == null)
			{
				continue;
			}
			slot.AccThumb.SetDisplayMode(AccessoryThumbnail.DisplayMode.HideBarAndAnimation);
		}
	}

	void CommonProcess(UserInfoData userInfo)
	{
		userName.text = userInfo.nickname ?? DefaultText;
		userMessage.text = userInfo.comment ?? DefaultText;
		userLevel.text = userInfo.level.ToString();
		// Localized ID prefix followed directly by the numeric id, e.g. prefix + "12345".
		userId.text = string.Format("{0}{1}", ConvertUtil.ConvertToString(TextData.IDs.Menu_Profile_Id), userInfo.id);
		lastLogin.TextDataId = TextData.IDs.Menu_Profile_LastLoginTXT;
		lastLogin.Format(TimeUtil.ConvertLastLoginUnixTime(userInfo.accessed_at));
		friendCount.TextDataId = TextData.IDs.Menu_Profile_FriendTXT;
		// Second argument is the capacity computed from the user's level, shown next to the
		// current friend count.
		friendCount.Format(
			userInfo.fellowship_count.ToString(),
			LogicUtil.GetFriendCapacity(userInfo.level).ToString());
		// With no leader card, the unit area stays as Awake cleared it: empty names and hidden
		// rarity icons.
		if (userInfo.leader_card != null)
		{
			SetLeaderCard(userInfo.leader_card);
		}
	}

	/// <summary>
	/// Enabled for a friend's profile, disabled for the player's own; applies to both the panel and
	/// its close button.
	/// </summary>
	void SetModal(bool v)
	{
		GetComponent<ModalComponent>().enabled = v;
		close.GetComponent<ModalComponent>().enabled = v;
	}

	void SetLeaderCard(CardDataWithSupport leader_card)
	{
		// The leader's rarity index decides how many entries of imageObject are activated.
		SetIndexRarity(leader_card.MasterData().IndexRarity());
		SetCardData(leader_card, 0);
		if (leader_card.support != null)
		{
			SetCardData(leader_card.support, 1);
		}
		if(leader_card.accessories != null)
		{
			SetAccessory(leader_card.accessories);
		}
	}

	void SetIndexRarity(int index)
	{
		// Activates entries 0 through index inclusive; e.g. index 1 shows the main and sub images,
		// index 3 shows all four.
		for (int i = 0; i <= index; i++) imageObject[i].SetActive(true);
	}

	void SetCardData(CardDataWithSupport card, int index)
	{
		// A master_id of zero or less means no card, and nothing is drawn for that index; for the
		// support card (index 1) the supporter slot is marked NORMAL.
		if(card.master_id > 0)
		{
			SetCardImage(mainSubImage[index], card.MasterData());
			SetRarity(rarityIcon[index], card.MasterData().IndexRarity());
			SetName(card, characterName[index], characterlevel[index]);
			if(index == 1) supporterSlot.SetLockType(DeckSlot.Status.NORMAL);
		}
	}

	void SetCardImage(Image card, MasterCardData cardMaster)
	{
		GameObject gameObject = biscuit.Utils.SingletonMonoBehaviour<Y3.GameResourceManager>.Instance.GetCardBustup(cardMaster.image_id);
		gameObject.transform.SetParent(card.transform);
		gameObject.transform.localPosition = Vector3.zero;
		float scale;
		Vector2 sizeDelta = card.GetComponent<RectTransform>().sizeDelta;
		// Uniform scale that matches the bust-up's width to the frame; e.g. a 400-wide frame and
		// an 800-wide bust-up give 0.5.
		scale = sizeDelta.x / gameObject.GetComponent<RectTransform>().sizeDelta.x;
		gameObject.transform.localScale = new Vector3(scale, scale, 1f);
		// For rarity values up to 300, the background sprite is taken from cardDetailBg at
		// IndexRarity() - 1.
		if (cardMaster.rarity <= 300)
		{
			card.GetComponentInChildren<Image>().sprite = ResourceUtilStore.Instance.cardDetailBg[cardMaster.IndexRarity() - 1];
		}
	}

	void SetRarity(Image rarity, int rarityIndex)
	{
		rarity.sprite = ResourceUtil.GetRarityIcon(rarityIndex);
		rarity.gameObject.SetActive(true);
	}

	void SetName(CardDataWithSupport card, Text nameLabel, ExText levelLabel)
	{
		ConvertUtil.SetText(nameLabel, card.MasterData().GetDetailName(false));
		levelLabel.TextDataId = TextData.IDs.Menu_Profile_SkillLevel;
		levelLabel.Format(card.level);
	}

	void UpdateSlotLock(CardData card)
	{
		// Each of the supporter and two accessory slots becomes UNUSED if open at this
		// evolution-derived slot number, or EMPTY otherwise.
		int slotNum = LogicUtil.CheckOpenSlotByEvolution(card);
		bool isOpen = LogicUtil.CheckIsSlotOpen(DeckConstants.SlotType.SUPPORTER, slotNum);
		supporterSlot.SetLockType((!isOpen) ? DeckSlot.Status.EMPTY : DeckSlot.Status.UNUSED);
		isOpen = LogicUtil.CheckIsSlotOpen(DeckConstants.SlotType.ACC_1, slotNum);
		accessorySlot[0].SetLockType((!isOpen) ? DeckSlot.Status.EMPTY : DeckSlot.Status.UNUSED);
		isOpen = LogicUtil.CheckIsSlotOpen(DeckConstants.SlotType.ACC_2, slotNum);
		accessorySlot[1].SetLockType((!isOpen) ? DeckSlot.Status.EMPTY : DeckSlot.Status.UNUSED);
	}

	void SetAccessory(AccessoryData[] accessories)
	{
		// Accessory j fills accessorySlot[j] and label index 2 + j. An accessory whose master data
		// lookup returns null is skipped, leaving its slot in the state UpdateSlotLock gave it.
		for (int j = 0; j < accessories.Length; j++)
		{
			int labelIndex = 2 + j;
			MasterAccessoryData accessoryData = MasterDataStore.GetAccessoryData(accessories[j].master_id);
			if (accessoryData != null)
			{
				AccessoryData data = accessories[j];
				accessorySlot[j].SetLockType(DeckSlot.Status.UNUSED);
				accessorySlot[j].Setup(data);
				accessorySlot[j].AccThumb.SetDisplayMode(AccessoryThumbnail.DisplayMode.Profile);
				SetRarity(rarityIcon[labelIndex], accessoryData.IndexRarity());
				ConvertUtil.SetText(characterName[labelIndex], accessoryData.name);
				characterlevel[labelIndex].TextDataId = TextData.IDs.Menu_Profile_SkillLevel;
				characterlevel[labelIndex].Format(data.level);
			}
		}
	}

	void OnChangeNameDialog()
	{
		if (renameDialog == null)
		{
			// Created on first use and reused by later openings.
			renameDialog = new ModalObject("Layouts/Prefabs/Modal/Menu/ReNameBox");
		}
		renameDialog.SetPreferedSize(ModalObject.ModalScaleEnum.NoScale)
			.OnInit((component, OnSuccess, OnFailure) =>
				{
					// Pre-fills the input only with a real name, never the placeholder.
					if (userName.text != DefaultText)
					{
						component["input"].FetchComponent<InputField>().text = userName.text;
					}
				})
			.OnSuccess(OnChangeNameAccept)
			.ShowPopup();
	}

	void OnChangeNameAccept(Dictionary<string, ModalComponent> component)
	{
		serverString = component["input"].GetComponent<InputField>().text;
		OnTapChangeName();
	}

	void OnChangeMessageDialog()
	{
		if (messageDialog == null)
		{
			messageDialog = new ModalObject("Layouts/Prefabs/Modal/Menu/EditMessageBox");
		}
		messageDialog.SetPreferedSize(ModalObject.ModalScaleEnum.NoScale)
		   .OnInit((component, OnSuccess, OnFailure) =>
			   {
				   InputField input = component["input"].FetchComponent<InputField>();
				   if (userMessage.text != DefaultText)
					   input.text = userMessage.text;
				   // Strips newlines as the user types; the listener is added on each dialog init.
				   input.onValueChanged.AddListener(arg =>
					   input.text = ConvertUtil.RemoveNewLine(arg));
			   })
		   .OnSuccess(OnChangeMessageAccept)
		   .ShowPopup();
	}

	void OnChangeMessageAccept(Dictionary<string, ModalComponent> component)
	{
		serverString = component["input"].GetComponent<InputField>().text;
		OnTapChangeMessage();
	}

	/// <summary>
	/// Copies the local player's UserCode in the OK callback, whichever profile is shown.
	/// </summary>
	void OnCopyIDDialog()
	{
		Conductor.PlaySE(SEList.system_se_common_button);
		ModalObject.Popup(
			"Layouts/Prefabs/Modal/GenericMsgBoxOk", 
			ConvertUtil.ConvertToString(TextData.IDs.Confirm), 
			ConvertUtil.ConvertToString(TextData.IDs.Menu_Dialog_CopyID), 
			ConvertUtil.ConvertToString(TextData.IDs.Ok), 
			null, 
			() => GUIUtility.systemCopyBuffer = biscuit.Utils.Singleton<Y3.LocalData.UserGameData>.Instance.UserCode);
	}

	public void OnTapChangeName()
	{
		// Empty input shows the enter-name alert without any server call.
		if (serverString.Length > 0)
		{
			string nicname = ConvertUtil.RemoveNewLine(serverString);
			// The current message is resent unchanged, with the placeholder replaced by an empty
			// string.
			string message = userMessage.text != DefaultText ? userMessage.text : string.Empty;
			LoadingManager.Instance.Show();
			// ProcessProfileEntity also shows and hides the loading indicator, so both calls are
			// paired around this request.
			ProcessProfileEntity(nicname, message, (ProfileData data) => 
			{
				LoadingManager.Instance.Hide();
				userName.text = data.nickname ?? DefaultText;
				UserManager.IData.Username.Value = data.nickname;
				UserManager.Instance.SaveCache();
				// Alert text is the new nickname followed by a localized suffix.
				string resultMessage = string.Format("{0}{1}", data.nickname, ConvertUtil.ConvertToString(TextData.IDs.Menu_Dialog_Change_Data));
				OpenModalAlert(resultMessage, ConvertUtil.ConvertToString(TextData.IDs.Menu_Profile_ChangeName));
			});
		}
		else
		{
			string message = ConvertUtil.ConvertToString(TextData.IDs.Menu_Dialog_EnterName);
			OpenModalAlert(message, ConvertUtil.ConvertToString(TextData.IDs.Menu_Profile_ChangeName));
		}
	}

	public void OnTapChangeMessage()
	{
		if (serverString.Length > 0)
		{
			// Sends the name label's current text as the nickname alongside the new message.
			string nicname = userName.text;
			string message = ConvertUtil.RemoveNewLine(serverString);
			LoadingManager.Instance.Show();
			ProcessProfileEntity(nicname, message, (ProfileData data) => 
			{
				LoadingManager.Instance.Hide();
				userMessage.text = data.comment ?? DefaultText;
				UserManager.IData.Message.Value = data.comment;
				string resultMessage = string.Format("{0}{1}", data.comment, ConvertUtil.ConvertToString(TextData.IDs.Menu_Dialog_Change_Data));
				OpenModalAlert(resultMessage, ConvertUtil.ConvertToString(TextData.IDs.Menu_Profile_Edit));
			});
		}
		else
		{
			string message = ConvertUtil.ConvertToString(TextData.IDs.Menu_Dialog_EnterText);
			OpenModalAlert(message, ConvertUtil.ConvertToString(TextData.IDs.Menu_Profile_Edit));
		}
	}

	/// <summary>
	/// Opens a generic OK box, writing title and message into its "title" and "label" components.
	/// </summary>
	void OpenModalAlert(string message, string title = "")
    {
		ModalObject.CreateModal("Layouts/Prefabs/Modal/GenericMsgBoxOk")
		   .OnInit((component, OnSuccess, OnCancel) =>
			   {
				   component["title"].GetComponent<Text>().text = title;
				   component["label"].GetComponent<Text>().text = message;
			   })
		   .ShowPopup();
	}

	/// <summary>
	/// Sends nickname and message in a PUT request. On success it writes the returned profile into
	/// the labels before onComplete runs. Errors and timeouts go to the callbacks below, which hide
	/// the loading indicator.
	/// </summary>
	void ProcessProfileEntity(string nicname, string message, System.Action<ProfileData> onComplete)
	{
		LoadingManager.Instance.Show();
		ProfileEntity.Put(
		new ProfileEntity.Request(nicname, message),
		delegate(ProfileEntity x)
		{
			LoadingManager.Instance.Hide();
			userName.text = x.profile.nickname;
			userMessage.text = x.profile.comment;
			onComplete(x.profile);
		},
		ApiErrorCallback,
		ApiTimeoutCallback);
	}

	/// <summary>
	/// Hides the loading indicator, then hands the optional retry action to the shared timeout
	/// handler.
	/// </summary>
	public virtual void ApiTimeoutCallback(System.Action retry = null)
	{
		LoadingManager.Instance.Hide();
		APICallBack.Timeout(retry);
	}

	public virtual void ApiErrorCallback(biscuit.Network.APIClient.ErrorInfo error)
	{
		LoadingManager.Instance.Hide();
		APICallBack.Error(error);
	}
}
