/*
 * Passes the text of the two input fields to an execute callback, and signals close through a
 * second callback; each action does nothing until its callback is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class InheritedMenu : MonoBehaviour {
	public delegate void InheritedExecuteDelegate(string id, string pass);
	public delegate void CloseDelegate();

	private InheritedExecuteDelegate onInheritedExecute;
	private CloseDelegate onClose;

	[SerializeField] InputField idInput;
	[SerializeField] InputField passInput;

	public void SetInheritedAction(InheritedExecuteDelegate func) {
		onInheritedExecute = func;
	}

	public void SetCloseAction(CloseDelegate func) {
		onClose = func;
	}

	public void InheritedAction() {
		if (onInheritedExecute != null) {
			// The field texts are read when the action fires, not when the callback is set.
			onInheritedExecute(idInput.text, passInput.text);
		}
	}

	public void CloseAction() {
		if (onClose != null) {
			onClose();
		}
	}
}
