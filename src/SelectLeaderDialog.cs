/*
 * Fills a leader-selection modal for one card: a new thumbnail instance under thumbSlot, the
 * master description and name, a skill label with the active skill id, and an element bar sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectLeaderDialog : MonoBehaviour, ModalBase
{
    [SerializeField]
    CardThumbnail thumbPrefab;

    [SerializeField]
    RectTransform thumbSlot;

    [SerializeField]
    Text secondNameLabel;

    [SerializeField]
    Text charaNameLabel;

    [SerializeField]
    Text SkillNameLabel;

    [SerializeField]
    Text SKillDescLabel;

    [SerializeField]
    Image ElementBar;

    [SerializeField]
    Sprite[] ElementBarSprites;

    public void SetData(Y3.Data.CardData data)
    {
        // Each call adds another thumbnail, and none is removed.
        var instance = Instantiate(thumbPrefab, thumbSlot, false) as CardThumbnail;
        instance.SetData(data);
        secondNameLabel.text = data.MasterData().description;
        charaNameLabel.text = data.MasterData().name;
        SkillNameLabel.text = "スキル〇〇 LV " + data.active_skill_id;
        // Element is 1-based, so element 1 uses the first sprite.
        ElementBar.sprite = ElementBarSprites[data.MasterData().element-1];
    }
}
