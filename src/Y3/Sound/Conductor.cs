/*
 * Plays BGM, sound effects and voices through CRI Atom players, using static calls that forward to
 * one private singleton component. That component owns three fixed pools of players: one BGM slot
 * with a fader, six SE slots and four voice slots. The pools exist only after Initialize runs, so
 * it must come first. SE and voice calls take the first idle slot and return its index, which
 * StopSE and StopVOICE accept later. Volumes are the category volume read at Initialize times a
 * 0–1 user setting, and play-end callbacks are polled each frame in Update.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using biscuit;


namespace Y3.Sound
{
	
	public class Conductor
	{
		/// <summary>
		/// Returns false when already initialized, so a second call leaves the pools and loaded
		/// settings untouched.
		/// </summary>
		public static bool Initialize()
		{
			return biscuit.Utils.SingletonMonoBehaviour<PlayerControl>.Instance.Initialize();
		}

		public static void AddCueSheet(string acbName, string awbName, string sheetName)
		{
			biscuit.Utils.SingletonMonoBehaviour<PlayerControl>.Instance.AddCueSheet(acbName, awbName, sheetName);
		}

		public static void RemoveCueSheet(string sheetName)
		{
			biscuit.Utils.SingletonMonoBehaviour<PlayerControl>.Instance.RemoveCueSheet(sheetName);
		}

		/// <summary>
		/// Calling again with the name already playing does nothing; crossFadeTime only applies
		/// when it replaces a playing track.
		/// </summary>
		public static void PlayBGM(string bgmName, int crossFadeTime = 0)
		{
			Debug.Log("<color=red>PlayBGM</color>" + bgmName);
			biscuit.Utils.SingletonMonoBehaviour<PlayerControl>.Instance.PlayBGM(bgmName, crossFadeTime);
		}

		/// <summary>
		/// A fade-out applies only while the BGM is playing; otherwise the player stops at once.
		/// </summary>
		public static void StopBGM(int fadeOutTime = 0)
		{
			biscuit.Utils.SingletonMonoBehaviour<PlayerControl>.Instance.StopBGM(fadeOutTime);
		}

		/// <summary>
		/// Pauses nest, so each PauseBGM needs a matching ResumeBGM before the music comes back.
		/// </summary>
		public static void PauseBGM(int fadeOutTime = 30)
		{
			biscuit.Utils.SingletonMonoBehaviour<PlayerControl>.Instance.PauseBGM(fadeOutTime);
		}

		public static void ResumeBGM(int fadeInTime = 30)
		{
			biscuit.Utils.SingletonMonoBehaviour<PlayerControl>.Instance.ResumeBGM(fadeInTime);
		}

		public static bool IsPlayingBGM()
		{
			return biscuit.Utils.SingletonMonoBehaviour<PlayerControl>.Instance.IsPlayingBGM();
		}

		/// <summary>
		/// Returns the SE slot index, or -1 when all six slots are busy; the callback receives the
		/// SE name when the sound ends.
		/// </summary>
		public static int PlaySE(string seName, Action<string> playEndCallback = null)
		{
			Debug.Log("<color=red>PlaySE</color>" + seName);
			return biscuit.Utils.SingletonMonoBehaviour<PlayerControl>.Instance.PlaySE(seName, playEndCallback);
		}

		public static int PlaySE(string seName, bool loop, Action<string> playEndCallback = null)
		{
			Debug.Log("<color=red>PlaySE_Loop</color>" + seName);
			return biscuit.Utils.SingletonMonoBehaviour<PlayerControl>.Instance.PlaySE(seName, loop, playEndCallback);
		}

		public static void StopAllSE()
		{
			biscuit.Utils.SingletonMonoBehaviour<PlayerControl>.Instance.StopAllSE();
		}

		/// <summary>
		/// An index outside 0 to 5 is ignored.
		/// </summary>
		public static void StopSE(int index)
		{
			biscuit.Utils.SingletonMonoBehaviour<PlayerControl>.Instance.StopSE(index);
		}

		/// <summary>
		/// Stops only the first slot holding that name.
		/// </summary>
		public static void StopSE(string name)
		{
			biscuit.Utils.SingletonMonoBehaviour<PlayerControl>.Instance.StopSE(name);
		}

		public static int PlayVOICE(string voiceName, Action<string> playEndCallback = null)
		{
			Debug.Log("<color=red>PlayVOICE</color>" + voiceName);
			return biscuit.Utils.SingletonMonoBehaviour<PlayerControl>.Instance.PlayVOICE(voiceName, playEndCallback);
		}

		/// <summary>
		/// Returns null unless a voice slot with that name is currently playing.
		/// </summary>
		public static CriAtomExPlayerOutputAnalyzer GetAnalyzer(string voiceName)
		{
			return biscuit.Utils.SingletonMonoBehaviour<PlayerControl>.Instance.GetAnalyzer(voiceName);
		}

		public static void StopAllVOICE()
		{
			biscuit.Utils.SingletonMonoBehaviour<PlayerControl>.Instance.StopAllVOICE();
		}

		public static void StopVOICE(int index)
		{
			biscuit.Utils.SingletonMonoBehaviour<PlayerControl>.Instance.StopVOICE(index);
		}

		public static void StopVOICE(string name)
		{
			biscuit.Utils.SingletonMonoBehaviour<PlayerControl>.Instance.StopVOICE(name);
		}

		public static void SetBgmVolume(float volume)
		{
			// Clamps to 0–1 before storing, so 1.5 is saved as 1 and -0.2 as 0.
			biscuit.Utils.SingletonMonoBehaviour<PlayerControl>.Instance.SetBgmVolume(Mathf.Clamp(volume, 0f, 1f));
		}

		public static void SetSeVolume(float volume)
		{
			biscuit.Utils.SingletonMonoBehaviour<PlayerControl>.Instance.SetSeVolume(Mathf.Clamp(volume, 0f, 1f));
		}

		public static void SetVoiceVolume(float volume)
		{
			biscuit.Utils.SingletonMonoBehaviour<PlayerControl>.Instance.SetVoiceVolume(Mathf.Clamp(volume, 0f, 1f));
		}

		// Player Control
		private class PlayerControl : biscuit.Utils.SingletonMonoBehaviour<PlayerControl>
		{
			/// <summary>
			/// Slot counts per pool; StopAllSE and StopAllVOICE loop up to these same constants.
			/// </summary>
			private const int _BGM_STACK_NUM = 1;
			private const int _SE_STACK_NUM = 6;
            private const int _VOICE_STACK_NUM = 4;
			
			private PlayerStack bgmStack;
			private PlayerStack seStack;
            private PlayerStack voiceStack;
			
			
			private bool initialized = false;

            /// <summary>
            /// Volume captured by FadeOutVolume and restored by FadeInVolume.
            /// </summary>
            private float bgmVolumeBuffer = -10f;
			
			/// <summary>
			/// Name of the track PlayBGM last started; StopBGM clears it so the same name can be
			/// started again.
			/// </summary>
			private string bgmItem = string.Empty;
			
			/// <summary>
			/// User volume settings in 0–1, overwritten from UserSetting in Initialize.
			/// </summary>
			private float bgmVolumeSetting = 0.5f;
			private float seVolumeSetting = 0.5f;
			private float voiceVolumeSetting = 0.5f;
						
			/// <summary>
			/// Category volumes read from CriAtom at Initialize; a player's volume is base times
			/// setting, e.g. 0.8 × 0.5 = 0.4.
			/// </summary>
			private float bgmVolumeBase = 1f;
			private float seVolumeBase = 1f;
			private float voiceVolumeBase = 1f;

			/// <summary>
			/// Nesting count for PauseBGM and ResumeBGM. Only the first pause fades out, and only
			/// the resume that brings the count back to 0 fades in. PlayBGM and StopBGM start it
			/// again from 0.
			/// </summary>
			private int bgmPauseCounter = 0;

			/// <summary>
			/// Links a play-end callback to the player it waits on and to the sound name passed
			/// back to it.
			/// </summary>
			private struct CallbackStruct
			{
				public string soundName;
				public CriAtomExPlayer player;
				public Action<string>   callback;
				
				public CallbackStruct(string n , CriAtomExPlayer p, Action<string> c)
				{
					this.soundName = n;
					this.player = p;
					this.callback = c;
				}
			}
			
			List<CallbackStruct> callbacks = new List<CallbackStruct>();			
			/// <summary>
			/// Fires play-end callbacks once their player reaches PlayEnd, then drops them. It
			/// walks backwards so RemoveAt does not skip entries. A player stopped by Stop or Clear
			/// does not reach PlayEnd, so its callback stays in the list until that player plays again.
			/// </summary>
			public void Update()
			{

				for(int i = callbacks.Count -1; i >= 0 ; i --){
					var d = callbacks[i];
					if(d.player.GetStatus() == CriAtomExPlayer.Status.PlayEnd){
						callbacks[i].callback(callbacks[i].soundName);
						callbacks.RemoveAt(i);
					}
				}
			}
			
			/// <summary>
			/// 初期化
			/// </summary>
			public bool Initialize()
			{
				if (initialized)
				{
					return false;
				}
				
				// 音を再生するためのスタックを作る
				bgmStack = new PlayerStack(_BGM_STACK_NUM , true);
				seStack = new PlayerStack(_SE_STACK_NUM);
                voiceStack = new PlayerStack(_VOICE_STACK_NUM);

				initialized = true;
				
				// Category volumes are read once here, so the Set*Volume methods keep using these
				// stored values.
				bgmVolumeBase 	= CriAtom.GetCategoryVolume("BGM");
				seVolumeBase 	= CriAtom.GetCategoryVolume("SE");
                voiceVolumeBase = CriAtom.GetCategoryVolume("VOICE");


                // A missing preference falls back to a fresh default UserSetting, and a setting
                // that is not yet Inited is reset to defaults before its three volumes are copied.
                UserSetting setting;
                UserSetting.LoadPref(out setting);
                if (setting != null)
                {
                    if (!setting.Inited)
                    {
                        setting.MakeDefault();
                    }
                }
                else
                {
                    setting = new UserSetting();
                    setting.MakeDefault();
                }

                bgmVolumeSetting = setting.BgmVolume;
                seVolumeSetting = setting.SeVolume;
                voiceVolumeSetting = setting.VoiceVolume;


				return true;
			}
			
			/// <summary>
			/// BGM音量を設定する
			/// </summary>
			public void SetBgmVolume(float volume)
			{
				// Applies the new product to every BGM slot at once; UpdateAll pushes it to sounds
				// that are already playing.
				bgmVolumeSetting = volume;
				
				foreach ( var item in bgmStack.GetAllSource()) {
					if(item != null){
						item.player.SetVolume(bgmVolumeBase * bgmVolumeSetting);
						item.player.UpdateAll();							
					}
				}
			}
			
			/// <summary>
			/// SE音量を設定する
			/// </summary>
			public void SetSeVolume(float volume)
			{
				seVolumeSetting = volume;
				
				foreach ( var item in seStack.GetAllSource()) {
					if(item != null){
						item.player.SetVolume(seVolumeBase * seVolumeSetting);
						item.player.UpdateAll();
					}
				}
			}
			
			/// <summary>
			/// VOICE音量を設定する
			/// </summary>
			public void SetVoiceVolume(float volume)
			{
				voiceVolumeSetting = volume;
				
				foreach ( var item in voiceStack.GetAllSource()) {
					if(item != null){
						item.player.SetVolume(voiceVolumeBase * voiceVolumeSetting);
						item.player.UpdateAll();
					}
				}
			}
			
			/// <summary>
			/// Cueシートを追加する
			/// </summary>
			public void AddCueSheet(string acbName, string awbName, string sheetName)
			{
				// Does nothing when the sheet name is already registered, so repeated calls keep
				// the first paths.
				if (CriAtom.GetAcb(sheetName) != null)
				{
					return;
				}
				// Appends an extension only when it is missing, e.g. "snd/jingle" becomes
				// "snd/jingle.acb"; a null or empty awb name is passed on unchanged.
				if (!string.IsNullOrEmpty(acbName) && !acbName.EndsWith(".acb"))
				{
					acbName += ".acb";
				}
				if (!string.IsNullOrEmpty(awbName) && !awbName.EndsWith(".awb"))
				{
					awbName += ".awb";
				}
				CriAtom.AddCueSheet(sheetName, acbName, awbName);
			}
			
			/// <summary>
			/// Cueシートを解放する
			/// </summary>
			public void RemoveCueSheet(string sheetName)
			{
				// Sheets that are not registered are ignored.
				if (CriAtom.GetAcb(sheetName) == null)
				{
					return;
				}
				CriAtom.RemoveCueSheet(sheetName);
			}

			/// <summary>
			/// BGM再生
			/// </summary>
			public void PlayBGM(string bgmName ,int crossFadeTime = 0)
			{
				// BGM uses only slot 0 of its one-slot pool.
				var item = bgmStack.GetSource(0);
				if(item == null){
					return;
				}
				if(item.player == null){
					return;
				}

				// The same name while playing returns early. A different name sets both fade times
				// so the attached fader cross-fades from the old track to the new. When nothing is
				// playing, the fade times keep their last values.
				if( item.player.GetStatus() == CriAtomExPlayer.Status.Playing){
					if(bgmItem.Equals(bgmName)){
						return;
					}
					item.player.SetFadeInTime(crossFadeTime);
					item.player.SetFadeOutTime(crossFadeTime);
				}

				bgmItem = bgmName;
				// A new track drops any pause nesting left from the previous one.
				bgmPauseCounter = 0;
				// 再生するBGM情報をセット

                item.player.SetCue(null, bgmName);
				item.name = bgmName;
				item.player.SetVolume(bgmVolumeBase * bgmVolumeSetting);
				item.player.Start();
				// 再生開始
				
			}

			/// <summary>
			/// BGM停止
			/// </summary>
			public void StopBGM(int fadeOutTime = 0)
			{
				var item = bgmStack.GetSource(0);
				if(item == null){
					return;
				}
				if(item.player == null){
					return;
				}

				bgmPauseCounter = 0;
				// When playing, Clear stops with the fade-out just set; otherwise Stop and Clear
				// run at once.
				if( item.player.GetStatus() == CriAtomExPlayer.Status.Playing){
					bgmItem = string.Empty;
					item.player.SetFadeOutTime(fadeOutTime);
				    item.Clear();
					return;
				}		
			
				bgmItem = string.Empty;
				item.player.Stop();
				item.Clear();
			}
			
			/// <summary>
			/// BGMフェードアウトし、Pause(AtomExPlayer.Pauseを呼び出します)
			/// </summary>			
			/// <returns>Coroutine</returns>
			public IEnumerator FadeOutVolume(CriAtomExPlayer player , int duration)
			{
				// The current volume is saved so FadeInVolume can return to it. The step is volume
				// / duration per frame, so duration counts frames: volume 0.4 with duration 30
				// drops about 0.0133 each frame for about 30 frames.
				float currentVolume = player.GetParameterFloat32(CriAtomEx.Parameter.Volume);
				bgmVolumeBuffer = currentVolume;
				
				if(duration <= 0)
				{
					// With no duration the player pauses at once and keeps its volume.
					player.Pause();
					yield return player;
					yield break;
				}
				
				float durationVolume = currentVolume / duration;
				while(currentVolume > 0f)
				{
					currentVolume -= durationVolume;
					UpdateVolmeImmidiate(player , currentVolume);
					yield return null;
				}
				
				// The last step can leave the volume slightly below zero, so it is set to exactly
				// 0 before pausing.
				UpdateVolmeImmidiate(player , 0);
				
				player.Pause();
				
				yield return player;
			}
			
			/// <summary>
			/// BGMフェードインし、Resume(AtomExPlayer.Resumeを呼び出します)
			/// </summary>			
			/// <returns>Coroutine</returns>
			private IEnumerator FadeInVolume(CriAtomExPlayer player , int duration)
			{
				// Resumes first so the fade can be heard; with no duration the saved volume is
				// restored at once.
				player.Resume(CriAtomEx.ResumeMode.PausedPlayback);
				if (duration <= 0)
				{
					UpdateVolmeImmidiate(player, bgmVolumeBuffer);
					yield return player;
					yield break;
				}

				float currentVolume = player.GetParameterFloat32(CriAtomEx.Parameter.Volume);
				// Rises by saved volume / duration each frame until it reaches the saved volume,
				// e.g. 0.4 over 30 frames steps about 0.0133.
				float durationVolume = bgmVolumeBuffer / duration;
				
				while(currentVolume < bgmVolumeBuffer)
				{
					currentVolume += durationVolume;
					UpdateVolmeImmidiate(player , currentVolume);
					yield return null;
				}
				
				UpdateVolmeImmidiate(player , currentVolume);
				
				yield return player;
			}
			
			/// <summary>
			/// 音量を即時反映
			/// </summary>
			private void UpdateVolmeImmidiate(CriAtomExPlayer player , float volume)
			{
				if(player == null)
				{
					return;
				}
				
				player.SetVolume(volume);
				player.UpdateAll();
			}
			
			/// <summary>
			/// BGM 一度だけPauseする
			/// </summary>
			public void PauseBGM(int msec)
			{
				var item = bgmStack.GetSource(0);
				if(item == null){
					return;
				}
				if(item.player == null){
					return;
				}
				// Only a playing BGM can be paused; the first pause starts the fade-out coroutine
				// and later ones only count.
				if( item.player.GetStatus() == CriAtomExPlayer.Status.Playing){
					if(bgmPauseCounter == 0){
						this.StartCoroutine(FadeOutVolume(item.player , msec));
					}
					bgmPauseCounter ++;
				}
			}

			/// <summary>
			/// BGM一回分のPauseから戻す
			/// </summary>
			public void ResumeBGM(int msec)
			{
				var item = bgmStack.GetSource(0);
				if(item == null){
					return;
				}
				if(item.player == null){
					return;
				}
				// Counts down only while the player is paused; the fade-in starts when the count
				// reaches 0.
				if( item.player.IsPaused()){
					bgmPauseCounter --;
					if(bgmPauseCounter == 0){
						this.StartCoroutine(FadeInVolume(item.player , msec));
					}
				}
			}

			/// <summary>
			/// BGMの再生チェック
			/// </summary>
			public bool IsPlayingBGM()
			{
				var item = bgmStack.GetSource(0);
				if(item == null){
					return false;
				}
				if(item.player == null){
					return false;
				}
				return item.player.GetStatus() == CriAtomExPlayer.Status.Playing;
			}
			
			/// <summary>
			/// SE再生
			/// </summary>
			public int PlaySE(string seName, Action<string> playEndCallback = null )
			{
				return PlaySE(seName , false , playEndCallback);
			}
			
			public int PlaySE(string seName , bool isLoop ,Action<string> playEndCallback)
			{
				int playIndex = -1;
				// Takes the first slot that has ended or is stopped; with none free it warns and
				// returns -1.
				var item = seStack.GetFreeSource(out playIndex);
				if(item == null){
					Debug.LogWarning("SE stack is empty.");
					return playIndex;
				}
				if(item.player == null){
					Debug.LogWarning("SE stack is empty.");
					return playIndex;
				}

                item.player.SetCue(null, seName);
                item.name = seName;
                item.player.SetVolume(seVolumeBase * seVolumeSetting);
                item.player.Loop(isLoop);
                // A stopped slot may still hold a callback from a sound cut off by Stop or Clear.
                // Removing it keeps that callback from firing when this new sound ends.
                if(item.player.GetStatus() == CriAtomExPlayer.Status.Stop){
                    callbacks.RemoveAll(c => c.player == item.player);
                }
                item.player.Start();

				// Update fires this callback once the slot's player reaches PlayEnd.
				if(playEndCallback != null)
				{
					callbacks.Add(new CallbackStruct(seName , item.player ,playEndCallback));

				}
				// The index is the slot position, the value that StopSE(int) takes.
				return playIndex;
			}
			
			/// <summary>
			/// 全てのSEを停止
            /// </summary>
            public void StopAllSE()
			{
				// Stops every SE slot, looping ones included.
				for(int i = 0 ; i < _SE_STACK_NUM ; i ++){
					var item = seStack.GetSource(i);
					if(item == null){
						continue;
					}
					if(item.player == null){
						continue;
					}
					item.player.Stop();
					item.Clear();
				}
			}

            /// <summary>
            /// 指定Indexにいるプレイヤーを停止
            /// </summary>
            public void StopSE(int index)
            {
                var item = seStack.GetSource(index);
                if (item == null)
                {
                    return;
                }
                if (item.player == null)
                {
                    return;
                }
                item.player.Stop();
                item.Clear();
            }

            /// <summary>
            /// 指定名のプレイヤーを停止
            /// </summary>
            public void StopSE(string name)
            {
                // Clear empties the name, so a slot stopped here is not found again by name.
                var item = seStack.GetSource(name);
                if (item == null)
                {
                    return;
                }
                if (item.player == null)
                {
                    return;
                }
                item.player.Stop();
                item.Clear();
            }
			
            /// <summary>
            /// VOICE再生
            /// </summary>
            public int PlayVOICE(string voiceName, Action<string> playEndCallback)
            {
                int playIndex = -1;
				var item = voiceStack.GetFreeSource(out playIndex);
				if(item == null){
					Debug.LogWarning("VOICE stack is empty.");
					return playIndex;
				}
				if(item.player == null){
					Debug.LogWarning("VOICE stack is empty.");
					return playIndex;
				}

                // Follows the PlaySE steps but never sets Loop.
                item.player.SetCue(null, voiceName);
                item.name = voiceName;
                item.player.SetVolume(voiceVolumeBase * voiceVolumeSetting);
                if(item.player.GetStatus() == CriAtomExPlayer.Status.Stop){
                    callbacks.RemoveAll(c => c.player == item.player);
                }
                item.player.Start();


				if(playEndCallback != null)
				{
					callbacks.Add(new CallbackStruct(voiceName , item.player ,playEndCallback));
				}

				return playIndex;
            }

            public CriAtomExPlayerOutputAnalyzer GetAnalyzer(string name)
            {
                var stacks = voiceStack.GetAllSource();
                foreach (var stack in stacks)
                {
                    // Only a playing slot counts, so a voice that has ended with the same name
                    // gives null.
                    if (name == stack.name && stack.player.GetStatus() == CriAtomExPlayer.Status.Playing)
                    {
                        return stack.analyzer;
                    }
                }
                return null;
            }
			
			/// <summary>
			/// 全てのVOICEを停止
            /// </summary>
            public void StopAllVOICE()
			{
				for(int i = 0 ; i < _VOICE_STACK_NUM ; i ++){
					var item = voiceStack.GetSource(i);
					if(item == null){
						continue;
					}
					if(item.player == null){
						continue;
					}
					item.player.Stop();
					item.Clear();
				}
			}

            /// <summary>
            /// 指定Indexにいるプレイヤーを停止
            /// </summary>
            public void StopVOICE(int index)
            {
                var item = voiceStack.GetSource(index);
                if (item == null)
                {
                    return;
                }
                if (item.player == null)
                {
                    return;
                }
                item.player.Stop();
                item.Clear();
            }

            /// <summary>
            /// 指定名のプレイヤーを停止
            /// </summary>
            public void StopVOICE(string name)
            {
                var item = voiceStack.GetSource(name);
                if (item == null)
                {
                    return;
                }
                if (item.player == null)
                {
                    return;
                }
                item.player.Stop();
                item.Clear();
            }

			/// <summary>
			/// 再生スタックの実装です
			/// </summary>
			private class PlayerStack
			{					
				/// <summary>
				/// Fixed-size array of slots built in the constructor; slots are reused, never
				/// replaced.
				/// </summary>
				private StackItem[] _stack;

				public class StackItem{
					public CriAtomExPlayer    		  player;
					public CriAtomExPlayerOutputAnalyzer analyzer;
					public string           name;
					
					public StackItem(CriAtomExPlayer p , CriAtomExPlayerOutputAnalyzer a , string n)
					{
						this.player = p;
						this.analyzer = a;
						// Each slot's analyzer is attached to its player once, at construction.
						this.analyzer.AttachExPlayer(this.player);
						this.name = n;
					}
										
					/// <summary>
					/// Stops the player and empties the name so GetSource(string) no longer matches
					/// this slot.
					/// </summary>
					public void Clear()
					{
						if(player != null){
							player.Stop();
						}
						name = string.Empty;
					}
				}
				
				#region Constructor
				
				/// <summary>
				/// コンストラクタです
				/// </summary>
				/// <param name="stackCount">スタックの数</param>
				public PlayerStack(int stackCount, bool useFader = false)
				{
					_stack = new StackItem[stackCount];

                    // Every slot gets a spectrum analyzer and a seeded player. When useFader is
                    // set, it also gets a fader, which PlayBGM relies on for cross-fades.
                    CriAtomExPlayerOutputAnalyzer.Type[] at = new CriAtomExPlayerOutputAnalyzer.Type[]{CriAtomExPlayerOutputAnalyzer.Type.SpectrumAnalyzer};
					for(int i = 0 ; i < _stack.Length ; i ++){
						_stack[i] = new StackItem(new CriAtomExPlayer() , new CriAtomExPlayerOutputAnalyzer(at) , string.Empty);

						System.Random random = new System.Random();
						_stack[i].player.SetRandomSeed((uint)random.Next());

						if(useFader == true){
							_stack[i].player.AttachFader();
						}
					}
				}
				
				#endregion
				
				/// <summary>
				/// 使われていないAudioSourceを取得する
				/// </summary>
				/// <returns>AudioSourceのインスタンス</returns>
				public StackItem GetFreeSource(out int useIndex)
				{
					for(int i = 0 ; i < _stack.Length ; i ++){
						if(_stack[i] == null){
							continue;
						}
						if(_stack[i].player == null){
							continue;
						}
						
						// PlayEnd and Stop both count as free; slots in any other status are
						// skipped.
						if(_stack[i].player.GetStatus() == CriAtomExPlayer.Status.PlayEnd ||
						   _stack[i].player.GetStatus() == CriAtomExPlayer.Status.Stop ){
							useIndex = i;
							return _stack[i];
						}
					}
					
					useIndex = -1;
					return null;
				}
				
				public StackItem GetSource(int index)
				{
					// An index outside the stack returns null.
					if(index < 0 || index >= _stack.Length){
						return null;
					}
					return _stack[index];
				}
				
				public StackItem GetSource(string name)
				{
					// An empty name returns null, since cleared slots hold string.Empty and would
					// otherwise match.
					if(string.IsNullOrEmpty(name)){
						return null;
					}

					foreach( var item in _stack){
						if(item.name.Equals(name)){
							return item;
						}
					}
					
					return null;
				}

				/// <summary>
				/// Returns the live array, so callers work on the slots themselves.
				/// </summary>
				public StackItem[] GetAllSource()
				{
					return _stack;
				}
			}
		}
	}
}
