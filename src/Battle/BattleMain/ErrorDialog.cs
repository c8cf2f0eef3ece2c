/*
 * Holds the dialog's title and description texts and sets each one separately; Close deactivates
 * the referenced dialog object, which may be a different object from this component's own.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Battle.BattleMain
{
public class ErrorDialog : MonoBehaviour
{
    [SerializeField]
    private GameObject errorDialog;
    [SerializeField]
    private Text title;
    [SerializeField]
    private Text description;

    public void SetTitle( string text )
    {
        this.title.text = text;
    }

    public void SetDescription( string text )
    {
        this.description.text = text;
    }

    public void Show()
    {
    }

    public void Show( string desc)
    {
    }

    public void Show(string title, string desc)
    {
    }

    public void Close()
    {
        this.errorDialog.SetActive( false );
    }
}
}
