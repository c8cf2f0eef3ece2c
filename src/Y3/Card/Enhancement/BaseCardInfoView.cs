/*
 * Base for views that compare a card's stats before and after enhancement, with helpers shared by
 * subclasses. SetParam shows the new value, and when it rose it adds a green arrow, an outline and
 * the up color; otherwise it shows a gray arrow and black text. IsMaxView toggles the max markers,
 * and at max it fills the exp bar and blanks the after labels.
 */
using UnityEngine;
using UnityEngine.UI;
using Y3.Utils;
using Y3.View;
using Y3.Data;

namespace Y3.Card.Enhancement
{
	public abstract class BaseCardInfoView : MonoBehaviour
	{
		[SerializeField]
		protected Text beforeLv;

		[SerializeField]
		protected Text afterLv;

		[SerializeField]
		protected Text afterLvMax;

		[SerializeField]
		protected Text beforeHp;

		[SerializeField]
		protected Text afterHp;

		[SerializeField]
		protected Text beforeAtk;

		[SerializeField]
		protected Text afterAtk;

		[SerializeField]
		protected FillProgressBar expFill;

		[SerializeField]
		protected Image expMaxFill;

		[SerializeField]
		protected ImageSwapper elementImg;

		[SerializeField]
		protected Text expUp;

		[SerializeField]
		protected Text skillName;

		[SerializeField]
		protected Text skillLv;

		[SerializeField]
		protected ArrowImageHelper arrows;

		[SerializeField]
		protected Text lvMax;

		[SerializeField]
		protected Text atkMax;

		[SerializeField]
		protected Text hpMax;

		protected virtual void SetAfterLevel(int minLv, int maxLv)
		{
			afterLv.text = string.Format("{0}", minLv);
			afterLvMax.text = string.Format("/{0}", maxLv);
		}

		protected virtual void SetParam(int before, int after, Image img, Text text)
		{
			// The up color defaults to white.
			SetParam(before, after, img, text, ColorPreset.White);
		}

		protected virtual void SetParam(int before, int after, Image img, Text text, Color upColor)
		{
			// Only a strict rise counts. Before 10 and after 10 gives a gray arrow, no outline and
			// black text, while after 12 gives a green arrow and the up color.
			bool flag = after > before;
			arrows.SetArrowImage(img, flag);
			text.text = after.ToString();
			text.GetComponent<CircleOutline>().enabled = flag;
			text.color = (flag ? upColor : ColorPreset.Black);
		}

		protected void IsMaxView(bool isMax)
		{
			if (isMax)
			{
				expFill.Value = 1f;
				lvMax.gameObject.SetActive(true);
				atkMax.gameObject.SetActive(true);
				hpMax.gameObject.SetActive(true);
				expMaxFill.gameObject.SetActive(true);
				string empty = string.Empty;
				expUp.text = empty;
				afterAtk.text = empty;
				afterHp.text = empty;
				afterLvMax.text = empty;
				afterLv.text = empty;
			}
			else
			{
				lvMax.gameObject.SetActive(false);
				atkMax.gameObject.SetActive(false);
				hpMax.gameObject.SetActive(false);
				expMaxFill.gameObject.SetActive(false);
			}
			// The level, attack and hp arrows are set to gray in both branches.
			arrows.SetArrowImage(arrows.arrowLV, false);
			arrows.SetArrowImage(arrows.arrowAtk, false);
			arrows.SetArrowImage(arrows.arrowHp, false);
		}
	}
}
