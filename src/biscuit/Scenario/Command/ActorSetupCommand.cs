/*
 * Requests an actor setup from the current pane, passing the resource name from EntityParam
 * resolved through GetResourceName, the instance name, and the layer from argument 1.
 */
using UnityEngine;
using Elranix;
using biscuit.Scenario.Common;
using biscuit.Scenario.Entity;

namespace biscuit.Scenario.Command
{
	public class ActorSetupCommand : ScenarioBaseCommand
	{
		public ActorSetupCommand (IScenarioInterpreterAccessor accessor) : base(accessor)
		{

		}
		
		//キャラのセットアップ命令

		public override void Execute (Process process, ArgsStack args)
		{
			ExecuteFunc (process, args);
		}

		private void ExecuteFunc(Process process, ArgsStack args, bool skip = false) {
			var p = new EntityParam(args);
			string resourceName = GetResourceName(p.resourceName);
			int layer = args.Int(1, 0);

			// Position and scale stay as strings, default empty, and are handed to the pane
			// unparsed.
			string pos = args.String (2, string.Empty);
			string scale = args.String (3, string.Empty);

			_intep.currentPane.OnActorSetupHandle (resourceName, p.instanceName, layer, pos, scale);
		}

	}
}
