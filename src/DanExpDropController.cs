/*
 * Multiplies a particle ball's start size by sizeFactors[size - 1], with size clamped to 1 through
 * sizeFactors.Length.
 */
using UnityEngine;

public class DanExpDropController : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem ball;

    [SerializeField]
    private float[] sizeFactors;

    public void Initialize(int size)
    {
        size = Mathf.Clamp(size, 1, sizeFactors.Length);
        ball.startSize *= sizeFactors[size - 1];
    }
}
