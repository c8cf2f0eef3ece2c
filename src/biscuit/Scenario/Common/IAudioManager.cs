using System;

namespace biscuit.Scenario.Common
{
	/// <summary>
	/// The scenario's BGM, SE and voice player. A sound is registered (loaded) by name before it
	/// plays; the callback of Regist* runs once it is loaded.
	/// </summary>
	public interface IAudioManager
	{
		/// <summary>Called when the interpreter takes this manager.</summary>
		void InitializeExt();
		void Cleanup();

		void RegistBGM(string filename, Action onRegistered = null);
		void RegistSE(string filename, Action onRegistered = null);
		void RegistVoice(string filename, Action onRegistered = null);
		void UnRegistVoice(string filename);

		void PlayBGM(string name, float volume);
		void StopBGM(float duration);
		void PlaySE(string name, float volume, float duration, bool loop, Action<string> endCallback = null);
		void StopSE(string name, float duration);
		/// <summary>The end callback gets the voice's name once it has played through.</summary>
		void PlayVoice(string name, float volume, float duration, bool loop, Action<string> endCallback = null);
		void StopVoice(string name, float duration, Action endCallback = null);
		void StopAllVoice();
		/// <summary>The playing voice's loudness, 0 to 1, for lip sync; 0 when it is not playing.</summary>
		float GetCurrentVoiceVolume(string name);
	}
}
