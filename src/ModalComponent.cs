using UnityEngine;

/// <summary>
/// A named part of a dialog (its title, text, buttons, its "base" root): ModalObject hands the parts to the
/// dialog's callbacks by ComponentName, and a button part closes the dialog as its ComponentDismiss says.
/// Switching the component off keeps its button from closing the dialog.
/// </summary>
public class ModalComponent : MonoBehaviour
{
    public enum ComponentDissmissEnum { None, Cancel, Success }

    [SerializeField]
    string componentName;
    [SerializeField]
    ComponentDissmissEnum componentDismiss;

    public string ComponentName
    {
        get { return componentName; }
        set { componentName = value; }
    }

    public ComponentDissmissEnum ComponentDismiss
    {
        get { return componentDismiss; }
        set { componentDismiss = value; }
    }

    /// <summary>The T of this part, on its object or under it.</summary>
    public T FetchComponent<T>() where T : Component
    {
        var found = GetComponents<T>();
        return found.Length > 0 ? found[0] : GetComponentInChildren<T>(true);
    }
}
