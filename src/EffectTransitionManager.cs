/*
 * Plays a start effect, then the loop effects, then a stop effect, one at a time in sequence. Each
 * frame the head of the queue is played; when its Play returns false it moves to a set of finished
 * effects. Every finished effect is quieted each frame. Once the queue is empty and no finished
 * effect's root is still active, this component destroys its own GameObject.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EffectTransitionManager : MonoBehaviour
{
    [SerializeField]
    StartEffect startEffect;

    [SerializeField]
    LoopEffect[] loopEffects;

    [SerializeField]
    StopEffect stopEffect;

    public float totalDuration = 3.0f;

    Queue<Effect> playlistQueue = new Queue<Effect>();

    HashSet<Effect> inactiveListSet = new HashSet<Effect>();

    void Start()
    {
        AllotLoopDuration();

        AddToPlaylist(startEffect);
        AddToPlaylist(loopEffects);
        AddToPlaylist(stopEffect);
    }

    void Update()
    {
        Play();
        Deactivate();
        Destroy();
    }

    /// <summary>
    /// Example: totalDuration 3, start duration 1 and stop exit time 1 leave 1 second, and each
    /// loop gets 1 times its durationRate; a negative remainder becomes 0.
    /// </summary>
    void AllotLoopDuration()
    {
        var totalLoopDuration = totalDuration - (startEffect.Duration + stopEffect.ExitTime);
        if (totalLoopDuration < 0.0f)
        {
            totalLoopDuration = 0.0f;
        }
        loopEffects.ToList()
            .ForEach((effect) => { effect.AllotDuration(totalLoopDuration); });
    }

    /// <summary>
    /// Rejects an effect whose root is already queued or whose root is null; Initialize also hides
    /// the root.
    /// </summary>
    bool AddToPlaylist(Effect effect)
    {
        if (ContainsInPlaylist(effect) || !effect.Initialize())
        {
            return false;
        }

        playlistQueue.Enqueue(effect);
        return true;
    }

    /// <summary>
    /// Keeps enqueuing after a rejection and only reports false overall.
    /// </summary>
    bool AddToPlaylist(Effect[] effects)
    {
        var success = true;

        foreach (var effect in effects)
        {
            if (ContainsInPlaylist(effect) || !effect.Initialize())
            {
                success = false;
                continue;
            }
            playlistQueue.Enqueue(effect);
        }

        return success;
    }

    bool ContainsInPlaylist(Effect effect)
    {
        foreach (var e in playlistQueue)
        {
            if (e.root == effect.root)
            {
                return true;
            }
        }

        return false;
    }

    void Play()
    {
        if (playlistQueue.Count == 0)
        {
            return;
        }

        if (!playlistQueue.Peek().Play())
        {
            TransitionToNextEffect();
        }
    }

    void TransitionToNextEffect()
    {
        var effect = playlistQueue.Dequeue();
        inactiveListSet.Add(effect);
    }

    void Deactivate()
    {
        if (inactiveListSet.Count == 0)
        {
            return;
        }

        inactiveListSet
            .ToList()
            .ForEach((effect) => { effect.Quiet(); });
    }

    /// <summary>
    /// Waits until every queued effect has finished and each finished root has been hidden.
    /// </summary>
    void Destroy()
    {
        if (playlistQueue.Count >= 1)
        {
            return;
        }

        var isActiveInEachEffect = inactiveListSet.Any((effect) =>
        { return effect.root.activeSelf; });

        if (!isActiveInEachEffect)
        {
            Destroy(gameObject);
        }
    }
}
