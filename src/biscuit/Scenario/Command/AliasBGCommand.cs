/*
 * Places a background as BGCommand does, but always on layer 0 whatever argument 4 holds, and runs
 * the same placement when skipped, so backgrounds are still set while skipping.
 */
using biscuit.Scenario.Common;
using Elranix;

namespace biscuit.Scenario.Command
{
	public class AliasBGCommand : BGCommand
	{
		public AliasBGCommand(IScenarioInterpreterAccessor accessor) : base(accessor)
		{

		}

		public override void Execute(Process process, ArgsStack args)
		{
			ExecuteFunc(process, args);
		}

		public override void Skip(Process process, ArgsStack args)
		{
			ExecuteFunc(process, args);
		}

		protected override void ExecuteFunc(Process process, ArgsStack args)
		{
			var p = new EntityParam(args);
			var x = args.Float(1, 0f);
			var y = args.Float(2, 0f);
			var scale = args.Float(3, 1f);
			base.ExecuteFunc(process, p, 0, x, y, scale);
		}


	}
}
