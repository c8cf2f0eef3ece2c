using UnityEngine;
using UnityEngine.UI;
using biscuit.Scenario.Common;

namespace biscuit.Scenario.Effect
{
	/// <summary>
	/// The transformation effect's prefab: Setup puts the character's transformation image
	/// (DataLoader.LoadTransCharacterImage, named by the character's two-digit id) into its images.
	/// </summary>
	public class CharacterTransformController : MonoBehaviour
	{
		[SerializeField]
		Image[] characterImages = new Image[0];

		public void Setup(int characterId)
		{
			var sprite = DataLoader.LoadTransCharacterImage(characterId.ToString("d2"));
			foreach (var image in characterImages)
			{
				image.sprite = sprite;
			}
		}
	}
}
