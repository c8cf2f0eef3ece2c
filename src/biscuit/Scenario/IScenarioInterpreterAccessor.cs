using System.Collections.Generic;

namespace biscuit.Scenario
{
	/// <summary>
	/// What a scenario command reaches of its ScenarioInterpreter, besides the script interpreter's
	/// own tables.
	/// </summary>
	public interface IScenarioInterpreterAccessor : Elranix.IInterpreterAccessor
	{
		new ScenarioInterpreter interpreter { get; }
		ScenarioController uiCtrl { get; }
		Dictionary<string, string> resourceAlias { get; }
		Common.IAudioManager audio { get; }
		ABControl.AssetManager assetManager { get; }
		Common.ScenarioPane currentPane { get; }
		string ReplaceString(string src);
		void Preload(List<string> ignoreList, System.Action loadend = null);
		void AddAliasResources(string aliasText);
		void OnPaneCreateHandle(string name, int layer);
		void OnPaneSelectHandle(string name);
		void OnPaneShowHandle(string name, string transition, float duration, int orientation, float softness);
		void OnPaneHideHandle(string name, string transition, float duration, int orientation, float softness);
		void OnPaneScaleHandle(string name, float scale, float duration);
		void OnInitEndHandle();
		/// <summary>Adds script text after the running script (include).</summary>
		void AppendPreserve(string src);
	}
}
