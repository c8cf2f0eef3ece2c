/*
 * Plays background music, sound effects and voices through Unity AudioSources that Awake adds to
 * this GameObject: one looping BGM source plus pools of five SE slots and five voice slots. Clips
 * must first be registered through RegistBGM, RegistSE or RegistVoice, which load them via
 * DataLoader into per-kind dictionaries keyed by file name. The play calls look clips up by that
 * same name and log an error if the name is unknown. Volume changes run as Fade coroutines, stored
 * in fadeFuncs under "bgm" or the clip name so a later call can cancel them. Voice slots are also
 * indexed in playVoiceList for loudness queries and can cancel their scheduled end callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace biscuit.Scenario.Common
{
	/// <summary>
	/// BGM/SE/Voice管理.
	/// </summary>
	public class AudioManager : biscuit.Utils.SingletonMonoBehaviour<AudioManager>, IAudioManager
	{
		/// <summary>リソースの種類.</summary>
		enum ResourceType
		{
			BGM,
			SE,
			Voice,
		}

		/// <summary>SE/Voice格納用Slot.</summary>
		class Slot
		{
			/// <summary>
			/// Set by EmptySlotSE or EmptySlotVoice when a slot is handed out and cleared after
			/// Play, so the slot stays reserved until isPlaying turns true.
			/// </summary>
			public bool doInit;
			public string name;
			public UnityEngine.AudioSource source;
			public UnityEngine.Coroutine endCheckCB;
			/// <summary>
			/// Sample buffer refilled on each GetCurrentVoiceVolume call; the loudness is the mean
			/// absolute value over all 512 entries.
			/// </summary>
			public float[] waveData = new float[512];
			public float sensitivity = 10f;
			public float voiceLoudness;
			public float lastVoiceLoudness;
			/// <summary>
			/// Weight of the previous loudness in the smoothing step; 0.5 gives old and new values
			/// equal weight.
			/// </summary>
			public float lastVoiceLoudnessInfluence = 0.5f;

			public Slot(string name, UnityEngine.AudioSource source)
			{
				this.doInit = false;
				this.name = name;
				this.source = source;
			}

			/// <summary>
			/// Smooths the mean sample amplitude into the range 0 to 1. For example, a mean of 0.05
			/// with sensitivity 10 gives 0.05*10*0.5 = 0.25, plus a previous 0.2*0.5 = 0.1, so the
			/// result is 0.35. It returns 0 without updating state when the source is missing or
			/// not playing.
			/// </summary>
			public float GetCurrentVoiceVolume()
			{
				if (this.source != null && this.source.isPlaying)
				{
					this.source.GetOutputData(this.waveData, this.source.clip.channels);

					float s = waveData.Select(x => UnityEngine.Mathf.Abs(x)).Sum() / waveData.Length;
					this.lastVoiceLoudness = this.voiceLoudness;
					this.voiceLoudness = s * this.sensitivity * (1f - this.lastVoiceLoudnessInfluence)
						                 + this.lastVoiceLoudness * this.lastVoiceLoudnessInfluence;
					this.voiceLoudness = UnityEngine.Mathf.Clamp(this.voiceLoudness, 0, 1);

					return this.voiceLoudness;
				}
				else
				{
					return 0f;
				}
			}
		}

		//-------------------------------------------------------

		/// <summary>BGMソース.</summary>
		UnityEngine.AudioSource bgm;
		/// <summary>デフォルトBGMVol.</summary>
		float defaultBGMVolume = 1.0f;
		/// <summary>ひとまず宣言であらかじめつくっておく.</summary>
		List<Slot> seSlot = new List<Slot>();
		/// <summary>BGMリソース.</summary>
		Dictionary<string, UnityEngine.AudioClip> resourceBGM = new Dictionary<string, UnityEngine.AudioClip>();
		/// <summary>効果音リソース.</summary>
		Dictionary<string, UnityEngine.AudioClip> resourceSE= new Dictionary<string, UnityEngine.AudioClip>();
		/// <summary>SEのslot数.</summary>
		int seSlotNum = 5;
		/// <summary>ボイスのslot数.</summary>
		int voiceSlotNum = 5;
		/// <summary>ひとまず宣言であらかじめつくっておく.</summary>
		List<Slot> voiceSlot = new List<Slot>();
		/// <summary>ひとまず宣言であらかじめつくっておく.</summary>
		Dictionary<string, AudioManager.Slot> playVoiceList = new Dictionary<string, Slot>();
		/// <summary>ボイスリソース.</summary>
		Dictionary<string, UnityEngine.AudioClip> resourceVoice = new Dictionary<string, UnityEngine.AudioClip>();

		/// <summary>フェードコルーチンの参照を取っておく.</summary>
		Dictionary<string, System.Collections.IEnumerator> fadeFuncs = new Dictionary<string, System.Collections.IEnumerator>();

		/// <summary>Stops and forgets a running fade registered under the name.</summary>
		private void CancelFade(string name)
		{
			System.Collections.IEnumerator running;
			if (this.fadeFuncs.TryGetValue(name, out running))
			{
				StopCoroutine(running);
				// Dropping the entry lets callers Add a new fade under the same key without a
				// duplicate-key exception.
				this.fadeFuncs.Remove(name);
			}
		}

		/// <summary>タイミングの都合上上書き用.</summary>
		public void InitializeExt()
		{

		}
		

		/// <summary>
		/// Returns the first SE slot that is neither playing nor reserved, and marks it reserved;
		/// returns null when all of them are busy.
		/// </summary>
		private Slot EmptySlotSE()
		{
			foreach(var s in this.seSlot) {
				if(!s.source.isPlaying  && !s.doInit) {
					s.doInit = true;
					return s;
				}
			}
			return null;
		}
		private Slot EmptySlotVoice()
		{
			foreach(var s in this.voiceSlot) {
				if(!s.source.isPlaying && !s.doInit) {
					s.doInit = true;
					return s;
				}
			}
			return null;
		}

		/// <summary>
		/// Every source lives on this one GameObject, and the slot lists must be filled here before
		/// any play call can find a slot.
		/// </summary>
		private void Awake()
		{
			// Componentの追加
			var obj = this.gameObject;

			// BGM用
			this.bgm = obj.AddComponent<UnityEngine.AudioSource>();

			// SE用
			for(var i = 0 ; i < this.seSlotNum ; i++) {
				var slot = new Slot(string.Empty, obj.AddComponent<UnityEngine.AudioSource>());
				seSlot.Add(slot);
			}

			// Voice用
			for(var i = 0 ; i < this.voiceSlotNum ; i++) {
				var slot = new Slot(string.Empty, obj.AddComponent<UnityEngine.AudioSource>());
				voiceSlot.Add(slot);
			}
		}

		/// <summary>
		/// Moves the volume linearly by elapsed Time.time once per frame. After time has passed, it
		/// sets the exact target volume, runs endFunc and removes its own fadeFuncs entry.
		/// </summary>
		private System.Collections.IEnumerator Fade(string name, UnityEngine.AudioSource source, float time,	float fromVolume, float toVolume,	System.Action<UnityEngine.AudioSource> endFunc = null)
		{
			var startTime = UnityEngine.Time.time;

			for(;;)
			{
				var spentTime = UnityEngine.Time.time - startTime;

				// The comparison is strict, so completion happens on the first frame where the
				// elapsed time exceeds time.
				if(time < spentTime)
				{
					source.volume = toVolume;

					if(endFunc != null) {
						endFunc(source);
					}
					this.fadeFuncs.Remove(name);
					break;
				}

				// For example, fading from 1 to 0 over 2 seconds gives rate 0.25 at 0.5 seconds,
				// so the volume is 0.75.
				var rate = spentTime / time;
				var vol = UnityEngine.Mathf.Lerp(fromVolume, toVolume, rate);
				source.volume = vol;

				yield return null;
			}
		}

		/// <summary>
		/// BGMの再生.
		/// </summary>
		/// <param name="name">Name.</param>
		public void PlayBGM(string name, float volume)
		{
			// The running fade is cancelled so it cannot keep changing the volume of the new
			// track.
			this.CancelFade("bgm");
			if (this.bgm.isPlaying) 
			{
				this.bgm.Stop();
			}

			// The current BGM has already been stopped, so an unknown name leaves silence.
			if (!this.resourceBGM.ContainsKey(name)) 
			{
				UnityEngine.Debug.LogError("Unloaded BGM Resource: " + name);
				return;
			}

			// Remembered as the level ResumeBGM fades back up to.
			this.defaultBGMVolume = volume;
			this.bgm.clip = this.resourceBGM[name];
			this.bgm.volume = volume;
			this.bgm.loop = true;
			this.bgm.Play();
		}

		/// <summary>
		/// BMGの再生終了.
		/// </summary>
		/// <param name="duration">Duration.</param>
		public void StopBGM(float duration) 
		{
			// Fades from the current volume to 0, then stops the source.
			var coro = Fade("bgm", this.bgm, duration, this.bgm.volume, 0f, delegate(UnityEngine.AudioSource source)
			{
				source.Stop();
			});

			// A "bgm" fade that is still running is cancelled first, so stop, pause and resume
			// may overlap.
			this.CancelFade("bgm");
			this.fadeFuncs.Add("bgm", coro);
			StartCoroutine(coro);

		}

		public void PauseBGM(float duration)
		{
			// Same fade as StopBGM but ends with Pause, so ResumeBGM continues from the same
			// position.
			var coro = Fade("bgm", this.bgm, duration, this.bgm.volume, 0f, delegate(UnityEngine.AudioSource source)
			{
				source.Pause();
			});
			this.CancelFade("bgm");

			this.fadeFuncs.Add("bgm", coro);
			StartCoroutine(coro);
		}

		public void ResumeBGM(float duration)
		{
			this.CancelFade("bgm");
			// Starts silent and fades up to the volume of the last PlayBGM.
			this.bgm.volume = 0f;
			this.bgm.UnPause();
			var coro = Fade("bgm", this.bgm, duration, 0f, this.defaultBGMVolume, null);

			this.fadeFuncs.Add("bgm", coro);
			StartCoroutine(coro);
		}


		/// <summary>
		/// SEの再生.
		/// </summary>
		/// <param name="name">Name.</param>
		/// <param name="duration">Duration.</param>
		/// <param name="loop">Loop.</param>
		public void PlaySE(string name, float volume, float duration, bool loop, Action<string> endCallback = null)
		{
			if (!this.resourceSE.ContainsKey(name))
			{
				UnityEngine.Debug.LogError("Unloaded SE Resource: " + name);
				return;
			}

			var slot = this.EmptySlotSE();
			if (slot == null) 
			{
				UnityEngine.Debug.LogError("Not Found Empty SE Slot: " + name);
				return;
			}

			slot.source.clip = this.resourceSE[name];
			// Starts at 0; the fade-in below raises it to volume over duration.
			slot.source.volume = 0f;
			slot.source.loop = loop;
			slot.source.Play();
			slot.name = name;
			// The reservation is released here because isPlaying now keeps the slot from being
			// handed out again.
			slot.doInit = false;
			if(endCallback != null) {
				// Fires after one clip length even when looping, and StopSE does not cancel it.
				StartCoroutine(this.MakeEndCallback(slot.source.clip.length, endCallback, name));
			}

			var coro = Fade(name, slot.source, duration ,0f, volume, null);

			// A fade for the same name on another slot keeps running; this entry replaces it.
			this.fadeFuncs[name] = coro;
			StartCoroutine(coro);
		}

		/// <summary>
		/// SEの再生停止.
		/// </summary>
		/// <param name="name">Name.</param>
		/// <param name="duration">Duration.</param>
		public void StopSE(string name, float duration)
		{
			// Slot names persist after stopping, so the isPlaying check filters out a stale match.
			var slot = this.seSlot.Where(s => s.name == name).FirstOrDefault();
			if(slot != null && slot.source.isPlaying)
			{
				var coro = Fade(name, slot.source, duration, slot.source.volume, 0f, delegate(UnityEngine.AudioSource source) {
					source.Stop();
				});

				this.fadeFuncs.Add(name, coro);
				StartCoroutine(coro);
			}
		}

		/// <summary>
		/// SEをすべて止める.
		/// </summary>
		public void StopAllSE ()
		{
			// Stops at once, without fades and without touching pending end callbacks.
			this.seSlot.ForEach(s => {
				s.source.Stop();
			});
		}

		public float GetCurrentVoiceVolume(string name)
		{ 
			// Returns 0 for names never played or already removed by StopVoice or StopAllVoice.
			if( this.playVoiceList.ContainsKey(name) )
			{
				var kv = this.playVoiceList[name];
				if( kv != null)
					return kv.GetCurrentVoiceVolume();
			}
			return 0f;
		}
		/// <summary>
		/// Voiceの再生.
		/// </summary>
		/// <param name="name">Name.</param>
		/// <param name="duration">Duration.</param>
		/// <param name="loop">Loop.</param>
		public void PlayVoice(string name, float volume, float duration, bool loop, Action<string> endCallback = null)
		{
			if (!this.resourceVoice.ContainsKey(name))
			{
				UnityEngine.Debug.LogError("Unloaded Voice Resource: " + name);
				return;
			}

			var slot = this.EmptySlotVoice();
			if (slot == null) 
			{
				UnityEngine.Debug.LogError("Not Found Empty Voice Slot: " + name);
				return;
			}

			slot.source.clip = this.resourceVoice[name];
			slot.source.volume = 0f;
			slot.source.loop = loop;
			slot.source.Play();
			slot.name = name;
			slot.doInit = false;
			slot.endCheckCB = null;
			// A later play of the same name replaces the slot stored here.
			this.playVoiceList[ name ] = slot;

			if(endCallback != null)
			{
				// The handle is kept so StopVoice and StopAllVoice can cancel the callback.
				slot.endCheckCB = StartCoroutine(MakeEndCallback(slot.source.clip.length, endCallback, name));
			}

			var coro = Fade(name, slot.source, duration ,0f, volume, null);

			if(this.fadeFuncs.ContainsKey(name)) {
				UnityEngine.Debug.LogWarning("Duplicate PlayVoice Call: [" + name + "]");
				return;
			}

			this.fadeFuncs.Add(name, coro);
			StartCoroutine(coro);
		}

		/// <summary>
		/// Waits in scaled game time, then passes the clip name back to the caller.
		/// </summary>
		System.Collections.IEnumerator MakeEndCallback(float waitTime, Action<string> callback, string name)
		{
			yield return new UnityEngine.WaitForSeconds(waitTime);
			callback(name);
		}

		/// <summary>
		/// Voiceの再生停止.
		/// </summary>
		/// <param name="name">Name.</param>
		/// <param name="duration">Duration.</param>
		public void StopVoice(string name, float duration, Action endCallback = null)
		{
			var slot = this.voiceSlot.Where(s => s.name == name).FirstOrDefault();
			if(slot != null && slot.source.isPlaying) {
				// A zero duration does all the cleanup immediately instead of through a fade.
				if(duration == 0f) {
					slot.source.Stop();
					this.playVoiceList.Remove(name);
					if(slot.endCheckCB != null)
						StopCoroutine(slot.endCheckCB);
					if(endCallback != null)
						endCallback();
				} else {
					var coro = this.Fade(name, slot.source, duration, slot.source.volume, 0f, delegate(UnityEngine.AudioSource source) {
						source.Stop();
						this.playVoiceList.Remove(name);
						// Cancelling the pending end callback keeps it from firing after the voice
						// has been stopped.
						if(slot.endCheckCB != null)
							StopCoroutine(slot.endCheckCB);
						if(endCallback != null)
							endCallback();
					});
					// A fade still holding this name is cancelled so the stop fade takes over.
					this.CancelFade(name);
					this.fadeFuncs.Add(name, coro);
					StartCoroutine(coro);
				}
			}
		}

		/// <summary>
		/// Voiceをすべて止める.
		/// </summary>
		public void StopAllVoice ()
		{
			// Besides stopping, this unregisters each slot's clip, so those voices must be
			// registered again before they can be replayed.
			this.voiceSlot.ForEach(s => {
				s.source.Stop();
				if(s.endCheckCB != null)
					StopCoroutine(s.endCheckCB);
				this.playVoiceList.Remove(s.name);
				this.UnRegistVoice(s.name);
			});
		}

		/// <summary>
		/// リソースとして登録.
		/// </summary>
		/// <param name="t">T.</param>
		/// <param name="filename">Filename.</param>
		/// <param name="cb">Cb.</param>
		private System.Collections.IEnumerator Load(ResourceType t, string filename, Action cb)
		{
			// Check Cache
			Dictionary<string, UnityEngine.AudioClip> container = null;  
			UnityEngine.AudioClip clip = null;
			// The clip loads synchronously. StartCoroutine runs up to the first yield, so cb runs
			// before RegistBGM, RegistSE or RegistVoice returns.
			switch (t)
			{
			case ResourceType.BGM: container = this.resourceBGM; clip = DataLoader.LoadBGM(filename); break;
			case ResourceType.SE: container = this.resourceSE; clip = DataLoader.LoadSE(filename); break;
			case ResourceType.Voice: container = this.resourceVoice; clip = DataLoader.LoadVoice(filename); break;
			}
			// A null clip is not stored, but cb is still called. A name that is already registered
			// keeps its first clip.
			if (clip != null) {
				// リソースファイルとしてContainerに追加する
				if (!container.ContainsKey(filename))
				{
					container.Add(filename, clip);
				}
			}
			if(cb != null) {
				cb ();
			}
			yield return null;
		}

		/// <summary>リソースとして登録.</summary>
		public void RegistBGM(string filename, Action onRegistered = null)
		{
			// The file name becomes the key that PlayBGM expects.
			StartCoroutine(Load(ResourceType.BGM, filename, onRegistered));
		}

		/// <summary>リソースとして登録.</summary>
		public void RegistSE(string filename, Action onRegistered = null)
		{
			StartCoroutine(Load(ResourceType.SE, filename, onRegistered));
		}

		/// <summary>リソースとして登録.</summary>
		public void RegistVoice(string filename, Action onRegistered = null)
		{
			StartCoroutine(Load(ResourceType.Voice, filename, onRegistered));
		}

		/// <summary>リソースとして登録解除.</summary>
		public void UnRegistVoice(string filename)
		{
			// Removes the clip and frees both its audio data and the asset itself.
			if (this.resourceVoice.ContainsKey(filename))
			{
				var clip = this.resourceVoice[filename];
				this.resourceVoice.Remove(filename);
				clip.UnloadAudioData();
				UnityEngine.Resources.UnloadAsset(clip);

			}
		}
		
		/// <summary>
		/// StopBGM replaces any running "bgm" fade with an immediate stop.
		/// </summary>
		public void Cleanup()
		{
			this.StopBGM(0);
			this.StopAllSE();
			this.StopAllVoice();
			
			// After everything stops, every clip's audio data is unloaded and all three
			// dictionaries are emptied, so every clip must be registered again.
			foreach(var r in this.resourceBGM.Values)
			{
				r.UnloadAudioData();
			}

			foreach(var r in this.resourceSE.Values)
			{
				r.UnloadAudioData();
			}
			
			foreach(var r in this.resourceVoice.Values)
			{
				r.UnloadAudioData();
			}
			
			this.resourceBGM.Clear();
			this.resourceSE.Clear();
			this.resourceVoice.Clear();
		}
	}
}
