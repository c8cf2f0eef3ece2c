/*
 * Fronts one DownloadManager for the scenario-common resource type and exposes typed asset getters
 * built on it. The manager component is created and set up lazily on first use, and every call
 * goes through it, so version checks, downloads, manifest saving, loading and unloading all act on
 * that one component. Each getter builds a bundle name by adding a folder or file-derived suffix
 * to the resource type string, then calls GetResource. GetResource normalizes both names, loads
 * the bundle synchronously and logs an error when the bundle or the asset is missing. Define text
 * falls back to a built-in Resources asset when the bundle yields nothing.
 */
using System;
using UnityEngine;
using DG.Tweening;
using biscuit;
using Y3.Download;
using biscuit.Utils;
using biscuit.ABControl;


namespace DRAVILOR
{

public class ScenarioCommonResourceManager : SingletonMonoBehaviour<ScenarioCommonResourceManager> {
	public static readonly ResourceType RESOURCE_TYPE = ResourceType.ScenarioCommon;

	/// <summary>
	/// Stays null until the Downloader property is first read, and is set back to null by Clean.
	/// </summary>
	DownloadManager downloader;
	DownloadManager Downloader
	{
		get
		{
			// The component is added to this GameObject and set up with the resource type name
			// only once; every public member reads this property, so a call made after Clean
			// builds and sets up a new one.
			if( downloader == null )
			{
				downloader = gameObject.AddComponent< DownloadManager >();
				downloader.Setup( ResouceTypeExtension.ToString( RESOURCE_TYPE ) );
			}

			return downloader;
		}
	}

	public void Clean()
	{
		Downloader.Clean();
		// Clearing the field makes the next Downloader access add and set up a fresh component
		// instead of reusing the cleaned one.
		downloader = null;
	}

	public bool IsLoadLocalManifest()
	{
		return Downloader.IsLoadLocalManifest();
	}


	public void SaveVersionInfo( bool clearLocalReference = false )
	{
		Downloader.SaveVersionInfo( clearLocalReference );
	}

	public void ResourceListCheck( GameResourceVersionEntity local, GameResourceVersionEntity server, DownloadManager.ListCheckendCallback checkCallback, System.Action< biscuit.Network.APIClient.ErrorInfo > errorCallback )
	{
		Downloader.ResourceListCheck( local, server, checkCallback, errorCallback );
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
		Downloader.ExecuteDownload( callback, assetbundle_callback, progressCallback, allComplete, disconnect );
	}

	public void SaveAssetBundleManifest()
	{
		Downloader.SaveAssetBundleManifest();
	}
		
	public void Load(Action<string> callback)
	{
		Downloader.LoadAssetBundleAsync(ResouceTypeExtension.ToString(RESOURCE_TYPE), callback);
	}

	public T GetResource<T> (string bundleName, string resourceName ) where T : UnityEngine.Object
	{
		// Lower-cases first, then strips any run of CR/LF at the end only, so "Font\r\n" becomes
		// "font" while inner line breaks are kept.
		bundleName = System.Text.RegularExpressions.Regex.Replace (bundleName.ToLower(), @"[\r\n]+$", string.Empty);
		resourceName = System.Text.RegularExpressions.Regex.Replace (resourceName.ToLower(), @"[\r\n]+$", string.Empty);

		// A null or empty result from the synchronous load counts as a missing bundle; the method
		// returns default(T), which is null for these Unity object types, before any asset lookup.
		if( string.IsNullOrEmpty( Downloader.LoadAssetBundle( bundleName ) ) )
		{
			Debug.LogError( "bundle not found :" + bundleName );
			return default(T);
		}

		T resource = Downloader.GetResource<T>( bundleName, resourceName );
		// A missing asset is logged but still returned as null, so every getter below must handle
		// null.
		if(resource == null)
		{
			Debug.LogErrorFormat( "file not found : [{0}][{1}]", bundleName, resourceName );
		}

		return resource;
	}
	
	public void UnloadAssetBundle( string bundleName )
	{
		Downloader.UnloadAssetBundle( bundleName );
	}

	public void UnloadAllAssetBundles()
	{
		Downloader.UnloadAllAssetBundles();
	}

	public Font GetFont( string path )
	{
		// Only the exact empty string returns null here without logging anything.
		if(path == string.Empty) {
			return null;
		}
		return GetResource< Font >( ResouceTypeExtension.ToString( RESOURCE_TYPE ) +"/font", path );
	}

