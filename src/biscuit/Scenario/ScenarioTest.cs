/*
 * Debug component that loads a scenario script from an asset bundle and plays it. OnTap uses the
 * bundle named in the inspector. The ID input and dropdown paths check the ID against
 * scenarioIdList and build a scripts path inside the development bundle. ShowScenario creates an
 * AssetManager and loads the local manifest; the manifest callback loads the bundle, fetches the
 * TextAsset and starts ScenarioLoader. ScenarioInitCallback hides the loading canvas and clears
 * nowLoading, and ScenarioEndCallback unloads every loaded bundle.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using biscuit.ABControl;
using biscuit.Utils;

namespace biscuit.Scenario
{
    public class ScenarioTest : MonoBehaviour
    {
        private const string developmentABName = "scenario_dev";

        [SerializeField]
        Canvas loadingCanvas;

        bool nowLoading = false;

        [SerializeField]
        string assetName;

        AssetManager manager;

        [SerializeField]
        private InputField idInput;

        [SerializeField]
        private Dropdown idSelect;

        /// <summary>
        /// Valid scenario IDs. OnLoadByIDSelect indexes this list by dropdown position, so its
        /// order must match the dropdown options.
        /// </summary>
        List<string> scenarioIdList = new List<string>();

        private void ShowScenario(string assetBundleName, string assetName)
        {
            loadingCanvas.gameObject.SetActive(true);

            manager = AssetManager.Instantiate(null, ScenarioConfig.Instance.IsSimulation);

            // Bundles come from a per-platform folder: Android when running on Android, and iOS on
            // every other platform, including the editor.
            string buildTarget = "iOS";
            if (Application.platform == RuntimePlatform.Android)
            {
                buildTarget = "Android";
            }

            string assetBundleUrl = ScenarioConfig.Instance.AssetBundleUrl + "/" + buildTarget + "/";

            // Passed to LoadLocalManifest, so loading the bundle starts only after the manifest
            // load calls back. The asset is looked up by its full path, so bundle scenario_dev
            // with script scripts/1 gives assets/assetbundle/scenario_dev/scripts/1.
            System.Action<bool> InitCallback = delegate (bool result)
            {
                manager.LoadBundleAsync(assetBundleName, true, (info) =>
                {
                    manager.GetAsync<TextAsset>(assetBundleName, "assets/assetbundle/" + assetBundleName + "/" + assetName, (scenarioText) => 
                    {
                        ScenarioLoader.ShowScenario(scenarioText.text, manager, ScenarioInitCallback, ScenarioEndCallback, SingletonMonoBehaviour<Y3.Scenario.AudioManager>.Instance, null);
                    }
                    );
                });
            };
            manager.Initialize("dummypath");
            manager.LoadLocalManifest(ScenarioConfig.Instance.AssetBundleJson, InitCallback);
        }

        private void ScenarioInitCallback()
        {
            loadingCanvas.gameObject.SetActive(false);
            nowLoading = false;
        }

        private void ScenarioEndCallback(string result)
        {
            Debug.Log("call ScenarioEndCallback");

            // Once the scenario ends, frees every bundle the manager lists as loaded.
            foreach (var abName in manager.LoadAssetBundleNames)
            {
                Debug.Log("remove unbundle: " + abName);
                manager.UnLoadBundle(abName, true);
            }
        }

        public void OnTap(string scriptName)
        {
            // Ignores taps until ScenarioInitCallback clears the flag. The ID paths skip this
            // guard.
            if (nowLoading)
                return;

            nowLoading = true;

            ShowScenario(assetName, scriptName);
        }

        public void OnClear()
        {
            Resources.UnloadUnusedAssets();
        }

        public void OnLoadByIDInput()
        {
            var id = idInput.text;
            ShowScenario(id);
        }

        private void ShowScenario(string id)
        {
            // Empty input and unknown IDs are logged as errors, and nothing is loaded.
            if (id == string.Empty)
            {
                Debug.LogError("IDが入力されていません");
                return;
            }

            if (!scenarioIdList.Exists(e => e == id))
            {
                Debug.LogError("入力されたIDが存在しません");
                return;
            }

            var scriptName = string.Format("scripts/{0}", id);
            ShowScenario(developmentABName, scriptName);
        }

        public void OnLoadByIDSelect()
        {
            // The dropdown's selected index picks the ID. An index past the end of the list throws
            // ArgumentOutOfRangeException.
            var id = scenarioIdList[idSelect.value];

            ShowScenario(id);
        }
    }
}
