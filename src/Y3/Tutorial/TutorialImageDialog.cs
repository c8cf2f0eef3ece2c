/*
 * Extends the base tutorial dialog with a title, an optional image and a row of dot toggles
 * marking the current page. SetupDot destroys the old dots and creates one per page from a prefab
 * that is loaded from Resources once and then reused. UpdatePage turns on only the dot for the
 * given page. dotList is null until SetupDot runs, so calling UpdatePage earlier throws.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace Y3.Tutorial
{
	public class TutorialImageDialog : TutorialBaseDialog
	{
		[SerializeField] protected Text title;
		[SerializeField] protected Image mainImage;
		[SerializeField] protected RectTransform dotContainer;

		protected List<Toggle> dotList;

		private Toggle _dot;
		protected Toggle dot 
		{
			get {
				if (_dot == null) {
					_dot = Resources.Load<Toggle> ("Layouts/Prefabs/Tutorial/DialogDot");
				}
				return _dot;
			}
		}

		protected override void Awake ()
		{
			base.Awake ();
		}

		protected override void UpdatePage (int index)
		{
			base.UpdatePage (index);

			dotList.ForEach (dot => dot.isOn = false);
			// Page indexes are 1-based here, so page 1 lights dotList[0]. An index of 0, or one
			// above the dot count, throws.
			dotList[index-1].isOn = true;
		}

		protected override void SetupDot ()
		{
			foreach (Transform child in dotContainer) {
				GameObject.Destroy (child.gameObject);
			}
			dotList = new List<Toggle> ();
			for (int i = 0; i < totalPages; i++) {
				dotList.Add (GameObject.Instantiate (dot, dotContainer, false) as Toggle);
			}
		}

		protected override void SetPageData(PageData pageData)
		{
			base.SetPageData (pageData);
			title.text = pageData.title;

			var activeValue = pageData.image_path != null;
			mainImage.gameObject.SetActive (activeValue);
			if (activeValue) {
				// image_path must be a numeric string, because long.Parse throws otherwise.
				mainImage.sprite = biscuit.Utils.SingletonMonoBehaviour<GameResourceManager>.Instance.GetTutorialImage(long.Parse(pageData.image_path));
			}
		}
	}
}
