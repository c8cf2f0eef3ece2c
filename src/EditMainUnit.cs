/*
 * Shows the main card of one deck pair. Setup reads the pair's deck entry, fills the main
 * DeckSlot, and totals HP and attack from the main card, the support card and the accessories.
 * UpdateSelection writes a new main card into the held entry. GetMainId, CheckIfUsed and
 * CheckSameCharacter read that entry, and the last two return early while Setup has not yet stored
 * one.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using DRAVILOR.Deck;
using DRAVILOR.Data;
using Y3.Utils;
using DRAVILOR.View;
using DRAVILOR.View.Thumb;
using Y3.Data;
using Y3.View.Thumb;
using Y3.Deck;

public class EditMainUnit : MonoBehaviour
{
  [SerializeField] ImageSwapper board;
  [SerializeField] ImageSwapper elementMark;
  [SerializeField] GameObject leaderMark;
  [SerializeField] Text hpText;
  [SerializeField] Text atkText;
  [SerializeField] Text spText;
  [SerializeField] Text skillNameText;
  [SerializeField] Text skillLvlText;
  [SerializeField] Text skillDescText;
  [SerializeField] DeckSlot mainSlot;
  DeckCardData deckdata;
  /// <summary>
  /// Set from the pair view in Setup; a leader entry may not be left without a main card.
  /// </summary>
  bool isLeader;

  public DeckCardData DeckData { get { return deckdata; } }

  public long GetMainId()
  {
    // Returns 0 both when there is no entry and when there is no main card.
    if (deckdata == null || !deckdata.user_card_id.HasValue)
      return 0;

    return deckdata.user_card_id.Value;
  }

  public bool CheckIfUsed(long id, bool visual = false)
  {
    if (deckdata == null)
      return false;
    // A leader may never be emptied, so an empty id (0 or below) counts as used there.
    if (isLeader && id <= 0)
      return true;

    // In visual mode, an empty main slot also reports as used.
    if (visual)
    {
      if (deckdata.user_card_id == null)
        return true;
    }

    return false;
  }

  /// <summary>
  /// タッチ時に選択移動
  /// </summary>
  public DeckConstants.DeckMessageType UpdateSelection(BaseThumbnailListController<CardData>.TapObject tap, bool overwrite = false, Action<long> callback = null, bool swap = false)
  {
    // Tapping an empty item while editing the leader is refused, and the deck is left unchanged.
    if (tap.data == null && isLeader)
      return DeckConstants.DeckMessageType.IN_USE;

    long? id = null;
    var thumb = tap.thumb as CardThumbnail;
    if (tap.data != null)
    {
      id = tap.data.ID();
    }
    
      // Any change of main card drops the support card and the accessories.
      deckdata.support_user_card_id = null;
      deckdata.accessory_ids = null;
    

    // The callback receives the main id being replaced, or 0 if the slot was empty, before the new
    // id is written.
    if (callback != null)
      callback(deckdata.user_card_id == null ? 0 : deckdata.user_card_id.Value);

    deckdata.user_card_id = id;

    if (deckdata.user_card_id == null)
    {
        deckdata.support_user_card_id = null;
        deckdata.accessory_ids = null;
    }

    return DeckConstants.DeckMessageType.SUCCESS;
  }

  public bool CheckSameCharacter(long id)
  {
    if (deckdata == null)
      return true;

    var c = DataStore.GetCardData(id);
    var c1 = DataStore.GetCardData(deckdata.user_card_id);
    var c2 = DataStore.GetCardData(deckdata.support_user_card_id);

    if (c != null)
    {
      if (c1 != null && c1.MasterData().character_id == c.MasterData().character_id)
        return false;
      if (c2 != null && c2.MasterData().character_id == c.MasterData().character_id)
        return true;
    }
    return false;
  }

  public void Setup(DeckPairView data)
  {
    CardData cd;
    int hp = 0;
    int atk = 0;

    // GetData(-1) selects the entry this view edits.
    deckdata = data.GetData(-1);

    var cId = deckdata.user_card_id;

    var cSupport = deckdata.support_user_card_id;

    var accs = deckdata.accessory_ids;

    isLeader = data.IsLeader();

    // The main slot always shows the unused overlay and the highlight; the card thumbnail is
    // placed on top by Setup.
    mainSlot.SetLockType(DeckSlot.Status.UNUSED);
    mainSlot.SetActive(true);

    spText.SetText("---");
    // Ids that are missing or absent from DataStore add nothing to the totals.
    if (cId != null && DataStore.CardData.TryGetValue(cId.Value, out cd))
    {
      hp += cd.hit_point;
      atk += cd.attack;
      mainSlot.Setup(cd);
      spText.text = cd.support_point.ToString();
    }
    else
    {
      mainSlot.Setup((CardData)null);
    }

    // The support card adds to the totals but is not shown in the slot.
    if(cSupport != null && DataStore.CardData.TryGetValue(cSupport.Value, out cd))
    {
      hp += cd.hit_point;
      atk += cd.attack;
    }

    if (accs != null)
    {
      // For example, main HP 1000, support HP 500 and one accessory with HP 200 give a total of
      // 1700.
      for (int i = 0; i < DeckConstants.AccessorySize; i++)
      {
        AccessoryData acc;
        // When the array is shorter than AccessorySize, the missing positions are treated as
        // empty.
        var acId = (accs.Length <= i) ? (null as long?) : accs[i];
        if (acId != null && DataStore.AccessoryData.TryGetValue(acId.Value, out acc))
        {
          hp += acc.hit_point;
          atk += acc.attack;
        }
      }
    }

    if (cId != null && DataStore.CardData.TryGetValue(cId.Value, out cd))
    {
      elementMark.gameObject.SetActive(true);
      // Element is 1-based, so element 1 selects image index 0.
      elementMark.SetIndex(cd.MasterData().element - 1);

      hpText.SetText(hp.ToString());
      atkText.SetText(atk.ToString());

      var skill = MasterDataStore.GetActiveSkillData((int)cd.active_skill_id);
      if (skill != null)
      {
        skillNameText.SetText(skill.name);
        skillLvlText.SetText(cd.active_skill_level.ToString());
        skillDescText.SetText(skill.ReplaceInfo(skill.detail, cd.active_skill_level));
      }
      else
      {
        skillNameText.SetText("---");
        skillLvlText.SetText("-");
        skillDescText.SetText("---");
      }
    }
    else
    {
      elementMark.gameObject.SetActive(false);

      hpText.SetText("---");
      atkText.SetText("---");
      skillNameText.SetText("---");
      skillLvlText.SetText("-");
      skillDescText.SetText("---");
    }

    if(board != null)
    {
      // The leader board uses image 0; all other boards use image 1.
      board.SetIndex(isLeader ? 0 : 1);
    }

    if(leaderMark != null)
    {
      leaderMark.SetActive(isLeader);
    }
  }

}
