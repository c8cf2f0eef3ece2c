using UnityEngine;

namespace Y3.View.Thumb
{
    /// <summary>The base of the list screens' menu buttons and toggles (MenuButton, MenuToggle).</summary>
    public abstract class BaseButton<T> : MonoBehaviour where T : BaseButton<T>
    {
    }
}
