using System;
using System.Collections;
using UnityEngine;

namespace biscuit.Scenario.UI
{
	/// <summary>
	/// Fades the screen through the IFade on its object (FadeUI): FadeOut takes its Range from 0 up
	/// to 1, covering the screen; FadeIn takes it back down to 0. The callback runs at the end.
	/// </summary>
	public class Fade : MonoBehaviour
	{
		Coroutine running;

		public void FadeIn(float duration, Action onEnd)
		{
			Play(1f, 0f, duration, onEnd);
		}

		public void FadeOut(float duration, Action onEnd)
		{
			Play(0f, 1f, duration, onEnd);
		}

		/// <summary>A new fade stops the one still running; that one's callback does not run.</summary>
		void Play(float from, float to, float duration, Action onEnd)
		{
			if (running != null) StopCoroutine(running);
			running = StartCoroutine(Run(GetComponent<IFade>(), from, to, duration, onEnd));
		}

		IEnumerator Run(IFade target, float from, float to, float duration, Action onEnd)
		{
			for (float t = 0f; t < duration; t += Time.deltaTime)
			{
				if (target != null) target.Range = Mathf.Lerp(from, to, t / duration);
				yield return null;
			}
			if (target != null) target.Range = to;
			running = null;
			if (onEnd != null) onEnd();
		}
	}
}
