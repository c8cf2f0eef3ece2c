/*
 * A MonoBehaviour implementing ModalBase that declares no members of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConfirmAutoFormationDialog : MonoBehaviour, ModalBase
{
}
