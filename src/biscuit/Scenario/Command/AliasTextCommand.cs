/*
 * Loads an alias text file named by argument 0 and adds its contents to the interpreter's alias
 * resources, stopping the process during the load and playing it again afterwards.
 */
using Elranix;
using biscuit.Scenario.Common;

namespace biscuit.Scenario.Command
{
	public class AliasTextCommand : ScenarioBaseCommand
	{
		public AliasTextCommand (IScenarioInterpreterAccessor accessor) : base(accessor)
		{

		}

		public override void Execute (Process process, ArgsStack args)
		{
			var file = args.String(0, string.Empty);
			if (file != null) {
				process.Stop ();
				string aliasText = DataLoader.LoadAliasText (file);
				_intep.AddAliasResources (aliasText);

				process.Play();
			}
		}
	}
}
