/*
 * Rebuilds message log entries from a scenario text file without running it: the file is parsed as
 * a SequenceSource, and each mes command becomes a MessageLog added to the current pane. Voices
 * are collected while the commands are walked. Voice commands and the voice argument of mes fill a
 * per-actor dictionary, and voice_play commands fill a list; both are attached to the next
 * matching mes entry and then dropped. Every VoiceData is set up with lip sync off.
 */
using Elranix;

namespace biscuit.Scenario.Command {
	/// <summary>
	/// ログ表示コマンド
	/// </summary>
	public class LogMessageLoadCommand : ScenarioBaseCommand {
		public LogMessageLoadCommand (IScenarioInterpreterAccessor accessor) : base (accessor) {
		}//LogMessageLoadCommand

		public override void Execute (Process process, ArgsStack args)
		{
			string name = args.RawString (0, string.Empty, false);
			// An empty name, which is the default, ends the command before any file is loaded.
			if (name == string.Empty) {
				return;
			}
			string source = Common.DataLoader.LoadScenarioText (name, false);
			SequenceSource command = new SequenceSource ();
			command.Load (source);
			System.Collections.Generic.Dictionary<string, biscuit.Scenario.Common.VoiceData> list_voice = new System.Collections.Generic.Dictionary<string, biscuit.Scenario.Common.VoiceData> ();
			System.Collections.Generic.List<biscuit.Scenario.Common.VoiceData> list_sub_voice = new System.Collections.Generic.List<biscuit.Scenario.Common.VoiceData>();
			for (int i=0; i<command.Length(); i++) {
				if(command[i].Command() == "mes"){
					string character_param = (command [i].args[0].arg == null)?(string.Empty):(command [i].args [0].arg);
					MessageParam message_param = new MessageParam (character_param);
					string voice_name = command[i].args[1].arg;
					if (voice_name != null && voice_name != string.Empty) {
						// Only one pending voice is kept per actor name, and a newer one replaces
						// the older.
						if(list_voice.ContainsKey(message_param.actorName)){
							list_voice.Remove (message_param.actorName);
						}//if
						biscuit.Scenario.Common.VoiceData voice = new biscuit.Scenario.Common.VoiceData (_intep.audio);
						voice.Setup (voice_name, 1.0f, 0.0f, false);
						voice.LipSync = false;
						list_voice.Add (message_param.actorName, voice);
					}//if
					// Escaped \n sequences in the text become real newlines before ReplaceString
					// runs.
					string message = command [i].args [2].arg.Replace("\\n", "\n");
					message = _intep.ReplaceString (message);
					biscuit.Scenario.Common.MessageLog log = new Scenario.Common.MessageLog (message_param.displayName, message);
					// Every voice from voice_play lines since the previous mes goes onto this
					// entry, and the list is then cleared so none is reused.
					foreach(biscuit.Scenario.Common.VoiceData vfx in list_sub_voice){
						log.AddVoice (vfx);
					}//foreach
					list_sub_voice.Clear ();
					// The actor's pending voice is attached at most once and then removed, so a
					// voice line before two mes lines by the same actor appears only on the first,
					// unless the second carries its own voice.
					if(list_voice.ContainsKey(message_param.actorName)){
						log.AddVoice (list_voice [message_param.actorName]);
						list_voice.Remove (message_param.actorName);
					}//if
					_intep.currentPane.AddMessageLog (log);
				}else if(command[i].Command() == "voice"){
					string actor_name = command [i].args [0].arg;
					string voice_name = command [i].args [1].arg;
					if (actor_name != null && voice_name != null && actor_name != string.Empty && voice_name != string.Empty) {
						biscuit.Scenario.Common.VoiceData voice = new biscuit.Scenario.Common.VoiceData (_intep.audio);
						voice.Setup (voice_name, 1.0f, 0.0f, false);
						voice.LipSync = false;
						if(list_voice.ContainsKey(actor_name)){
							list_voice.Remove (actor_name);
						}//if
						list_voice.Add (actor_name, voice);
					}//if
				}else if(command[i].Command() == "voice_play"){
					string actor_name = command [i].args [0].arg;
					string voice_name = command [i].args [1].arg;
					// stop_other_play is true unless a fourth argument exists and reads false in
					// any case; e.g. FALSE gives false, while a three-argument line gives true.
					bool stop_other_play = command [i].Length () < 4 || command [i].args [3].arg.ToLower () != "false";
					if (actor_name != null && voice_name != null && actor_name != string.Empty && voice_name != string.Empty) {
						biscuit.Scenario.Common.VoiceData voice = new biscuit.Scenario.Common.VoiceData (_intep.audio);
						voice.Setup (voice_name, 1.0f, 0.0f, false);
						voice.StopOtherPlay = stop_other_play;
						voice.LipSync = false;
						list_sub_voice.Add (voice);
					}//if
				}//if
			}//for
		}//Execute
	}//LogMessageLoadCommand
}//namespace biscuit.Scenario.Command
