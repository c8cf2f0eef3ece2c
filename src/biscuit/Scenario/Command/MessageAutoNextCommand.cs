/*
 * Variant of MessageCommand that plays the process again as soon as the message completes; on
 * finish it only stops all voices on the current pane and does not play the process again.
 */
using Elranix;

namespace biscuit.Scenario.Command {
	/// <summary>
	/// 文章表示コマンド
	/// </summary>
	public class MessageAutoNextCommand : MessageCommand {
		public MessageAutoNextCommand (IScenarioInterpreterAccessor accessor) : base (accessor) {
		}//MessageAutoNextCommand

		protected override System.Action OnCompleteMessageFunc (Process process)
		{
			return () =>
			{
				process.Play();
			};
		}//OnCompleteMessageFunc

		protected override System.Action OnFinishMessageFunc (Process process)
		{
			return () =>
			{
				_intep.currentPane.StopAllVoice ();
			};
		}//OnFinishMessageFunc
	}//MessageAutoNextCommand
}//namespace biscuit.Scenario.Command
