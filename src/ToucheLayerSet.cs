using UnityEngine;

public class ToucheLayerSet : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// NameToLayer gives -1 when the "TouchCharaObject" layer is not defined in project
		// settings.
		this.gameObject.layer = LayerMask.NameToLayer("TouchCharaObject");
	}
}
