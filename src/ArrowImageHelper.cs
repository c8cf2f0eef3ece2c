/*
 * Swaps an Image's sprite between a gray and a green arrow, and exposes four arrow images for
 * callers to target.
 */
using UnityEngine;
using UnityEngine.UI;

public class ArrowImageHelper : MonoBehaviour
{
	public Image arrowHp;

	public Image arrowAtk;

	public Image arrowLV;

	public Image arrowSkill;

	[SerializeField]
	protected Sprite arrowGray;

	[SerializeField]
	protected Sprite arrowGreen;

	public void SetArrowImage(Image target, bool isGreen)
	{
		target.sprite = ((!isGreen) ? arrowGray : arrowGreen);
	}
}
