using UnityEngine;

namespace Y3
{
    /// <summary>Shows a serialized field in the inspector without letting it be edited; it changes nothing at run time.</summary>
    public class DisableAttribute : PropertyAttribute
    {
    }
}
