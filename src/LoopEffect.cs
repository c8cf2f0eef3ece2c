/*
 * Effect whose Duration is the loop time scaled by durationRate.
 */
using UnityEngine;

[System.Serializable]
public class LoopEffect : Effect
{
    [SerializeField]
    float durationRate = 1.0f;

    public void AllotDuration(float totalDuration)
    {
        Duration = totalDuration * durationRate;
    }
}
