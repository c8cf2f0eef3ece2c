using UnityEngine;
using biscuit.ABControl;

namespace biscuit.Scenario.Common
{
	/// <summary>
	/// Where the scenario's resources come from (DataLoader hands every call to the loader set).
	/// Each path is relative to its kind of resource; cache keeps the loaded asset for the next call.
	/// </summary>
	public interface IDataLoader
	{
		void InitializeExt();
		void SetAssetManager(AssetManager manager);
		void ClearCache();

		T Load<T>(string path, bool addCache) where T : UnityEngine.Object;
		byte[] LoadStreamingResource(string path, params string[] args);
		byte[] LoadBytes(string path, bool cache);
		string LoadText(string path, bool cache);
		Font LoadFont(string path, bool cache);

		AudioClip LoadBGM(string path, bool cache);
		AudioClip LoadSE(string path, bool cache);
		AudioClip LoadVoice(string path, bool cache);

		string LoadLive2DModelJson(string path, bool cache);
		string LoadAliasText(string path, bool cache);
		string LoadDefineText(string path, bool cache);
		string LoadIgnoreText(string path, bool cache);
		byte[] LoadLive2DMocData(string path, bool cache);
		byte[] LoadLive2DMotionJson(string path, bool cache);
		Texture2D LoadLive2DTexture(string path, bool cache);
		byte[] LoadLive2DPoseData(string path, bool cache);
		Sprite LoadSprite(string path, bool cache);
		Sprite LoadBG(string path, bool cache);
		Sprite LoadStill(string path, bool cache);
		Sprite LoadLogIcon(string path, bool cache);
		string LoadScenarioText(string path, bool cache);
		Sprite LoadTransCharacterImage(string path, bool cache);
	}
}
