/*
 * Static facade that forwards every load call to the single IDataLoader installed through
 * SetLoader. AudioManager and Live2DModelData reach their resources through it, so the choice of
 * loader decides where all assets come from. SetLoader must run before any other member, because
 * each one dereferences the stored loader directly.
 */
using System;

using UnityEngine;

using biscuit.ABControl;
using biscuit.Utils;

namespace biscuit.Scenario.Common
{
	public class DataLoader
	{
		/// <summary>
		/// Shared by every caller for the life of the program; replaced only by a non-null
		/// SetLoader argument.
		/// </summary>
		static IDataLoader _loader;

		static DataLoader()
		{
		
		}
		
		// Load data(resources) from asset or local file system.
		public static void SetLoader(IDataLoader l)
		{
			// A null argument is ignored and keeps the previous loader.
			if(l == null) {
				return;
			}

			_loader = l;
			// Initialization runs each time a loader is installed, right after it becomes current.
			_loader.InitializeExt();
		}

		/// <summary>
		/// Passes the manager on to the current loader, which needs it to resolve bundle assets.
		/// </summary>
		public static void SetAssetManager(AssetManager manager)
		{
			_loader.SetAssetManager(manager);
		}

		public static void ClearCache()
		{
			_loader.ClearCache();
		}

		// Unity3D asset loader.
		public static T Load<T>(string path, bool addCache) where T : UnityEngine.Object
		{
			// The addCache flag is passed through unchanged; whether it has any effect depends on
			// the installed loader.
			return _loader.Load<T>(path, addCache);
		}

		// Other data loader.
		public static byte[]		LoadStreamingResource( string path, params string[] args )			{ return _loader.LoadStreamingResource( path, args );	}
		public static byte[]		LoadBytes( string path, bool cache )			{ return _loader.LoadBytes( path, cache );	}
		public static string		LoadText( string path, bool cache )				{ return _loader.LoadText( path, cache );	}
		public static Font			LoadFont( string path, bool cache = false )		{ return _loader.LoadFont( path, cache );	}

		/// <summary>
		/// These three are what AudioManager.Load calls, always with caching off.
		/// </summary>
		public static AudioClip		LoadBGM( string path, bool cache = false )		{ return _loader.LoadBGM( path, cache );	}
		public static AudioClip		LoadSE( string path, bool cache = false )		{ return _loader.LoadSE( path, cache );	}
		public static AudioClip		LoadVoice( string path, bool cache = false )	{ return _loader.LoadVoice( path, cache );	}

		/// <summary>
		/// The Live2D loaders are used by Live2DModelData.Load with paths relative to the model's
		/// folder.
		/// </summary>
		public static string		LoadLive2DModelJson( string path, bool cache = false )	{ return _loader.LoadLive2DModelJson( path, cache );	}
		public static string		LoadAliasText( string path, bool cache = false )	{ return _loader.LoadAliasText( path, cache );	}
		public static string		LoadDefineText( string path, bool cache = false )	{ return _loader.LoadDefineText( path, cache );	}
		public static string		LoadIgnoreText( string path, bool cache = false )	{ return _loader.LoadIgnoreText( path, cache );	}
		public static byte[]		LoadLive2DMocData( string path, bool cache = false )	{ return _loader.LoadLive2DMocData( path, cache );	}
		public static byte[]		LoadLive2DMotionJson( string path, bool cache = false )	{ return _loader.LoadLive2DMotionJson( path, cache );	}
		public static Texture2D		LoadLive2DTexture( string path, bool cache = false )	{ return _loader.LoadLive2DTexture( path, cache );	}
		public static byte[]		LoadLive2DPoseData( string path, bool cache = false )	{ return _loader.LoadLive2DPoseData( path, cache );	}
		public static Sprite		LoadSprite( string path, bool cache = false )	{ return _loader.LoadSprite( path, cache );	}
		public static Sprite		LoadBG( string path, bool cache = false )		{ return _loader.LoadBG( path, cache );	}
		public static Sprite		LoadStill( string path, bool cache = false )	{ return _loader.LoadStill( path, cache );	}
		public static Sprite		LoadLogIcon( string voice_name, bool cache = false )	{ return _loader.LoadLogIcon( voice_name, cache );	}
		public static string		LoadScenarioText( string path, bool cache = false )	{ return _loader.LoadScenarioText( path, cache );	}
		public static Sprite		LoadTransCharacterImage( string path, bool cache = false )	{ return _loader.LoadTransCharacterImage( path, cache );	}
	}
}
