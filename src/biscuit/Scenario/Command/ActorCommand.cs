/*
 * Scenario commands that place an actor on the current pane, or turn the whole actor or its body.
 * ActorCommand builds EntityParam from the arguments for the resource and instance names and reads
 * motion, position, scale and tag from fixed slots. The angle commands look up an existing
 * ActorEntity by name. They pass an optional wait flag through DoWaitProcess and hand the
 * resulting step to the entity.
 */
using UnityEngine;

using biscuit;
using biscuit.ABControl;
using biscuit.Utils;

using Elranix;

using biscuit.Scenario.Entity;

namespace biscuit.Scenario.Command
{
	public class ActorCommand : ScenarioBaseCommand
	{
		public ActorCommand( IScenarioInterpreterAccessor accessor ) : base( accessor )
		{
		}

		public override void Execute( Elranix.Process process, ArgsStack args )
		{
			ExecuteFunc( process, args, false );
		}

		void ExecuteFunc( Elranix.Process process, ArgsStack args, bool skip )
		{
			EntityParam p = new EntityParam( args );
			string actor = GetResourceName( p.resourceName );

			int motion	= args.Int( 1 );
			float x		= args.Float( 2 );
			float y		= args.Float( 3 );
			// Scale falls back to 1.0 and tag to an empty string when those slots are absent.
			float s		= args.Float( 4, 1.0f );

			string tag  = args.String( 5, string.Empty );

			_intep.currentPane.OnActorHandle( actor, p.instanceName, motion, x, y, s, tag );
		}
	}


	public class ActorAngleCommand : ScenarioBaseCommand
	{
		public ActorAngleCommand( IScenarioInterpreterAccessor accessor ) : base( accessor )
		{
		}

		public override void Execute( Elranix.Process process, ArgsStack args )
		{
			string actor = args.String( 0 );

			float x = args.Float( 1 );
			float y = args.Float( 2 );
			float z = args.Float( 3 );

			// A null result skips the command; a found entity that is not an ActorEntity makes the
			// cast throw.
			ActorEntity entity = (ActorEntity)_intep.currentPane.FindEntity( actor );
			if( entity != null )
			{
				// The wait flag sits after the three angles and defaults to false.
				bool isWait = args.Bool( 4, false );
				var step = DoWaitProcess( isWait, process );

				entity.SetAngle( x, y, z, step );
			}
		}
	}


	public class ActorBodyAngleCommand : ScenarioBaseCommand
	{
		public ActorBodyAngleCommand( IScenarioInterpreterAccessor accessor ) : base( accessor )
		{
		}

		public override void Execute( Elranix.Process process, ArgsStack args )
		{
			string actor = args.String( 0 );

			float deg = args.Float( 1 );
			float time = args.Float( 2 );

			ActorEntity entity = (ActorEntity)_intep.currentPane.FindEntity( actor );
			if( entity != null )
			{
				// Here the wait flag is slot 3, after the angle and duration.
				bool isWait = args.Bool( 3, false );
				var step = DoWaitProcess( isWait, process );

				entity.SetBodyAngle( deg, time, step );
			}
		}
	}
}
