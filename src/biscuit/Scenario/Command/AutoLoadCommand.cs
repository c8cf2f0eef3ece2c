/*
 * Preloads resources, optionally with an ignore list read from a text file, and keeps the process
 * stopped until the preload callback plays it again.
 */
using Elranix;
using System.Collections.Generic;
using biscuit.Scenario.Common;
using System.Linq;

namespace biscuit.Scenario.Command
{
	public class AutoLoadCommand : ScenarioBaseCommand
	{
		public AutoLoadCommand (IScenarioInterpreterAccessor accessor) : base(accessor)
		{

		}

		public override void Execute (Process process, ArgsStack args)
		{
			string listFile = args.String(0, string.Empty);
			List<string> list = null;
			if (listFile != null) {
				var ignoreText = DataLoader.LoadIgnoreText(listFile);
				if (ignoreText != null) {
					// The text is split on '\n' only, so a trailing newline leaves an empty last
					// entry; when no text loads, the list passed on is null.
					list = ignoreText.Split ('\n').ToList();
				}
			}


			process.Stop ();
			_intep.Preload (list, () => {
				process.Play();
			});
		}
	}
}
