/*
 * Shows an element icon for a leader skill and opens a skill detail popup on press. SetupElement
 * picks a sprite by element value, and the press handler loads the detail modal prefab at its
 * natural size.
 */
using Y3.Data;
using Y3.UI;
using Y3.Utils;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Y3.Sound;
using UnityEngine.Events;

public class LeaderSkillItem : MonoBehaviour
{
    [SerializeField]
    Text skillName;

    [SerializeField]
    Image selfElement;

    [SerializeField]
    Sprite[] elementSprite;

    public void SetupData()
    {
    }

    public void SetupElement(Element elem)
    {
        // Element values are offset by one, so an element whose value is 1 uses elementSprite[0].
        selfElement.sprite = elementSprite[(int)elem - 1];
    }

    public void OnPressOpenSkillDetailDialog()
    {
        // The modal is built from the prefab at this resource path, given an empty init callback
        // and shown as a popup without scaling.
        var modal = new ModalObject("Layouts/Prefabs/Modal/Skill/SkillDetail");
        modal
            .OnInit((component, OnSuccess, OnFailure) =>
                {
                })
            .SetPreferedSize(ModalObject.ModalScaleEnum.NoScale)
            .ShowPopup();
    }
}
