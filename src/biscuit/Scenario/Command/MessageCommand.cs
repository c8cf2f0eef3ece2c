/*
 * Shows a line of dialogue with an optional voice and logs it. When an actor is found and the
 * voice name is not empty, display waits for the audio system's RegistVoice callback, which first
 * sets up the actor's voice; otherwise display starts at once. Subclasses choose when the process
 * resumes through the two virtual callback factories.
 */
using Elranix;

namespace biscuit.Scenario.Command {
	/// <summary>
	/// 文章表示コマンド
	/// </summary>
	public class MessageCommand : ScenarioBaseCommand {
		public MessageCommand (IScenarioInterpreterAccessor accessor) : base (accessor) {
		}//MessageCommand

		public override void Execute (Process process, ArgsStack args)
		{
			MessageParam param = new MessageParam (args);
			string voice_name = args.RawString (1, string.Empty, false);
			string message = args.RawString (2, false).Replace("\\n", "\n");
			bool lipsync = args.Bool (3, true);
			message = _intep.ReplaceString (message);
			// The process is stopped before display starts; the default finish callback stops all
			// voices and plays the process again.
			process.Stop ();
			Entity.ActorEntity targetActor = (Entity.ActorEntity)_intep.currentPane.FindEntity (param.actorName);
			if (targetActor != null && voice_name != string.Empty) {
				_intep.audio.RegistVoice (voice_name, () =>{
                    // A voice that is still playing has its lip sync link cleared before the new
                    // clip is set up.
                    if (targetActor.Voice.Playing)
                    {
                        targetActor.ClearLipSyncRelation();
                    }
                    targetActor.Voice.Setup (voice_name, 1.0f, 0.0f, false);
					targetActor.Voice.LipSync = lipsync;
					ExecuteFunc (targetActor, param, message, process);
				}					
				);//RegistVoice
			} else {				
				ExecuteFunc (targetActor, param, message, process);
			}//if
		}//Execute

		private void ExecuteFunc(Entity.ActorEntity targetActor, MessageParam param, string message, Process process)
		{
			if (targetActor != null && targetActor.IsShow () == false) {
				targetActor.SetShow (true);
			}//if
			biscuit.Scenario.Common.MessageLog log = new Scenario.Common.MessageLog (param.displayName, message);
			// Voices in the static MessageLog.stackVoiceDat go onto this entry and the stack is
			// then emptied, so each voice is logged once.
			foreach(biscuit.Scenario.Common.VoiceData vfx in biscuit.Scenario.Common.MessageLog.stackVoiceDat){
				log.AddVoice (vfx);
			}//foreach
			biscuit.Scenario.Common.MessageLog.stackVoiceDat.Clear ();
			// The actor's voice is cloned into the log only while its Played flag is false.
			if (targetActor != null && targetActor.Voice.Played == false) {
				log.AddVoice (targetActor.Voice.Clone ());
			}//if
			_intep.currentPane.AddMessageLog (log);
			_intep.currentPane.OnMessageHandle (
				targetActor,
				param.displayName,
				message,
				OnCompleteMessageFunc (process),
				OnFinishMessageFunc (process)
			);
		}//ExecuteFunc

		protected virtual System.Action OnCompleteMessageFunc(Process process)
		{
			return () => {}; 
		}//OnCompleteMessageFunc

		protected virtual System.Action OnFinishMessageFunc(Process process)
		{
			return () => {
				_intep.currentPane.StopAllVoice ();
				process.Play ();
			}; 
		}//OnFinishMessageFunc
	}//MessageCommand
}//namespace biscuit.Scenario.Command
