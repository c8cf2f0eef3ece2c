using System;
using System.Collections;
using UnityEngine;

namespace Y3.Scene
{
    /// <summary>
    /// The transition layer under a scene's root canvas: the canvas fades in as the scene comes and out
    /// before it is unloaded.
    /// </summary>
    public class SceneTransitionRoot : MonoBehaviour
    {
        public enum TRANSITION_TYPE { NONE, FADE }

        public const float FadeSeconds = 0.25f;

        public void SceneIn(TRANSITION_TYPE type, Action onComplete)
        {
            if (type == TRANSITION_TYPE.NONE || !isActiveAndEnabled) onComplete?.Invoke();
            else StartCoroutine(Fade(0f, 1f, onComplete));
        }

        /// <summary>Tells whether it will call onComplete: with no transition the caller goes on by itself.</summary>
        public bool SceneOut(TRANSITION_TYPE type, Action onComplete)
        {
            if (type == TRANSITION_TYPE.NONE || !isActiveAndEnabled) return false;
            StartCoroutine(Fade(1f, 0f, onComplete));
            return true;
        }

        IEnumerator Fade(float from, float to, Action onComplete)
        {
            var target = transform.parent != null ? transform.parent.gameObject : gameObject;
            var group = target.GetComponent<CanvasGroup>();
            if (group == null) group = target.AddComponent<CanvasGroup>();
            for (float t = 0; t < FadeSeconds; t += Time.deltaTime)
            {
                group.alpha = Mathf.Lerp(from, to, t / FadeSeconds);
                yield return null;
            }
            group.alpha = to;
            onComplete?.Invoke();
        }
    }
}
