/*
 * Deletes a named entity after clearing its animation: the process is stopped, and the completion
 * callback removes the entity and plays the process again.
 */
using UnityEngine;
using Elranix;
using biscuit.Scenario.Common;
using biscuit.Scenario.Entity;

namespace biscuit.Scenario.Command
{
	public class DeleteCommand : ScenarioBaseCommand
	{
		public DeleteCommand (IScenarioInterpreterAccessor accessor) : base(accessor)
		{

		}
		
		public override void Execute (Process process, ArgsStack args)
		{
			var p = new EntityParam(args);

			var entity = _intep.currentPane.FindEntity(p.instanceName);
			// An unknown name returns before Stop, so the process keeps running.
			if (entity == null) {
				return;
			}

			process.Stop ();

			entity.SetAnimation (string.Empty, false, () => {
				_intep.currentPane.DeleteEntity(entity);
				process.Play();
			});
		}
	}
}
