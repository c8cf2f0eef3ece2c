/*
 * Scenario commands that load or unload the asset bundle named by the first argument. Loading
 * stops the process and plays it again from the load callback, so the script waits for the bundle;
 * unloading does not pause it.
 */
using UnityEngine;

using biscuit;
using biscuit.ABControl;

using Elranix;

namespace biscuit.Scenario.Command
{
	public class ABLoadCommand : ScenarioBaseCommand
	{
		public ABLoadCommand( IScenarioInterpreterAccessor accessor ) : base( accessor )
		{
		}

		public override void Execute( Elranix.Process process, ArgsStack args )
		{
			string bundle = args.String( 0 );
			// A missing bundle name makes the command do nothing.
			if( bundle != null )
			{
				process.Stop();
				_intep.assetManager.LoadBundleAsync( bundle, true, ( AssetBundleInfo info ) =>
				{
					process.Play();
				} );
			}
		}
	}

	public class ABUnLoadCommand : ScenarioBaseCommand
	{
		public ABUnLoadCommand( IScenarioInterpreterAccessor accessor ) : base( accessor )
		{
		}

		public override void Execute( Elranix.Process process, ArgsStack args )
		{
			string bundle = args.String( 0 );
			if( bundle != null )
			{
				_intep.assetManager.UnLoadBundle( bundle );
			}
		}
	}
}
