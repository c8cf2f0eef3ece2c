/*
 * Plays an animation on any entity, first resolving the animation name through GetResourceName.
 */
using Elranix;
using biscuit.Scenario.Entity;

namespace biscuit.Scenario.Command
{
	public class AnimationCommand : ScenarioBaseCommand
	{
		public AnimationCommand (IScenarioInterpreterAccessor accessor) : base(accessor)
		{

		}

		
		public override void Execute (Process process, ArgsStack args)
		{
			ExecuteFunc (process, args);
		}
		
		private void ExecuteFunc(Process process, ArgsStack args, bool skip = false) {
			string instanceName = args.String(0, string.Empty); 
			string anim = args.String(1, string.Empty);
			anim = GetResourceName (anim);
			// Only the value 1 loops; the default is 1, and 0 or 2 both play once.
			bool loop = args.Int(2, 1) == 1;


			var actor = _intep.currentPane.FindEntity (instanceName);
			if (actor != null) {
				actor.SetAnimation(anim, loop);
			}


		}
	}
}
