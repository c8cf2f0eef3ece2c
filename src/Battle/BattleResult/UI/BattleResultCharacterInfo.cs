/*
 * Shows one character row of the battle result: the experience bar, the card thumbnail and the
 * illustration. Setup stores the parameters, configures the experience info, builds the thumbnail
 * and marks the row enabled. Play runs the experience animation and spawns a copy of the level-up
 * object whenever expInfo reports a level-up. A row that is disabled or was never set up completes
 * Play at once and ignores Skip.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Y3;
using Y3.Data;
using Y3.Sound;
using Y3.Utils;
using BitmapFontRenderer;
using Battle.BattleMain;
using biscuit.Utils;
using DRAVILOR.Sound;

namespace Battle.BattleResult.UI
{
  public class BattleResultCharacterInfo : MonoBehaviour
  {
    [SerializeField]
    private GameObject levelupObject = null;

    [SerializeField]
    private BattleResultLevelExpInfo expInfo = null;
    private BattleResultCharaParameter p = null;

		// カードサムネイルルートオブジェクト
		public CardThumbnail cardThumbnailPrefab;
		public GameObject carcThumbnailRoot;
		CardThumbnail cardThumbnail;

    [SerializeField]
    private Image charaImage = null;

    /// <summary>
    /// Starts true, so a row that never had Setup called acts as disabled.
    /// </summary>
    private bool isDisable = true;

    public void Show(bool flg)
    {
      this.gameObject.SetActive(flg);
    }

    public void Disable()
    {
      isDisable = true;
      this.Show(false);
    }

    public void Play(Action cb)
    {
      if(isDisable)
      {
        // The callback runs synchronously, so a caller waiting on this row continues at once.
        cb();
        return;
      }

      // The second delegate is the level-up handler: it clones the inactive template under the
      // same parent with the same local position and scale, so each level-up shows its own copy.
      this.expInfo.Play(cb, () =>
      {
        BattleUtil.PlaySound(SEList.battle_se_085);

        var obj = Instantiate(levelupObject);

        obj.transform.SetParent(levelupObject.transform.parent);
        obj.transform.localPosition = levelupObject.transform.localPosition;
        obj.transform.localScale = levelupObject.transform.localScale;

        obj.SetActive(true);
      });
    }

    public void Skip()
    {
      if(isDisable)
      {
        return;
      }

      this.expInfo.Skip();
    }

    public void Setup(BattleResultCharaParameter p)
    {
      this.p = p;
      this.expInfo.Setup(p.prevLevel, p.currentLevel, p.maxLevel, p.addExp, p.currentExp, p.levelCategory);
      ChangeCharaImage(p);
      // The template stays hidden; only clones made in Play are shown.
      levelupObject.SetActive(false);
      isDisable = false;
    }

    /// <summary>キャラクターイラストを変更する</summary>
    private void ChangeCharaImage(BattleResultCharaParameter p)
    {
      // Each call makes a new thumbnail under the root, so calling Setup twice leaves two
      // thumbnails.
      cardThumbnail = Instantiate(cardThumbnailPrefab);
      cardThumbnail.transform.SetParent(carcThumbnailRoot.transform);
      cardThumbnail.transform.localScale = Vector3.one;
      cardThumbnail.transform.localPosition = Vector3.zero;
      cardThumbnail.gameObject.SetActive(true);

      var charaData = MasterDataStore.GetCardData(p.id);
      this.charaImage.sprite = GameResourceManager.Instance.GetCardCharacterImage(charaData.image_id);
      cardThumbnail.SetData(charaData);
      cardThumbnail.SetEvolutionBgs(false);
    }
  }
}
