/*
 * Wraps a DownloadManager whose resource type is a scenario id chosen at run time. Initialize must
 * run before any other member, because it is the only place the manager component is created;
 * later calls reuse that component and retarget it with Clean then Setup. Asset reads prefix
 * "scenario/" to the bundle name and do no loading themselves. The text getters turn a missing
 * asset into an empty string, and ignore text also falls back to Resources. DeleteResource removes
 * sound files under the persistent data folder whose names match a fixed pattern.
 */
using biscuit;
using UnityEngine;
using System;
using biscuit.Utils;
using Y3.Download;
using biscuit.ABControl;
using System.IO;
using System.Text.RegularExpressions;

namespace DRAVILOR
{

	public class ScenarioPrivateResourceManager : SingletonMonoBehaviour<ScenarioPrivateResourceManager>
	{
		/// <summary>
		/// Static, so every instance shares it; empty until Initialize sets it. The getters use it
		/// as the bundle name, making the current scenario id the bundle that is read.
		/// </summary>
		public static string resourceType = string.Empty;
        DownloadManager downloader;

        public void Initialize(string scenario_id)
		{
			// The component is added only once; Clean runs before Setup so the reused component is
			// switched over to the new scenario id.
			if(downloader == null)
			{
				downloader = gameObject.AddComponent< DownloadManager >();
			}
			resourceType = scenario_id;

            downloader.Clean();
            downloader.Setup(resourceType);
		}

		public bool IsLoadLocalManifest()
		{
			return downloader.IsLoadLocalManifest();
		}

		public void SaveVersionInfo( bool clearLocalReference = false )
		{
			downloader.SaveVersionInfo( clearLocalReference );
		}

		public void ResourceListCheck( GameResourceVersionEntity local, GameResourceVersionEntity server, DownloadManager.ListCheckendCallback checkCallback, System.Action< biscuit.Network.APIClient.ErrorInfo > errorCallback )
		{
			downloader.ResourceListCheck( local, server, checkCallback, errorCallback );
		}

		public void ExecuteDownload
		(
			DownloadManager.FileDownloadCallback callback,
			System.Action< biscuit.ABControl.AssetBundleInfo > assetbundle_callback,
			System.Action< string, float > progressCallback,
			System.Action allComplete,
			System.Action disconnect
		)
		{
			downloader.ExecuteDownload( callback, assetbundle_callback, progressCallback, allComplete, disconnect );
		}

		public void SaveAssetBundleManifest()
		{
			downloader.SaveAssetBundleManifest();
		}

		public void LoadAssetBundleAsync(string bundleName, Action<string> callback)
		{
			downloader.LoadAssetBundleAsync(bundleName, callback);
		}

		public string LoadAssetBundle(string bundleName)
		{
			return downloader.LoadAssetBundle(bundleName);
		}

		public T GetResource<T> (string bundleName, string resourceName ) where T : UnityEngine.Object
		{
			// The prefix is the only change to the names: with resourceType "s001" the bundle is
			// "scenario/s001", with no lower-casing, newline stripping or bundle load as in the
			// common manager.
			string _bundleName = "scenario/" + bundleName;

			return downloader.GetResource< T >( _bundleName, resourceName );
		}

		public void UnloadAssetBundle( string bundleName )
		{
			downloader.UnloadAssetBundle( bundleName );
		}
		
		public void UnloadAllAssetBundles()
		{
			downloader.UnloadAllAssetBundles();
		}
		
		private string GetStringFromTextAsset( string path )
		{
			TextAsset text = GetResource< TextAsset >(resourceType, path );
			if(text != null)
			{
				return text.text;
			}
			else
			{
				return string.Empty;
			}
		}

		private string GetStringFromTextAssetResources( string path )
		{
			TextAsset text = Resources.Load<TextAsset>("Scenario/" + path);
			if(text != null)
			{
				return text.text;
			}
			else
			{
				return string.Empty;
			}
		}

		public string GetAliasText( string path )
		{
            return GetStringFromTextAsset( path );
		}

		public string GetIgnoreText( string path )
		{
			// An empty result from the bundle, whether the asset is missing or empty, falls back
			// to the Resources asset at "Scenario/ignore/" plus the path.
			string temp = GetStringFromTextAsset( path );
			if(string.IsNullOrEmpty( temp ))
			{
				return GetStringFromTextAssetResources( "ignore/" + path );
			}
			return temp;
		}

		public Sprite GetStill( string path )
		{
			return GetResource<Sprite>(resourceType, path);
		}

		public string GetScenarioText( string path )
		{
            // Script assets carry a suffix: "ep01" reads the asset "ep01_script" from the current
            // scenario bundle.
            return GetStringFromTextAsset( path + "_script" );
		}

		public Font GetFont( string path )
		{
			if(path == string.Empty) {
				return null;
			}
			return GetResource< Font >(resourceType, path);
		}

        /// <summary>
        /// アップデートでリソースを置き換えた時に、前のリソースを削除する。
        /// リソースを更新する度に、versionが上がっていくので、消さないとストレージを圧迫するため。
        /// </summary>
        public void DeleteResource()
        {
            string[] paths = Directory.GetFiles(Application.persistentDataPath + "/snd");
            foreach (string path in paths)
            {
                string file = Path.GetFileName(path);
                // The pattern is not anchored, so it also matches inside longer names; "[a|b]"
                // accepts 'a', 'b' or '|', and the unescaped '.' matches any character, so
                // "ab123_c456_a.acb" and "ab123_c456_bxacb" both match.
                if (Regex.IsMatch(file, @"[a-z][a-z][0-9][0-9][0-9]_[a-z][0-9][0-9][0-9]_[a|b].acb"))
                {
                    File.Delete (path);
                }
            }
        }
	}
}
