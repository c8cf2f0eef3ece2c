/*
 * Adds a switch button to the base image changer that cycles through several sprites belonging to
 * the selected entry.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Y3.Home
{
	public class StillImageChanger : Utils.BaseImageChanger
	{
		public const string StillImageTogglePath = "Layouts/prefabs/Home/StillImageToggle";

		[SerializeField]
		protected Button switchButton;

		private Dictionary<int, List<Sprite>> imageDict;
		private List<Sprite> stillEvolutionImages;
		private int imageIndex;

		protected void Awake(){
			switchButton.interactable = false;

			switchButton
				.OnClickAsObservable()
				.Subscribe(_ => {
					// A press stops automatic changing, shows the sprite at imageIndex for the
					// current entry, then advances the index with wraparound: with 3 sprites,
					// successive presses show 1, 2, 0, 1.
					StopAutoChangeImage();
					var sprites = imageDict[currentIndex];
					ChangeTargetImage(sprites[imageIndex]);
					imageIndex = ++imageIndex < sprites.Count ? imageIndex : 0;
				});
		}

		private void SetIgnorelayout(bool boo){
			foreach(var toggle in toggles){
				toggle.GetComponent<LayoutElement>().ignoreLayout = boo;
			}
		}

		protected override void ValueChange(int index){
			base.ValueChange(index);
			// Each selection restarts the cycle at 1, and the button accepts presses only when the
			// entry has more than one sprite; currentIndex must be a key in imageDict or the
			// lookup throws.
			imageIndex = 1;

			bool flag = false;
			var currentListCount = imageDict[currentIndex].Count;
			if(currentListCount > 1){
				flag = true;
			}

			switchButton.interactable = flag;
		}

		protected override void ChangeTargetImage(Sprite sprite){
			base.ChangeTargetImage(sprite);
		}
	}
}