	public string GetLive2DModelJson(string path)
	{
		// Splits at the last slash: "chara/c001/model.json" gives indexOf 10, folder "/chara/c001"
		// and file name "model.json", so the bundle is the type string plus "/chara/c001".
		int indexOf = path.LastIndexOf("/");
		string folder = "/" + path.Substring(0, indexOf);
		string fileName = path.Substring(indexOf+1);
		TextAsset text = GetResource<TextAsset> (ResouceTypeExtension.ToString(RESOURCE_TYPE)+folder, fileName );
		if(text != null){
			return text.text;
		}

		else return string.Empty;
	}

    public byte[] GetLive2DMocData(string path)
    {
        int indexOf = path.LastIndexOf("/");
		string folder = "/" + path.Substring(0, indexOf);
		string fileName = path.Substring(indexOf+1);
        TextAsset text = GetResource<TextAsset> (ResouceTypeExtension.ToString(RESOURCE_TYPE)+folder, fileName );
        if (text != null)
        {
            return text.bytes;
        }

        return null;
    }

    public byte[] GetLive2DMotionJson(string path)
    {
		int indexOf = path.LastIndexOf("/");
		string folder = "/" + path.Substring(0, indexOf);
		string fileName = path.Substring(indexOf+1);

		// Scenarioでは不要なので取り除く
		folder = folder.Substring(0, folder.IndexOf("/motion"));
        TextAsset text = GetResource<TextAsset> (ResouceTypeExtension.ToString(RESOURCE_TYPE)+folder, fileName );
        if (text != null)
        {
            return text.bytes;
        }

        return null;
    }
	public Texture2D GetLive2DTexture(string path)
	{
		int indexOf = path.LastIndexOf("/");

		string folder = "/" + path.Substring(0, indexOf);
		string fileName = path.Substring(indexOf + 1);

		// Scenarioでは不要なので取り除く
		folder = folder.Substring(0, folder.IndexOf("/model_tex"));
        return GetResource<Texture2D>(ResouceTypeExtension.ToString(RESOURCE_TYPE) + folder, fileName);
	}
    public byte[] GetLive2DPoseData(string path)
    {
        int indexOf = path.LastIndexOf("/");
		string folder = "/" + path.Substring(0, indexOf);
		string fileName = path.Substring(indexOf+1);
        TextAsset text = GetResource<TextAsset> (ResouceTypeExtension.ToString(RESOURCE_TYPE)+folder, fileName );
        if (text != null)
        {
            return text.bytes;
        }

        return null;
    }
	public Sprite GetSprite(string path)
	{
        return GetResource<Sprite>(ResouceTypeExtension.ToString(RESOURCE_TYPE) + "/sprite", path);
	}

	public Sprite GetBG(string path)
	{
        // The path serves as both the bundle suffix and the asset name: "bg01" reads the asset
        // "bg01" from the bundle with the type string plus "/bg01".
        return GetResource<Sprite>(ResouceTypeExtension.ToString(RESOURCE_TYPE) + "/" + path, path);
	}

	public Sprite GetLogIcon(int character_id)
	{
		// The format pads the id to at least four digits, so 7 gives "adv_chara_icon_0007", used
		// as both bundle suffix and asset name.
		string files = string.Format("adv_chara_icon_{0:0000}", character_id);
		return GetResource<Sprite>(ResouceTypeExtension.ToString(RESOURCE_TYPE) + "/" + files, files);
	}

	public Sprite GetTransCharacterImage(string path)
	{
		// Only the bundle name gets the "trans_" prefix; the asset name is the bare path.
		return GetResource<Sprite>(ResouceTypeExtension.ToString(RESOURCE_TYPE) + "/trans_" + path, path);
	}

	public string GetDefineText( string path )
	{
		//common 非消去
		TextAsset text = GetResource< TextAsset >(ResouceTypeExtension.ToString(RESOURCE_TYPE) + "/func", path );
		if(text != null)
		{
			return text.text;
		}

		// Reached when the bundle or asset is missing, after GetResource has already logged an
		// error; a Resources asset at "Scenario/define/" plus the path is tried next, and an empty
		// string is returned when both fail.
		text = Resources.Load<TextAsset>("Scenario/define/" + path);
		if(text != null)
		{
			return text.text;
		}
		return string.Empty;
	}
}

}
