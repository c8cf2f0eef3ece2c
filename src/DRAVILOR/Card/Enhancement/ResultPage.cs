/*
 * Shows the outcome of one card enhancement. Setup takes a Model with the server result, the card
 * as it was before, the enhancement item used and a quantity. It fills the title, the card
 * thumbnail, the result view and the item and familiarity panel, and starts their tweens. Awake
 * must run before Setup, because it records the resting position that the familiarity gain label
 * slides back to. Setup ends by setting EnableContinueEnhance and the close button's state from
 * whether the item is still held and whether the card has reached the cap this item raises.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

using DRAVILOR.Data;
using Y3.Entities;
using Y3.Utils;
using DRAVILOR.Sound;
using Y3.Card;
using Y3.Card.Enhancement;
using Y3.Data;
using Y3;
using Y3.Sound;

namespace DRAVILOR.Card.Enhancement {
  public class ResultPage : MonoBehaviour, ModalBase {
    /// <summary>
    /// Set only by Setup. It is true unless the item is no longer held or the card has reached the
    /// level or skill cap that the item raises.
    /// </summary>
    public bool EnableContinueEnhance { get; private set; }

    // CardThumbnail.prefab
    [SerializeField]
    private RectTransform cardTarget = null;
    private CardThumbnail card;

    // ThumbWithName.prefab
    [SerializeField]
    private Thumb completeItemPrefab = null;
    // Text
    [SerializeField]
    private Text titleTxt = null;
    // CongratBigHit ImageObject
    [SerializeField]
    private Transform bighitIcon = null;

    // CardResultInfo.prefab
    [SerializeField]
    private ResultInfoView cardResult = null;
    // ItemResultInfo.prefab
    [SerializeField]
    private ItemInfoView itemResult = null;

    public struct Model{
      public EnhancementResultEntitiy result;
      public CardData oldCard;
      public EnhancementItemData sourceItem;
      public int itemQuantity;
    }

    /// <summary>
    /// Resting local positions captured in Awake; only the familiarity gain label is stored, and
    /// Setup reads it, so Awake must have run first.
    /// </summary>
    private Dictionary<MonoBehaviour, Vector3> pos;
    protected void Awake() {
      pos = MotionUtil.GetLocalPositions(new MonoBehaviour[]{itemResult.upFamiliarity});
    }

    public void Setup(Model data) {
      var model = data;
      var result = model.result.card_enhancement;
      var equippedItem = model.sourceItem.MasterData();
      var item = MasterDataStore.GetNoodleData(result.noodle_master_id);

      // タイトル
      if(result.big_hit) {
        titleTxt.text = ConvertUtil.ConvertToString(TextData.IDs.Card_Enh_Result2_title);
        // On a big hit the title grows to 1.2 over 0.4 seconds; otherwise a zero-length tween
        // snaps it back to 1, so a reused page does not keep the enlarged scale.
        titleTxt.transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), (float)0.4);
      }
      else {
        titleTxt.text = ConvertUtil.ConvertToString(TextData.IDs.Card_Enh_Result1_title);
        titleTxt.transform.DOScale(Vector3.one, 0);
      }
      bighitIcon.gameObject.SetActive(result.big_hit);
      // The level-up sound plays only when the level rose compared with the card before
      // enhancement.
      if(result.card.level > model.oldCard.level) {
        Conductor.PlaySE(SEList.system_se_017);
      }

      // カード
      card = CardThumbnail.Create(cardTarget, false);
      card.SetData(result.card);
      card.SetDisplayMode(CardThumbnail.DisplayMode.Enhancement);
      cardResult.SetData(model.result, model.oldCard);

      // 素材
      itemResult.familiarityRank.text = "" + result.character_familiarity.rank;
      itemResult.familiarityFill.fillAmount = LogicUtil.GetFamiliarityPercentage(
          result.character_familiarity.rank,
          result.character_familiarity.familiarity
          );
      // The gain is after minus before; for example, a before value of 120 and an after value of
      // 150 show "+ 30".
      itemResult.upFamiliarity.text = "+ " + (result.character_familiarity.familiarity - result.character_familiarity.before_familiarity);
      itemResult.itemName.text = item.name;
      itemResult.itemCount.text = "<size=36></size>" + model.itemQuantity;
      itemResult.upFamiliarity.transform.FadeIn(0.2f, 0.5f);
      itemResult.charaImg.sprite = biscuit.Utils.SingletonMonoBehaviour<GameResourceManager>.Instance.GetSDCharacterImage(result.cooking_character_master_id);
      itemResult.SetThumbnail(item.image_id, equippedItem.GetFrameIndex(), equippedItem.GetBgIndex());
      // The label jumps 25 units below its resting Y at once, then after 0.5 seconds slides back
      // up over 0.3 seconds alongside the fade-in.
      itemResult.upFamiliarity.transform.DOLocalMoveY(pos[itemResult.upFamiliarity].y - 25, 0);
      itemResult.upFamiliarity.transform.DOLocalMoveY(pos[itemResult.upFamiliarity].y, (float)0.3).SetEase(Ease.OutCubic).SetDelay(0.5f);

      EnableContinueEnhance = true;
      // Continuing is blocked when the item's ID is no longer in the store, for example after its
      // last unit is used.
      if(!DataStore.EnhancementItemData.ContainsKey(model.sourceItem.ID())) {
        EnableContinueEnhance = false;
        cardResult.closeButton.interactable = false;
      } else {
        var enhanceItem = DataStore.EnhancementItemData[model.sourceItem.ID()];
        // Items with a skill potential of 1 or more are checked against the active skill's
        // level_max; other items are checked against the card's max_level.
        if(enhanceItem.active_skill_level_potential >= 1) {
          var limit = MasterDataStore.GetActiveSkillData(result.card.active_skill_id).level_max;
          if(result.card.active_skill_level >= limit) {
            EnableContinueEnhance = false;
            cardResult.closeButton.interactable = false;
          }
        }else {
          var cardMaster = result.card.MasterData();
          if(result.card.level >= cardMaster.max_level) {
            EnableContinueEnhance = false;
            cardResult.closeButton.interactable = false;
          }
        }
      }
    }
  }
}
