/*
 * Start-style effect whose exit time is subtracted from the loop time budget.
 */
using UnityEngine;

[System.Serializable]
public class StopEffect : StartEffect
{
    public float ExitTime { get { return exitTime; } }

    [SerializeField]
    float exitTime = 1.0f;
}
