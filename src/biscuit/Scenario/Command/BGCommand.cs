/*
 * Places a background in two stages. The args overload reads x, y, scale and layer, then the typed
 * overload resolves the resource name and hands everything to the pane.
 */
using UnityEngine;
using Elranix;
using biscuit.Scenario.Common;
using biscuit.Scenario.Entity;

namespace biscuit.Scenario.Command
{
	public class BGCommand : ScenarioBaseCommand
	{
		public BGCommand (IScenarioInterpreterAccessor accessor) : base(accessor)
		{

		}
		
		public override void Execute (Process process, ArgsStack args)
		{
			ExecuteFunc(process, args);
		}
		


		/// <summary>
		/// Virtual so that subclasses such as AliasBGCommand can parse differently and still reach
		/// the typed overload; x and y default to 0, scale to 1 and layer to 0.
		/// </summary>
		protected virtual void ExecuteFunc(Process process, ArgsStack args)
		{
			var p = new EntityParam(args);
			var x = args.Float(1, 0f);
			var y = args.Float(2, 0f);
			var scale = args.Float(3, 1f);
			var layer = args.Int(4, 0);
			ExecuteFunc(process, p, layer, x, y, scale);
		}

		protected virtual void ExecuteFunc(Process process, EntityParam p, int layer, float x, float y, float scale)
		{
			string resourceName = GetResourceName(p.resourceName);

			_intep.currentPane.OnBGHandle(resourceName, p.instanceName, layer, x, y, scale);
		}

	}
}
