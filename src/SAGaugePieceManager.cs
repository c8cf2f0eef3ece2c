/*
 * Exposes a gauge piece's charging-fill Image for SAGaugeManager to set.
 */
using UnityEngine;
using UnityEngine.UI;

public class SAGaugePieceManager : MonoBehaviour
{
    [SerializeField]
    private Image chargingFill;
    public Image ChargingFill
    {
        get { return this.chargingFill; }
    }
}
