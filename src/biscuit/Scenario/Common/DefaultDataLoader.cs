/*
 * Implements IDataLoader by resolving relative paths to lower-cased asset paths inside the bundles
 * listed by an AssetManager, with an optional cache keyed by the full asset path. The typed
 * loaders only add a folder prefix and then go through Load, LoadText or LoadBytes.
 * SetAssetManager must be called before any of them.
 */
using System;
using System.Collections.Generic;
using System.IO;

using UnityEngine;

using biscuit.ABControl;

namespace biscuit.Scenario.Common
{
	public class DefaultDataLoader : IDataLoader
	{
		private AssetManager am;
		/// <summary>
		/// Keyed by the full lower-cased asset path, so the same relative path in two bundles is
		/// cached separately.
		/// </summary>
		private Dictionary<string, UnityEngine.Object> cacheData = new Dictionary<string, UnityEngine.Object>();

		public void InitializeExt() { }
		public void SetAssetManager(AssetManager manager)
		{
			this.am = manager;
		}
		public void ClearCache()
		{
			this.cacheData.Clear();
		}

		/// <summary>
		/// Searches the bundle names in order and returns the first hit. For example,
		/// "sound/bgm/Title" in bundle "main" becomes "assets/assetbundle//main/sound/bgm/Title",
		/// then "assets/assetbundle/main/sound/bgm/title" after the double slash is collapsed and
		/// the text lower-cased. Returns null if no bundle has it.
		/// </summary>
		public T Load<T>( string path, bool addCache ) where T : UnityEngine.Object
		{
			path = path.Trim();
			var folder_name = "AssetBundle/".ToLower();
			foreach(var ab_name in this.am.LoadAssetBundleNames) {
				var asset_path = string.Format("assets/{0}/{1}/{2}", folder_name, ab_name, path).Replace("//", "/").ToLower();
				// A cached entry is returned even when addCache is false, and the cast throws if
				// it was cached under another type.
				if(this.cacheData.ContainsKey(asset_path)) {
					return (T)this.cacheData[asset_path];
				}
				var r = this.am.Get<T>(ab_name, asset_path);
				if(r != null) {
					if(addCache) {
						// Reached only when the key is not yet cached, so Add cannot collide.
						this.cacheData.Add(asset_path, r);
					}
					return r;
				}
			}
			return (T)(object)null;
		}

		// Streaming Assetsフォルダ側に格納したデータをローカル上から読み込んで、Byteデータに変化する
		public byte[] LoadStreamingResource( string path, params string[] args )
		{
			var target_path = path;
			// The path is used as a format string only when arguments are given.
			if( 0 < args.Length ) target_path = string.Format( path, args );

			// On Android, streaming assets sit inside the package and are not reachable through
			// File, so the call blocks until the request is done.
			if ( Application.platform == RuntimePlatform.Android )
			{
				//	Android　は専用に開く必要がある
				var www = new WWW( target_path );
				while( !www.isDone ){}
				return www.bytes;
			}
			return File.ReadAllBytes( target_path );
		}

		public byte[] LoadBytes( string path, bool cache )
		{
			TextAsset ret = Load<TextAsset>( path, cache );
			if( ret == null ){ return null; }
			return ret.bytes;
		}

		public string LoadText( string path, bool cache )
		{
			TextAsset ret = Load<TextAsset>( path, cache );
			if( ret == null ){ return null; }
			return ret.text;
		}

		public Font LoadFont( string path, bool cache = false )
		{
			// An empty path returns null without a lookup.
			if( path == string.Empty ) return null;
			return Load<Font>( "font/" + path, cache );
		}

		public AudioClip LoadBGM( string path, bool cache = false )			{ return Load<AudioClip>( "sound/bgm/" + path, cache ); }
		public AudioClip LoadSE( string path, bool cache = false )			{ return Load<AudioClip>( "sound/se/" + path, cache ); }
		public AudioClip LoadVoice( string path, bool cache = false )		{ return Load<AudioClip>( "sound/voice/" + path, cache ); }

		public string LoadLive2DModelJson( string path, bool cache = false )	{ return LoadText( "live2d/" + path, cache ); }
		public string LoadAliasText( string path, bool cache = false )		{ return LoadText( "alias/" + path, cache ); }
		public string LoadDefineText( string path, bool cache = false )		{ return LoadText( "define/" + path, cache ); }
		public string LoadIgnoreText( string path, bool cache = false )		{ return LoadText( "ignores/" + path, cache ); }
		public byte[] LoadLive2DMocData( string path, bool cache = false )	{ return LoadBytes( "live2d/" + path, cache ); }
		public byte[] LoadLive2DMotionJson( string path, bool cache = false ){ return LoadBytes( "live2d/" + path, cache ); }
		public Texture2D LoadLive2DTexture( string path, bool cache = false ){ return Load<Texture2D>( "live2d/" + path, cache ); }
		public byte[] LoadLive2DPoseData( string path, bool cache = false )	{ return LoadBytes( "live2d/" + path, cache ); }

		public Sprite LoadSprite( string path, bool cache = false )	{ return Load<Sprite>( "sprites/" + path, cache ); }
		public Sprite LoadBG( string path, bool cache = false )		{ return Load<Sprite>( "bgs/" + path, cache ); }
		public Sprite LoadStill( string path, bool cache = false )	{ return Load<Sprite>( "stills/" + path, cache ); }
		/// <summary>
		/// Always returns null here.
		/// </summary>
		public Sprite LoadLogIcon( string path, bool cache = false ){ return null; }
		public string LoadScenarioText( string path, bool cache = false ){ return LoadText( "scripts/" + path, cache ); }
		public Sprite LoadTransCharacterImage( string path, bool cache = false )	{ return Load<Sprite>( "effects/trans/" + path, cache ); }
	}
}
