/*
 * Fills a result panel's name, description and level labels from a component's master record, with
 * the description chosen by the component's current level.
 */
using Y3.Data;
using UnityEngine;
using UnityEngine.UI;

namespace Y3.BraveSystem
{
	public class ResultView : MonoBehaviour
	{
		[SerializeField]
		private Text nameTxt;

		[SerializeField]
		private Text datailTxt;

		[SerializeField]
		private Text levelTxt;

		[SerializeField]
		private Text msgTxt;

		public Button closeButton;

		public void SetData(BraveSystemComponentData data)
		{
			MasterBraveSystemComponentData master = data.MasterData();
			nameTxt.text = master.name;
			datailTxt.text = master.GetDescription(data.level);
			levelTxt.text = string.Format("Lv {0}", data.level);
		}
	}
}
