/*
 * Simple popup that shows a title and body text set through SetPopupView and destroys its own
 * GameObject when the close button is pressed.
 */
using UnityEngine;
using UnityEngine.UI;

public class TradeInformationPopupView : MonoBehaviour
{
    [SerializeField] Button btnClose;
    [SerializeField] Text txtTitle;
    [SerializeField] Text txtContent;

	void Start () 
    {
        btnClose.onClick.AddListener(() => Hide());
	}

    void Update()
    {
    }

    public void SetPopupView(string title, string content)
    {
        txtTitle.text = title;
        txtContent.text = content;
    }

    void Hide()
    {
        if (null != gameObject)
        {
            Destroy(gameObject);
        }
    }

}
