/*
 * Wraps a Toggle with a page number, a linked view and a title label. It styles the label by
 * on-state and lets ToggleTab exchange slots between two tabs through Swap.
 */
using UnityEngine;
using UnityEngine.UI;
using Y3.Data;
using Y3.Utils;
[RequireComponent(typeof(UnityEngine.UI.Toggle))]
public class Y3Toggle : MonoBehaviour
{
	public RectTransform ConnectedView;

	[HideInInspector]
	public Toggle Toggle;
	[HideInInspector]
	public bool IsOn{
		get{ return Toggle.isOn; }
		set{ Toggle.isOn = value; }
	}

	[Header ("Settings")]
	public int PageNo = -1;

	public string TitleText { get { return title.text; } private set { SetLabelText(value); } }

	public UnityEngine.UI.Toggle.ToggleEvent Callback;

	[Header ("Connetors")]
	[SerializeField]
	private UnityEngine.UI.Text title;

	private CircleOutline circle;

	// Use this for initialization
	public void Awake ()
	{
		Toggle = GetComponent<Toggle> ();
		if (title != null) {
			circle = this.title.GetComponent<CircleOutline>();
			if(circle != null)
			{
				circle.enabled = false;
				circle.EffectColor = ColorPreset.Brown;
			}
		}
		// Styling only happens when Callback is set: on shows the outline and white text, off
		// hides the outline and uses brown text, and then the value is forwarded to Callback.
		if (Callback != null) {
			Toggle.onValueChanged.AddListener ((x => {
                if (circle != null) circle.enabled = x;
				if(title != null) title.color = x ? Color.white : ColorPreset.Brown; 
				Callback.Invoke (x);
			}));
		}
	}

	public void SetLabelText (string text)
	{
		if(string.IsNullOrEmpty(text)) {return;}
		if (title != null) {
			title.text = text;
		} 
	}

	/// <summary>
	/// Exchanges page number, view, on-state and title text, and the on-state writes raise
	/// onValueChanged. Because SetLabelText ignores empty text, an empty title here leaves the
	/// other label unchanged.
	/// </summary>
	public void Swap (Y3Toggle toggle)
	{
		var tmpNo = this.PageNo;
		var tmpView = this.ConnectedView;
		var tmpOn = this.IsOn;
		this.PageNo = toggle.PageNo;
		this.ConnectedView = toggle.ConnectedView;
		this.IsOn = toggle.IsOn;
		toggle.PageNo = tmpNo;
		toggle.ConnectedView = tmpView;
		toggle.Toggle.isOn = toggle.IsOn = tmpOn;
		if (title != null) {
			var swapTemp = title.text;
			title.text = toggle.TitleText;
			toggle.SetLabelText (swapTemp); 
		} 
	}
	
}
