using UnityEngine;

namespace Y3.View
{
    /// <summary>The view of a character icon's attribute details; the deck pages import its members statically.</summary>
    public class CharacterIconAttributeDetailView : MonoBehaviour
    {
    }
}
