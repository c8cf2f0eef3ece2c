using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Y3.Utils;
using Y3.Data;

public class RewardItem : MonoBehaviour, ModalBase
{
    /// <summary>
    /// 絵柄画像.
    /// </summary>
    [SerializeField]
    private Image star;

    /// <summary>
    /// 絵柄画像.
    /// </summary>
    [SerializeField]
    private Image receivedImage;

    /// <summary>
    /// サムネイル.
    /// </summary>
    [SerializeField]
    private ItemThumbnail thumb;



    public void Start()
    {
        // Pulses the received mark between scale 1 and 1.1 over one second in each direction,
        // repeating without end.
        receivedImage.transform.DOScale(new Vector3(1.1f, 1.1f, 1.1f), 1).SetEase(Ease.InOutCirc).SetLoops(-1, LoopType.Yoyo);
    }

    /// <summary>
    /// With no id the thumbnail is hidden. When id is set, amt must also be set, or amt.Value
    /// throws.
    /// </summary>
    public void SetupData(long? id, int cat, int? amt, bool recieved)//id:メダルID cat:カテゴリID amt:枚数
    {
        if (star != null)
        {
            // The star is white when received and grey when not.
            star.color = recieved ? Color.white : Color.grey;
        }

        ConvertUtil.SetActiveExt(receivedImage, recieved);

        if (thumb != null)
        {
            if (id.HasValue)
            {
                this.thumb.SetData(ResourceUtil.ConvertToMasterData(cat, id.Value));
                thumb.SetStack(amt.Value);
            }
            else
            {
                thumb.gameObject.SetActive(false);
            }
        }
    }
}
