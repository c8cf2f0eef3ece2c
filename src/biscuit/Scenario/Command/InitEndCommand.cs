using Elranix;

namespace biscuit.Scenario.Command {
	/// <summary>
	/// 初期処理終了コマンド
	/// </summary>
	public class InitEndCommand : ScenarioBaseCommand {
		public InitEndCommand (IScenarioInterpreterAccessor accessor) : base (accessor) {
		}//InitEndCommand

		public override void Execute (Process process, ArgsStack args)
		{
			// Takes no arguments and hands control back to the interpreter once setup is done.
			_intep.OnInitEndHandle ();
		}//Execute
	}//InitEndCommand
}//namespace biscuit.Scenario.Command
