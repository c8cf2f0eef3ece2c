using System;
using biscuit.Scenario.Common;
using Y3.Sound;

namespace Y3.Scenario
{
	/// <summary>
	/// The scenario's sound through CRI (Conductor): the scenario scene adds the cue sheets
	/// (adv_bgm, adv_se and the scenario's own voices) before the scenario starts, so registering a
	/// sound loads nothing and its callback runs at once. Volumes are the player's settings, so the
	/// scenario's volume arguments are not applied.
	/// </summary>
	public class AudioManager : biscuit.Utils.SingletonMonoBehaviour<AudioManager>, IAudioManager
	{
		public void InitializeExt()
		{
			Conductor.Initialize();
		}

		public void Cleanup()
		{
			Conductor.StopBGM();
			Conductor.StopAllSE();
			Conductor.StopAllVOICE();
		}

		public void RegistBGM(string filename, Action onRegistered = null) { Registered(onRegistered); }
		public void RegistSE(string filename, Action onRegistered = null) { Registered(onRegistered); }
		public void RegistVoice(string filename, Action onRegistered = null) { Registered(onRegistered); }
		public void UnRegistVoice(string filename) { }

		void Registered(Action onRegistered)
		{
			if (onRegistered != null) onRegistered();
		}

		public void PlayBGM(string name, float volume)
		{
			Conductor.PlayBGM(name);
		}

		public void StopBGM(float duration)
		{
			Conductor.StopBGM((int)(duration * 1000));
		}

		public void PlaySE(string name, float volume, float duration, bool loop, Action<string> endCallback = null)
		{
			Conductor.PlaySE(name, loop, endCallback);
		}

		public void StopSE(string name, float duration)
		{
			Conductor.StopSE(name);
		}

		public void PlayVoice(string name, float volume, float duration, bool loop, Action<string> endCallback = null)
		{
			Conductor.PlayVOICE(name, endCallback);
		}

		public void StopVoice(string name, float duration, Action endCallback = null)
		{
			Conductor.StopVOICE(name);
			if (endCallback != null) endCallback();
		}

		public void StopAllVoice()
		{
			Conductor.StopAllVOICE();
		}

		/// <summary>The loudness (RMS of the first channel) of the voice while it plays, else 0.</summary>
		public float GetCurrentVoiceVolume(string name)
		{
			var analyzer = Conductor.GetAnalyzer(name);
			return analyzer == null ? 0f : UnityEngine.Mathf.Clamp01(analyzer.GetRms(0));
		}
	}
}
