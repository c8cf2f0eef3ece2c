/*
 * One row in the friend or guest supporter list. SetData stores a FriendPropertyData and fills in
 * the name, last login, points, leader card slots, accessories and leader skill, using either the
 * friend layout or the guest layout. The stored data also supplies the keys CompareTo uses for
 * level, name and element sorting. Button clicks are exposed as observables, and both skill
 * buttons are merged into one stream.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Y3.Data;
using Y3.Utils;
using Y3.Deck;
using static SelectFriendPage;
using Y3;
using DRAVILOR.Deck;

/// <summary>
/// 勇者管理の勇者セル
/// </summary>
public class FriendCell : MonoBehaviour
    , SorterUtil.ISorter<FriendCell, FriendSortType>
{
    public IObservable<Unit> SelectButtonAsObservable => selectButton.OnClickAsObservable();

    /// <summary>
    /// Either layout's skill button emits on this stream, so subscribers do not need to know which
    /// layout is showing.
    /// </summary>
    public IObservable<Unit> SkillButtonAsObservable =>
        Observable.Merge(
            skillButton.OnClickAsObservable(),
            guestSkillButton.OnClickAsObservable()
        );

    /// <summary>
    /// Index 0 is the friend layout and index 1 the guest layout; SetData shows exactly one of
    /// them.
    /// </summary>
    [SerializeField]
    private GameObject[] FriendGuestItem;
    [SerializeField]
    private Text leaderNameText;
    [SerializeField]
    private Text guestNameText;
    [SerializeField]
    private Text skillNameText;
    [SerializeField]
    private Text guestSkillNameText;
    [SerializeField]
    private Text lastLoginText;
    [SerializeField]
    private Text friendPointText;
    [SerializeField]
    private Text guestPointText;
    [SerializeField]
    private Button selectButton;
    [SerializeField]
    private DeckSlot mainSlot;
    [SerializeField]
    private ImageSwapper elementIcon;
    [SerializeField]
    private DeckSlot supporterSlot;
    [SerializeField]
    private DeckSlot[] accessorySlot;
    [SerializeField]
    private Button skillButton;
    [SerializeField]
    private Button guestSkillButton;

    /// <summary>
    /// Set by SetData. The sort getters read it, so every cell needs data before a list is sorted.
    /// </summary>
    private FriendPropertyData data;

    /// <summary>
    /// リストソート
    /// </summary>
    public int CompareTo(FriendCell item, FriendSortType enumType)
    { /* 初期値0 */
        // Any sort type without a case returns 0, so those items count as equal.
        var compareValue = 0;
        switch (enumType)
        {
            case FriendSortType.Level: compareValue = (GetLevel()).CompareTo(item.GetLevel()); break;
            // Compares in the current culture with case ignored; a null nickname counts as empty
            // through GetName.
            case FriendSortType.Name: compareValue = string.Compare(GetName(), item.GetName(), StringComparison.CurrentCultureIgnoreCase); break;
            case FriendSortType.Element: compareValue = GetElement().CompareTo(item.GetElement()); break;
        }
        return compareValue;
    }

    // ソート用のAPI

    /// <summary>
    /// 勇者のレベルを取得
    /// </summary>
    public int GetLevel()
    {
        return data.level;
    }

    /// <summary>
    /// 勇者の名前を取得
    /// </summary>
    public string GetName()
    {
        return data.nickname ?? string.Empty;
    }

    /// <summary>
    /// 自身の属性を取得
    /// </summary>
    public Element GetElement()
    {
        return (Element)data.leader_card.MasterData().element;
    }

    /// <summary>
    /// データを設定して表示
    /// </summary>
    /// <param name="_data">表示するデータ</param>
    public void SetData(FriendPropertyData _data, bool isGuest = false)
    {
        data = _data;
        // Toggles the two layouts first, so the fields filled below belong to the visible one.
        FriendGuestItem[0].gameObject.SetActive(!isGuest);
        FriendGuestItem[1].gameObject.SetActive(isGuest);

        var nickname = data.nickname;
        // Empty or null nicknames get a fixed placeholder name.
        if (string.IsNullOrEmpty(nickname)) { nickname = "無名な勇者さん"; }

        if (isGuest)
        {
            guestNameText.text = nickname;
        }
        else
        {
            leaderNameText.text = nickname;
        }

        lastLoginText.text = TimeUtil.ConvertLastLoginUnixTime(data.accessed_at);
        friendPointText.text = ConvertUtil.ConvertToString(TextData.IDs.Stage_SelecteFriend_PointDesc, data.friend_point.ToString());
        guestPointText.text = ConvertUtil.ConvertToString(TextData.IDs.Stage_SelecteFriend_PointDesc, data.friend_point.ToString());
        // A master_id of 0 means there is no leader card, so the slots, element icon and skill are
        // left as they were.
        if (data.leader_card.master_id == 0) { return; }
        mainSlot.SetLockType(DeckSlot.Status.NORMAL);
        mainSlot.Setup(data.leader_card, false, true);

        // Element values start at 1 and icon indexes at 0, so element 1 shows sprite 0.
        elementIcon.SetIndex((data.leader_card.MasterData().element - 1));

        supporterSlot.SetLockType(DeckSlot.Status.NORMAL);
        // The supporter slot is filled only when a support card with a user_card_id exists;
        // otherwise it keeps its earlier contents.
        if (data.leader_card.support != null &&
            data.leader_card.support.user_card_id != null)
        {
            supporterSlot.Setup(data.leader_card.support, false, true);
        }

        if (data.leader_card.accessories != null)
        {
            // Loops over the fixed AccessorySize. Slots beyond the card's accessory array only get
            // their lock type reset.
            for (int i = 0; i < DeckConstants.AccessorySize; i++)
            {
                accessorySlot[i].SetLockType(DeckSlot.Status.NORMAL);
                if(i < data.leader_card.accessories.Length)
                {
                    var acc = data.leader_card.accessories[i];
                    accessorySlot[i].Setup(acc, false, true);
                    accessorySlot[i].AccThumb.SetDisplayMode(AccessoryThumbnail.DisplayMode.Friend);
                }
            }
        }
        var skillName = "";
        var leaderSkill = MasterDataStore.GetPassiveSkillData(data.leader_card.MasterData().leader_skill_id);
        // The skill name is cut to 12 characters and written to the label of the layout in use.
        if (leaderSkill != null) {
            skillName = StringUtil.LimitString(leaderSkill.name, 12);
            if (isGuest) {
                ConvertUtil.SetActiveExt(guestSkillNameText.transform.parent.gameObject, true);
                ConvertUtil.SetText(guestSkillNameText, skillName);
            }
            else
            {
                ConvertUtil.SetActiveExt(skillNameText.transform.parent.gameObject, true);
                ConvertUtil.SetText(skillNameText, skillName);
            }
        }
        else
        {
            ConvertUtil.SetActiveExt(skillNameText.transform.parent.gameObject, false);
        }
        ConvertUtil.SetText(skillNameText, skillName);
    }





}
