/*
 * Sets up a battle skill cut-in from a character texture, skill type, name and level. When the
 * OnCutscene event arrives it either calls the completion callback directly or spawns a numbered
 * cutscene prefab and passes the callback on to it. Initialize must run before OnCutscene so that
 * cutsceneID and callback are set. Destroying this object also hides its parent.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Battle.BattleMain;
using Y3.Sound;
using DRAVILOR.Sound;

public class BattleCutinController : MonoBehaviour
{

    /// <summary>
    /// Null means there is no cutscene prefab; InstantiateCutscene then calls the callback itself.
    /// </summary>
    private int? cutsceneID = null;

    [SerializeField]
    RawImage frontCharaImage = null;

    [SerializeField]
    RawImage backCharaImage = null;

    [SerializeField]
    Image skillPlateImage = null;

    [SerializeField]
    Image skillTypeImage = null;

    [SerializeField]
    Text skillNameText = null;

    [SerializeField]
    Sprite attackPlateSprite = null;

    [SerializeField]
    Sprite healingPlateSprite = null;

    [SerializeField]
    Sprite recoveryPlateSprite = null;

    [SerializeField]
    Sprite attackIconSprite = null;

    [SerializeField]
    Sprite healingIconSprite = null;

    [SerializeField]
    Sprite recoveryIconSprite = null;

    System.Action callback = null;

    void OnCutscene()
    {
        InstantiateCutscene();
    }

    void OnDestroy()
    {
        // Hides the parent object, if any, along with this one.
        if (transform.parent != null)
        {
            transform.parent.gameObject.SetActive(false);
        }


        this.gameObject.SetActive(false);
        GameObject.Destroy(gameObject);
    }

    public void Initialize(int? cutsceneID, Texture2D charaTexture, SkillType skillType, string skillName, int skillLv, System.Action endFunc)
    {
        this.cutsceneID = cutsceneID;
        frontCharaImage.texture = charaTexture;
        backCharaImage.texture = charaTexture;

        // Picks matching plate and icon sprites; a value not listed leaves the current sprites
        // unchanged.
        switch (skillType)
        {
            case SkillType.Attack:
                skillPlateImage.sprite = attackPlateSprite;
                skillTypeImage.sprite = attackIconSprite;
                break;
            case SkillType.Healing:
                skillPlateImage.sprite = healingPlateSprite;
                skillTypeImage.sprite = healingIconSprite;
                break;
            case SkillType.Recovery:
                skillPlateImage.sprite = recoveryPlateSprite;
                skillTypeImage.sprite = recoveryIconSprite;
                break;
            default:
                break;
        }

        // Shrinks the "Lv." label with rich-text size markup; for example, name "Slash" at level 3
        // renders as Slash, then a smaller Lv., then 3.
        skillNameText.text = skillName + "<size=80>Lv.</size>" + skillLv;
        // The stored callback is either run by InstantiateCutscene or handed to the spawned
        // prefab.
        callback = endFunc;

        BattleUtil.PlaySound(SEList.battle_se_034);
    }

    void InstantiateCutscene()
    {
        Debug.Log("InstantiateCutscene:cutsceneID=" + cutsceneID);
        // With no cutscene id the sequence ends here: the callback runs immediately and nothing is
        // spawned and no second sound plays.
        if (cutsceneID == null)
        {
            Debug.Log("InstantiateCutscene Healing or Recovery");
            if (callback != null)
            {
                callback();
            }

            return;
        }

        // The id is zero-padded to three digits, so id 7 loads Battle_Screen_Cutscene_007 from a
        // Resources folder.
        string path = string.Format("Effects/Prefabs/Battle_Screen_Cutscene_{0:000}", cutsceneID);
        Debug.Log("<color=cyan>Cutin</color> Path:" + path);
        var prefab = (Resources.Load(path));
        var obj = (GameObject)Instantiate(prefab);
        // The spawned cutscene takes over the callback, so this controller does not invoke it on
        // this path.
        obj.GetComponent<SkillCutsceneController>().SetCallback(callback);

        BattleUtil.PlaySound(SEList.battle_se_067);
    }

    /// <summary>
    /// Values start at 1, so a default SkillType of 0 falls into the default branch of Initialize.
    /// </summary>
    public enum SkillType
    {
        Attack = 1,
        Healing = 2,
        Recovery = 3,
    }
}
