/*
 * Holds the parts of a modal list dialog: its title, header and footer texts, a RecycleScrollView
 * and three buttons, for other code to fill in.
 */
using UnityEngine;
using UnityEngine.UI;
using Y3.UI;

namespace DRAVILOR.UI
{
	public class ScrollViewDialog : MonoBehaviour, ModalBase
	{

		[SerializeField]
		public ExText title;

		[SerializeField]
		public Text headerMsg;

		[SerializeField]
		public Text footerMsg;


		[SerializeField]
		public RecycleScrollView scrollView;

		[SerializeField]
		public Button okButton;

		[SerializeField]
		public Button cancelButton;

		[SerializeField]
		public Button attentionButton;

		void Awake()
		{
			// Header and footer start blank and the attention button starts hidden, so each
			// appears only when a caller sets it.
			footerMsg.text = headerMsg.text = string.Empty;
			attentionButton.gameObject.SetActive (false);
		}
	}

}
