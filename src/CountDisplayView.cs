/*
 * Writes a count into its Text, if one is assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class CountDisplayView : MonoBehaviour
{
    [SerializeField]
    Text text;
    public void SetCount(int count)
    {
        if (text != null)
        {
            text.text = count.ToString();
        }
    }
}
