using System.Linq;
using UnityEngine;

public class EffectScaler : MonoBehaviour
{
    [SerializeField]
    private float scaleFactor = 1f;

    // Use this for initialization
    void Start()
    {
        Scale(scaleFactor);
    }

    public void Initialize(float scaleFactor = 1f)
    {
        // This only has an effect if called before Start, which applies the scale once.
        this.scaleFactor = scaleFactor;
    }

    void Scale(float scaleFactor)
    {
        transform.localScale *= scaleFactor;

        var list = GetComponentsInChildren<ParticleSystem>(true)
            .Where(ps => ps.scalingMode == ParticleSystemScalingMode.Local);

        // These systems then use the hierarchy scale, including the root scale just
        // applied.
        foreach (var ps in list)
            ps.scalingMode = ParticleSystemScalingMode.Hierarchy;
    }
}
