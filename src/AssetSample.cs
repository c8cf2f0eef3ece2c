/*
 * Unity test component that switches one Image between sprites held in two asset bundles. Start
 * sets up the AssetManager and loads the local manifest. Each button handler unloads the other
 * bundle, loads its own asynchronously, then sets the Sprite once that load calls back.
 */
using UnityEngine;
using UnityEngine.UI;

using biscuit.ABControl;

public class AssetSample : MonoBehaviour
{
	public Image image;

	private AssetManager manager;

	void Start()
	{
		Debug.Log("AssetSample / Start");
		manager = AssetManager.Instantiate(null, true);
		manager.Initialize("dummypath");
		manager.LoadLocalManifest("asset_bundle.json", null);
	}
	public void OnLoadA()
	{
		manager.UnLoadBundle("data/package-b", true);
		manager.LoadBundleAsync("data/scenario_123", true, (info) =>
		{
			manager.GetAsync<Sprite>("data/scenario_123", "PackageA-PIC", (obj) => { image.sprite = obj; });
		});
	}

	public void OnLoadB()
	{
		manager.UnLoadBundle("scenario_123", true);
		manager.UnLoadBundle("data/package-a", true);
		manager.LoadBundleAsync("data/package-b", true, (info) =>
		{
			manager.GetAsync<Sprite>("data/package-b", "PackageB-PIC", (obj) => { image.sprite = obj; });
		});
	}
}
