/*
 * Extends the paged tutorial dialog so that each page also shows its title and, when the page has
 * an image path, a sprite loaded through the battle game controller's resource manager. Pages
 * without an image path hide the image.
 */
using UnityEngine;
using UnityEngine.UI;
using Y3.Tutorial;

namespace Battle.BattleMain
{
	public class BattleTutorialImageDialog : BattleTutorialBaseDialog
	{
		/// <summary>
		/// タイトル
		/// </summary>
		[SerializeField]
		protected Text title;

		/// <summary>
		/// メイン画像
		/// </summary>
		[SerializeField]
		protected Image mainImage;

		/// <summary>
		/// 初期化
		/// </summary>
		protected override void Awake ()
		{
			base.Awake ();
		}

		/// <summary>
		/// 画像をセット
		/// </summary>
		/// <param name="pageData">Page data.</param>
		protected override void SetPageData (PageData pageData)
		{
			base.SetPageData (pageData);
			title.text = pageData.title;

			bool boo = pageData.image_path != null;
			mainImage.gameObject.SetActive(boo);

			if (boo) {
				Y3.GameResourceManager resourceManager = BattleMainSceneController.GameController.ResourceManager;
				// Path and key both wrap the same image path. For example, "arrow" gives path
				// "tutorial/arrow" and key "tutorial_arrow".
				string path = string.Format ("tutorial/{0}", pageData.image_path);
				string key = string.Format ("tutorial_{0}", pageData.image_path);
				mainImage.sprite = resourceManager.GetResource<Sprite> (path, key);
			}
		}
	}
}
