/*
 * Supplies assets to the scenario player and hides where each kind is stored. Byte and text loads
 * go through Load<T>, which splits the path into a bundle name and an asset name and reads them
 * through the AssetManager given to SetAssetManager, so that manager must be set before any Load
 * call. Most other asset kinds are passed straight to either the per-scenario private resource
 * manager or the shared common one. Fonts try both managers before the built-in Resources folder,
 * and the audio methods ignore their path.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using biscuit.ABControl;
using biscuit.Scenario.Common;
using biscuit.Utils;
using Y3.Utils;
using DRAVILOR;

namespace Y3.Scenario
{
	/// <summary>
	/// ロード先の違いを吸収するやつ。
	/// </summary>
	public	class	Y3DataLoader : biscuit.Scenario.Common.IDataLoader
	{
		const string COMMON_BUNDLE_NAME = "scenario_common/";

		/** アセットマネージャのインスタンス。 */
		private AssetManager am;

		/** 現在参照中のアセットバンドル名。 */
		private string privateBundleName = string.Empty;

		/** キャッシュしているアセットデータ。 */
		private Dictionary<string, UnityEngine.Object> cacheData = new Dictionary<string, UnityEngine.Object>();

		/// <summary>
		/// オリジナルのローダを使用しないため、処理ブロック。
		/// </summary>
		public	void	InitializeExt()
		{
		}

		/// <summary>
		/// アセットマネージャを設定する。
		/// </summary>
		/// <param name="manager">設定するアセットマネージャ。</param>
		public void SetAssetManager(AssetManager manager)
		{
			am	= manager;
		}

		/// <summary>
		/// キャッシュを消去する。
		/// </summary>
		public void ClearCache()
		{
			cacheData.Clear();
		}

		public	T Load<T>( string path, bool addCache) where T : UnityEngine.Object
		{
			// Surrounding whitespace is trimmed first. The split is at the last slash and the
			// asset name keeps that slash: "chara/face/smile" gives bundle "chara/face" and asset
			// "/smile". A path with no slash gives a delimiter of -1, and Substring then throws.
			path = path.Trim();
			int delimiter = path.LastIndexOf("/");
			String bundleName = path.Substring( 0, delimiter);
			String assetName  = path.Substring( delimiter);
			am.LoadBundle( bundleName, addCache);
			return am.Get<T>( bundleName, assetName);
		}

		public byte[] LoadStreamingResource(string path, params string[] args)
		{
			return	null;
		}

		public	byte[]	LoadBytes(string path, bool cache)
		{
			// Returns null when the text asset is not found; LoadText behaves the same way.
			TextAsset	ta	= Load<TextAsset>(path, cache);
			if (ta == null) { return null; }
			return	ta.bytes;
		}

		public string LoadText(string path, bool cache)
		{
			TextAsset ta = Load<TextAsset>(path, cache);
			if (ta == null) { return null; }
			return ta.text;
		}


		public AudioClip LoadBGM(string path, bool cache = false)
		{
			return new AudioClip();
		}
		public AudioClip LoadSE( string path, bool cache = false)
		{
			return new AudioClip();
		}
		public AudioClip LoadVoice( string path, bool cache = false)
		{
			return new AudioClip();
		}
		/// <summary>
		/// Aliases, ignore lists, stills and scenario text come from the private manager; defines
		/// come from the common one.
		/// </summary>
		public string LoadAliasText( string path, bool cache = false)
		{
			return SingletonMonoBehaviour<ScenarioPrivateResourceManager>.Instance.GetAliasText( path);
		}
		public string LoadDefineText( string path, bool cache = false)
		{
			return SingletonMonoBehaviour<ScenarioCommonResourceManager>.Instance.GetDefineText( path);
		}
		public string LoadIgnoreText( string path, bool cache = false)
		{
			return SingletonMonoBehaviour<ScenarioPrivateResourceManager>.Instance.GetIgnoreText( path);
		}
		public Sprite LoadStill( string path, bool cache = false)
		{
			return SingletonMonoBehaviour<ScenarioPrivateResourceManager>.Instance.GetStill( path);
		}
		public Sprite LoadLogIcon( string voice_id, bool cache = false)
		{
			Sprite logIcon	= null;
			try
			{
				// The two characters at index 3 and 4 of voice_id are parsed as the icon number,
				// so "vo_07a" gives 7. A null or too-short id, non-digits, or any exception from
				// the manager produce a null icon instead of an error.
				logIcon	= SingletonMonoBehaviour<ScenarioCommonResourceManager>.Instance.GetLogIcon( int.Parse( voice_id.Substring( 3, 2) ));
			}
			catch (Exception)
			{
				logIcon	= null;
			}
			return logIcon;
		}
		public string LoadScenarioText( string path, bool cache = false)
		{
			return SingletonMonoBehaviour<ScenarioPrivateResourceManager>.Instance.GetScenarioText( path);
		}
		public Font LoadFont( string path, bool cache = false)
		{
			// Lookup order is private manager, then common manager, then Resources/Fonts/<path>;
			// the result is null when none of them has the font.
			Font font = SingletonMonoBehaviour<ScenarioPrivateResourceManager>.Instance.GetFont( path);
			if (font != null)
			{
				return font;
			}
			font = SingletonMonoBehaviour<ScenarioCommonResourceManager>.Instance.GetFont( path);
			if (font != null)
			{
				return font;
			}
			font = Resources.Load<Font>("Fonts/" + path);
			return font;
		}
		public string LoadLive2DModelJson( string path, bool cache = false)
		{
			// All Live2D data, sprites, backgrounds and character images are taken from the common
			// manager.
			return SingletonMonoBehaviour<ScenarioCommonResourceManager>.Instance.GetLive2DModelJson( path);
		}
		public byte[] LoadLive2DMocData( string path, bool cache = false)
		{
			return SingletonMonoBehaviour<ScenarioCommonResourceManager>.Instance.GetLive2DMocData( path);
		}
		public byte[] LoadLive2DMotionJson( string path, bool cache = false)
		{
			return SingletonMonoBehaviour<ScenarioCommonResourceManager>.Instance.GetLive2DMotionJson( path);
		}
		public Texture2D LoadLive2DTexture( string path, bool cache = false)
		{
			return SingletonMonoBehaviour<ScenarioCommonResourceManager>.Instance.GetLive2DTexture( path);
		}
		public byte[] LoadLive2DPoseData( string path, bool cache = false)
		{
			return SingletonMonoBehaviour<ScenarioCommonResourceManager>.Instance.GetLive2DPoseData( path);
		}
		public Sprite LoadSprite(string path, bool cache = false)
		{
			return SingletonMonoBehaviour<ScenarioCommonResourceManager>.Instance.GetSprite( path);
		}
		public Sprite LoadBG( string path, bool cache = false)
		{
			return SingletonMonoBehaviour<ScenarioCommonResourceManager>.Instance.GetBG( path);
		}
		public Sprite LoadTransCharacterImage(string path, bool cache = false)
		{ 
			return SingletonMonoBehaviour<ScenarioCommonResourceManager>.Instance.GetTransCharacterImage( path);
		}
	}
}
