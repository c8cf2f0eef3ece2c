/*
 * Modal dialog whose Setup puts the given text into its description label.
 */
using UnityEngine;
using UnityEngine.UI;

public class MaintenanceDialog : MonoBehaviour, ModalBase
{
    [SerializeField]
    Text description;

    public void Setup(string text)
    {
        description.text = text;
    }
}
