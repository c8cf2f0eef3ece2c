/*
 * Shows one item's icon, owned count and needed count, plus an optional name, background and
 * remaining count after spending. SetData first reactivates the object.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Y3.Entities;
using Y3.Itemlist;
using Y3.Data;
using Y3.Sound;
using Y3.Card.Evolution;
using Y3.Utils;

public class ItemCountDisplay : MonoBehaviour 
{

	[SerializeField]
	Image iconImage;

	[SerializeField]
	Text countLabel;

    [SerializeField]
    Text needCountLabel;

	[SerializeField]
	Image background;

	[SerializeField]
	Sprite[] sprites;

    [SerializeField]
    Text nameText;

    [SerializeField]
    Text resultCountLable;

    public void SetData(ItemCountData data)
    {
        Reset();
        iconImage.sprite = ResourceUtil.GetItemSprite(data.imageName);
        countLabel.text = data.GetDisplayQuantity().ToString();
        needCountLabel.text = data.needAmount.ToString();
        if (background != null)
        {
            // sprites[1] marks a shortfall, and sprites[0] means enough is owned.
            background.sprite = data.quantity < data.needAmount ? sprites[1] : sprites[0];
        }
        if (nameText != null)
        {
            nameText.text = data.name;
        }
        if (resultCountLable != null)
        {
            // For example, owning 3 when 5 are needed gives -2, shown in red; a count of 0 or more
            // uses the owned count's colour.
            var num = data.quantity - data.needAmount;
            resultCountLable.text = data.GetDisplayQuantity(num).ToString();

            if (num < 0)
            {
                resultCountLable.color = Color.red;
            }
            else
            {
                resultCountLable.color = countLabel.color;
            }
        }
	}

	void Reset()
	{
		SetActive (true);
	}

	public  void SetActive(bool boo)
	{
		gameObject.SetActive (boo);
	}
}
