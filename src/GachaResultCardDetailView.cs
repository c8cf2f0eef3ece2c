/*
 * Shows one card's details in a popup panel. SetData fills the id label, the name with its
 * potential and the master-data description. Open pops the panel in with a scale tween, and Close
 * hides it.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DRAVILOR.Data;
using System.Text;
using Y3.Data;

public class GachaResultCardDetailView : MonoBehaviour
{
    [SerializeField]
    private Image characterImage = null;
    [SerializeField]
    private Text characterImageFileName = null;
    [SerializeField]
    private Text characterName = null;
    [SerializeField]
    private Text description = null;
    [SerializeField]
    private Button closeBtn = null;

    public Button CloseBtn { get { return closeBtn; } }

    // Cardデータ表示
    public void Open()
    {
        gameObject.SetActive(true);
        transform.localScale = Vector3.zero;
        // Scales from zero to full size over 0.3 seconds, and the OutBack ease overshoots slightly
        // before settling.
        transform.DOScale(new Vector3(1f, 1f, 1f), 0.3f).SetEase(Ease.OutBack);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }

    public void SetData(CardData data)
    {
        SetUnitImage((int)data.id);
        SetUnitName(data);
        SetDescription(data.MasterData().description);
    }

    private void SetUnitImage(int unit_id)
    {
        StringBuilder fileName = new StringBuilder();
        // Only the card id is written, as text into the file-name label; for example, id 105 shows
        // "105".
        fileName.Append(unit_id.ToString());

        characterImageFileName.text = fileName.ToString();
    }

    private void SetUnitName(CardData data)
    {
        StringBuilder name = new StringBuilder();
        // For example, a master name "Knight" with potential 3 shows "Knight +3".
        name.AppendFormat("{0} +{1}", data.MasterData().name, data.potential);
        characterName.text = name.ToString();
    }

    private void SetDescription(string description)
    {
        this.description.text = description;
    }

}
