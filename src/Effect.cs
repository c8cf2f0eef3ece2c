/*
 * Drives one particle effect rooted at a GameObject through a show, time and fade cycle.
 * Initialize hides the root, repeated Play calls show it and then count elapsed frame time against
 * Duration, and repeated Quiet calls then wind it down. The particle systems under the root are
 * gathered once, on first use, and reused by Play and the deactivation steps.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class Effect
{
    public virtual float Duration { get; set; }

    public GameObject root;

    [SerializeField]
    bool forceInactive = false;

    float time = 0.0f;

    HashSet<ParticleSystem> particleSystemSet = null;

    /// <summary>
    /// Lazily caches the particle systems found under root on first access; systems added later are
    /// not picked up.
    /// </summary>
    HashSet<ParticleSystem> ParticleSystemSet
    {
        get
        {
            if (particleSystemSet != null)
            {
                return particleSystemSet;
            }

            var particleSystems = root.GetComponentsInChildren<ParticleSystem>();
            if (particleSystems == null)
            {
                return null;
            }

            particleSystemSet = new HashSet<ParticleSystem>(particleSystems);
            return particleSystemSet;
        }
    }

    public bool Initialize()
    {
        if (root == null)
        {
            return false;
        }

        root.SetActive(false);
        return true;
    }

    /// <summary>
    /// Meant to be called once per frame: the first call only activates the root and starts its
    /// particles, and later calls add Time.deltaTime; returns false once accumulated time reaches
    /// Duration.
    /// </summary>
    public bool Play()
    {
        if (root.activeSelf)
        {
            // update time
            time += Time.deltaTime;
        }
        else
        {
            // play
            root.SetActive(true);
            if (ParticleSystemSet != null)
            {
                foreach (var ps in ParticleSystemSet)
                {
                    ps.Play();
                }
            }
        }

        return time < Duration;
    }

    /// <summary>
    /// Tries in order: hide at once if forced, hide if no particles remain, otherwise stop emission
    /// so a later call can hide it.
    /// </summary>
    public void Quiet()
    {
        if (!root.activeSelf)
        {
            return;
        }

        if (ForceToDeactivate())
        {
            return;
        }

        if (Deactivate())
        {
            return;
        }

        DisableEmissionOfParticles();
    }

    bool ForceToDeactivate()
    {
        if (forceInactive)
        {
            root.SetActive(false);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns true when no system still emits or holds a live particle, letting existing particles
    /// finish before the root is hidden.
    /// </summary>
    bool Deactivate()
    {
        if (ParticleSystemSet == null)
        {
            return true;
        }

        var hasAny = ParticleSystemSet.Any((ps) =>
        {
            return ps.emission.enabled || (ps.particleCount >= 1);
        });
        if (!hasAny)
        {
            root.SetActive(false);
            return true;
        }

        return false;
    }

    void DisableEmissionOfParticles()
    {
        if (ParticleSystemSet == null)
        {
            return;
        }

        foreach (var ps in ParticleSystemSet)
        {
            var emission = ps.emission;
            emission.enabled = false;
        }
    }
}
