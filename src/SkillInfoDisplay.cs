/*
 * Shows a skill's name with an optional level, its description, the localized category name, and
 * the category's icon and board sprites.
 */
using UnityEngine;
using UnityEngine.UI;
using Y3.Data;
using Y3.Utils;

public class SkillInfoDisplay : MonoBehaviour
{
	public Text nameLabel;
	public Text detailLabel;
	public Text categoryLabel;

	public Image categoryIcon;
	public Image categoryBoard;


	public Sprite[] iconSprite;
	public Sprite[] bordSprite;

	public GameObject friendSkillNotice;

	public void SetData (SkillCategory category, string name, string detail, int level=0)
	{
		string lv;
		// A level of 0 or less leaves the name bare; level 3 gives "name Lv.3".
		if (level > 0) {
			lv = string.Format (" Lv.{0}", level);
			nameLabel.text = name + lv;
		} else {
			nameLabel.text = name;
		}
		detailLabel.text = detail;
        categoryLabel.text = Y3.Utils.TextData.Get(SkillSettings.displayNames[category]).text;
        // Category values count from 1, so category 1 picks sprite index 0; both sprite arrays
        // need an entry for each category value.
        var skillCategoryCount = (int)category - 1;
		categoryIcon.sprite = iconSprite [skillCategoryCount];
		categoryBoard.sprite = bordSprite [skillCategoryCount];
	}

}
