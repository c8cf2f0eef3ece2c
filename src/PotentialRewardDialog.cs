/*
 * Shows a card's potential reward: the card's character and either the accessory granted by the
 * card's potential gift, with its name, or a fixed card background icon labelled "カード背景".
 */
using UnityEngine;
using UnityEngine.UI;
using DRAVILOR;
using DRAVILOR.Data;
using Y3.Utils;
using Y3.Data;


/// <summary>
/// ポテンシャル報酬モーダルダイアログ
/// </summary>
public class PotentialRewardDialog : MonoBehaviour , ModalBase
{
    /// <summary>
    /// キャラ
    /// </summary>
    [SerializeField]
    private SDCharacterController sdChara;
    /// <summary>
    /// 特別アイテム
    /// </summary>
    [SerializeField]
    private RectTransform itemComponent;
    /// <summary>
    /// アイテム名
    /// </summary>
    [SerializeField]
    private Text nameLabel;
    
    /// <summary>
    /// ポテンシャル報酬のアイテム, カード背景を表示させる
    /// </summary>
    /// <param name="card">カード情報</param>
    public void SetData(CardData card)
    {
        var cData = card.MasterData();
        sdChara.SdcharaImageID = cData.character_id;

        // A negative extra_image_potential means the reward is an accessory. The card's potential
        // gift is looked up, and that gift's content_id is resolved as accessory master data.
        if (cData.extra_image_potential < 0)
        {
            var gid = cData.potential_gift_id;
            var gData = MasterDataStore.GetGiftData(gid);
            var item = MasterDataStore.GetAccessoryData(gData.content_id);
            var obj = AccessoryThumbnail.Create(itemComponent, false);
            obj.SetData(item);
            nameLabel.text = item.name;
        }
        else // カード背景
        {
            // Otherwise the reward is a card background, shown with the shared background icon and
            // a fixed label.
            var obj = ItemThumbnail.Create(itemComponent, false);
            obj.SetImage(ResourceUtil.GetCardBackGroundIcon());
            nameLabel.text = "カード背景";
        }
    }
}
