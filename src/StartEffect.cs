/*
 * Effect whose Duration comes from a serialized field, one second by default.
 */
using UnityEngine;

[System.Serializable]
public class StartEffect : Effect
{
    public override float Duration { get { return duration; } }

    [SerializeField]
    float duration = 1.0f;
}
