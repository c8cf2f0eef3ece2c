/*
 * Cuts an attached input field's text down to the serialized character limit when editing ends; a
 * limit of zero or less leaves text as typed.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(InputField))]
public class InputFieldLimit : MonoBehaviour {
    [SerializeField]
    private int characterLimit;

    private InputField input;

    void Awake() {
        input = GetComponent<InputField>();

        if(input != null) {
            input.onEndEdit.AddListener(val=> {
                string newVal = val;

                // For example, with a limit of 5, "abcdefg" becomes "abcde".
                if (characterLimit > 0 && val.Length > characterLimit) {
                    newVal = val.Substring(0, characterLimit);
                }
                input.text = newVal;
			});
        }
    }
}
