/*
 * Starts a scenario: ShowScenario stores the scenario text and asset manager in static fields,
 * instantiates the scenario view prefab from Resources, wraps the end callback, and initializes
 * the ScenarioController, running it once initialization reports back.
 */
using System;
using UnityEngine;
using biscuit.Scenario.Common;
using biscuit.ABControl;
using biscuit.Scenario;

namespace biscuit.Scenario
{
	public class ScenarioLoader : MonoBehaviour
	{
        public static string ScenarioFileData = string.Empty;
        public static Action OnInitEnd = null;
        public static Action<string> OnScriptFinish = null;
        public static AssetManager AssetManager = null;

        public static void ShowScenario(
            string scenarioData,
            AssetManager assetManager,
            Action initializedCallback,
            Action<string> endCallback,
            IAudioManager audio = null,
            IDataLoader loader = null)
        {
            ScenarioFileData = scenarioData;
            AssetManager = assetManager;
            GameObject prefab = Resources.Load<GameObject>(ScenarioConfig.Instance.ScenarioViewPrefabPath);
            if (prefab == null)
            {
                // A missing prefab at the configured path stops startup with an exception instead
                // of going on to instantiate null.
                throw new System.IO.FileNotFoundException("Not Found ScenarioViewPrefab: " + ScenarioConfig.Instance.ScenarioViewPrefabPath);
            }

            GameObject prefabInstance = Instantiate(prefab);
            ScenarioController ctr = prefabInstance.GetComponent<ScenarioController>();

            // The wrapper cleans up the controller first and only then hands the result to the
            // caller's end callback, which may be null.
            OnScriptFinish = result =>
            {
                ctr.CleanupScenario();

                // シナリオ終了時に呼びたい処理をここに書く
                if (endCallback != null)
                {
                    endCallback(result);
                }
            };

            // Stored statically rather than passed to the controller; the initialized callback is
            // not invoked here.
            OnInitEnd = initializedCallback;

			ctr.InitializeScenario(result => {
				// シナリオ実行
				ctr.RunScenario();
			}, loader, audio);
        }
    }
}
