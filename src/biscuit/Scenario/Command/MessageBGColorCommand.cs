/*
 * Changes the message background of a named pane to an RGBA colour over a time, with optional
 * waiting through DoWaitProcess.
 */
using Elranix;

namespace biscuit.Scenario.Command {
	/// <summary>
	/// メッセージ背景色変更コマンド
	/// </summary>
	public class MessageBGColorCommand : ScenarioBaseCommand {
		public MessageBGColorCommand (IScenarioInterpreterAccessor accessor) : base (accessor) {
		}//MessageBGColorCommand

		public override void Execute (Process process, ArgsStack args)
		{
			float red = args.Float (0, 0.0f);
			float green = args.Float (1, 0.0f);
			float blue = args.Float (2, 0.0f);
			float alpha = args.Float (3, 1.0f);
			float time = args.Float (4, 0.0f);
			// The pane key is argument 6, after the wait flag at argument 5; the defaults give
			// opaque black, time 0 and the default pane.
			string pane_key = args.String (6, "__DEFAULT_PANE__");
			if (_intep.interpreter.pane.ContainsKey(pane_key)) {
				biscuit.Scenario.Common.ScenarioPane pane = _intep.interpreter.pane[pane_key];
				if (pane != null) {
					// The wait flag is read only once the pane has been found.
					bool wait = args.Bool (5, true);
					System.Action func = this.DoWaitProcess (wait, process);
					pane.OnChangePaneColor (red, green, blue, alpha, time, func);
				}
			}//if
		}//Execute
	}//MessageBGColorCommand
}//namespace biscuit.Scenario.Command
