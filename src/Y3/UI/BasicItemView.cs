/*
 * List row view with public Text, Image and Button references; SetParam writes the title and
 * number text and shows the new badge only when isNew is true.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Y3.UI {
    public class BasicItemView : MonoBehaviour {

        [SerializeField] public Text titleTxt;
        [SerializeField] public Text numberTxt;
        [SerializeField] public Image newImg;
        [SerializeField] public Button button;

        public void SetParam(string title, string number, bool isNew = false){
            titleTxt.text = title;
            numberTxt.text = number;
            newImg.gameObject.SetActive(isNew);
        }
    }
}
