/*
 * Fills an inline skill cut-in with a character sprite, a skill name and an optional level.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleInlineCutInController : MonoBehaviour
{
    [SerializeField]
    Image charaImage = null;

    [SerializeField]
    Text skillName = null;

    [SerializeField]
    GameObject levelContainer = null;

    [SerializeField]
    Text levelNumber = null;

    public void Initialize(Sprite charaImage, string skillName, int level)
    {
        this.charaImage.sprite = charaImage;
        this.skillName.text = skillName;

        // Zero or negative levels hide the whole level container instead of showing a number; for
        // example, level 0 hides it and level 5 shows "5".
        if (level <= 0)
        {
            levelContainer.SetActive(false);
        }
        else
        {
            levelNumber.text = level.ToString();
            levelContainer.SetActive(true);
        }
    }

    void OnDestroy()
    {
        GameObject.Destroy(gameObject);
    }
}
