/*
 * On Start, if this controller sits in any scene other than the card list scene, it loads the
 * start scene in its place.
 */
using UnityEngine;
using Y3.UI;
using Y3.Utils;
using Y3.View.Thumb;
using Y3.Scene;

namespace Y3.Card.Evolution
{
	public class CardListSceneRootController : GlobalNavSceneRootController
	{
		void Start ()
		{
			if (gameObject.scene.name !="App/Scenes/Card/CardListScene") {
				SceneTransfer.LoadSceneSingle ("App/Scenes/StartScene", null, null, true, false);
			}
		}

	}
}
