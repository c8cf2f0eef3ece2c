/*
 * Holds one actor voice clip and its playback state on top of an IAudioManager: Setup names the
 * clip and arms it, Play stops other voices if asked, registers the clip and plays it, and Stop
 * ends it at once or with a fade. Played and Finished start true, Setup sets them false, Play sets
 * played and playing, and finished returns to true when the audio manager's completion or stop
 * callback runs.
 */
using UnityEngine;

using biscuit.Scenario.Common;

namespace biscuit.Scenario.Common{
	public class VoiceData{
		private IAudioManager audio;

		private string name;
		private float volume;
		private float duration;
		private bool loop;
		private string playingName;
		private bool played;
		private bool lipsync;
		private bool stopOtherPlay;
		private bool playing;
		private bool finished;

		public VoiceData( IAudioManager audio ){
			this.audio = audio;
			this.name = string.Empty;
			this.playingName = string.Empty;
			this.volume = 1.0f;
			this.duration = 0.0f;
			this.loop = false;
			// A new voice counts as already played and finished, so nothing plays until Setup
			// names a clip.
			this.played = true;
			this.playing = false;
			this.lipsync = ScenarioConfig.Instance.lipsync;
			this.stopOtherPlay = true;
			this.finished = true;
		}

		public string Name{ get{ return this.name; } }
		public bool Played{ get{ return this.played; } }
		public bool Finished{ get{ return this.finished; } }
		public bool Playing{ get{ return this.playing; } }
		/// <summary>
		/// Lip sync applies only while both this voice's flag and the global config flag are on.
		/// </summary>
		public bool LipSync{ get{ return lipsync && ScenarioConfig.Instance.lipsync; } set{ this.lipsync = value; } }
		public bool StopOtherPlay{ set{ stopOtherPlay = value; } }

		public void Setup( string name, float volume = 1.0f, float duration = 0, bool loop = false ){
			// The previous clip is stopped with zero duration, so it is unregistered at once
			// before the name is replaced.
			Stop( 0 );
			this.name = name;
			this.played = false;
			this.volume = volume;
			this.duration = duration;
			this.loop = loop;
			this.playing = false;
			this.stopOtherPlay = true;
			this.finished = false;
			this.lipsync = ScenarioConfig.Instance.lipsync;
		}

		public void Play(){
			
			if( stopOtherPlay ){
				StopAllVoice();
			}
			// With an empty name only the stop of other voices happens; played stays false.
			if( name != string.Empty ){
				string stopName = name;
				audio.RegistVoice( name, ()=>{
					audio.PlayVoice( name, volume, duration, loop , (string fileName ) =>{
					audio.UnRegistVoice( stopName );
					playing = false;
					finished = true;
					});	
						
				});
				// These flags are set right after RegistVoice returns; the completion callback
				// later sets playing false and finished true.
				playingName = name;
				played = true;
				playing = true;
				finished = false;
			}
			
		}

		
		
		public void Stop(){
			Stop( duration );
		}

		private void Stop( float duration ){
			// playingName is cleared on every stop, so a second Stop does nothing until Play runs
			// again.
			if( playingName != string.Empty ){
				string stopName = playingName;

				if( duration == 0 ){
					audio.UnRegistVoice( stopName );
					playing = false;
					finished = true;
				}else{
					audio.StopVoice( playingName, duration, ()=>{
						audio.UnRegistVoice( stopName );
						playing = false;
						finished = true;
					});
				}
				playingName = string.Empty;
			}
		}

		public void StopAllVoice(){
			audio.StopAllVoice();
		}

		public void LoadAndPlay(){
			// Play registers the clip again itself inside this callback.
			audio.RegistVoice( name, ()=>{
				Play();
			});
		}

		/// <summary>
		/// Name, playing name, volume, duration and stopOtherPlay are copied; loop and playing are
		/// false, and played and finished keep the constructor's true.
		/// </summary>
		public VoiceData Clone(){
			VoiceData data = new VoiceData( audio );
			data.name = this.name;
			data.playingName = this.playingName;
			data.volume = this.volume;
			data.duration = this.duration;
			data.loop = false;
			data.playing = false;
			data.stopOtherPlay = this.stopOtherPlay;
			return data;
		}

		public float GetCurrentVolume(){
			// Returns 0 when the voice is not playing, without asking the audio manager.
			if( playing ){
				return audio.GetCurrentVoiceVolume( name );
			}else{
				return 0.0f;
			}
			
		}
	}
}
