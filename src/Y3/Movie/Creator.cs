/*
 * Prepares a GameObject for movie playback by putting a full-resolution black backdrop behind it
 * and adding the Player component.
 */
using biscuit.Movie;
using CriMana;
using UnityEngine;
using UnityEngine.UI;
using Y3.Config;



namespace Y3.Movie{
	/// <summary>
	/// Creator
	/// ムービー コンポーネントを作る
	/// </summary>
	public class Creator : CreatorBase
	{
		public const string BackScreenName = "MovieBackScreen";

		/// <summary>
		///  ムービー コンポーネントを作る
		/// </summary>
		public override void AddMovieComponent(GameObject target)
		{


			//黒でムービー画面を作る
			{
				Transform Parent = target.transform.parent;

				// When the target has a parent, the black screen is appended under it. The target
				// is then moved just after it so the movie draws on top. Player.ExpandByScreen
				// later finds the backdrop by this name.
				if (Parent)
				{
					GameObject TargetScreen = new GameObject();
					Image Image = TargetScreen.AddComponent<Image>();

					Image.color = Color.black;
					Image.GetComponent<RectTransform>().sizeDelta = SystemConfig.Resolution;
					TargetScreen.transform.position = new Vector3(0f, 0f, 0f);
					TargetScreen.transform.SetParent(Parent);
					TargetScreen.name = BackScreenName;

					target.transform.SetSiblingIndex(TargetScreen.transform.GetSiblingIndex() + 1);

				}

				//player
				Graphic MyImage = target.GetComponent<Graphic>();
				// A RawImage is added only when the target has no Graphic yet.
				if (MyImage == null)
				{
					target.AddComponent<RawImage>();
				}

				target.AddComponent<Player>();

			}






		}



	}

}
