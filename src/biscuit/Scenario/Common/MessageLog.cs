/*
 * Holds one log entry: an actor name and message, settable only inside this class or its
 * subclasses, plus a list of VoiceData that can start with one voice and grow through AddVoice.
 */
using System.Collections.Generic;

namespace biscuit.Scenario.Common
{
	public class MessageLog
	{
		public static List<VoiceData> stackVoiceDat = new List<VoiceData>();

		public string ActorName { get; protected set; }
		public string Message { get; protected set; }
		private List<VoiceData> voices = new List<VoiceData>();
		public List<VoiceData> Voices { get { return this.voices; } }

		public MessageLog(string actorName, string message, VoiceData voice = null)
		{
			this.ActorName = actorName;
			this.Message = message;
			if(voice != null) {
				this.voices.Add(voice);
			}
		}

		public void AddVoice(VoiceData voice)
		{
			this.voices.Add(voice);
		}

		public void ClearAllTag() {
			var t = new RichText(this.Message);
			this.Message = t.Substring(0, t.Length, true);
		}
		
	}
}
