/*
 * Maps a Live2D model.json onto serializable types and loads every asset it names. Load reads
 * "<name>/model.json" through DataLoader, parses it with LitJson, and loads the moc data,
 * textures, motion groups and optional pose, all relative to the model folder. Cleanup later frees
 * the textures and motions.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using live2d;

namespace biscuit.Scenario.Common
{
	[Serializable]
	public class MotionDataJson
	{
		[SerializeField] public string file;
	}

	[Serializable]
	public class Live2DModelDataJson
	{
		[SerializeField] public string model = string.Empty;
		/// <summary>
		/// Maps each motion group name to the motion files in that group.
		/// </summary>
		[SerializeField] public Dictionary<string, MotionDataJson[]> motions;
		[SerializeField] public string[] textures;
		[SerializeField] public string pose = string.Empty;
	}

	// Live2Dの素材のidを入れてくと、各素材のデータが返却されます
	public class Live2DModelData
	{
		public class MotionData
		{
			public string name;
			public bool loop;
			public List<Live2DMotion> data = new List<Live2DMotion>();
		}

		public byte[] mocData;
		public Texture2D[] textureFiles;
		public byte[] poseData;
		Dictionary<string, MotionData> motions = new Dictionary<string, MotionData>();

		public static Live2DModelData Load( string name )
		{
			name = name.Trim();
			var json_path = DataLoader.LoadLive2DModelJson( name + "/model.json" );
			// Null or empty text logs an error, and Load returns null before any other asset is
			// read.
			if(json_path == null || json_path == string.Empty) {
				Debug.LogError("Not found Live2D model.json: " + name + "/model.json");
				return null;
			}
			var model_data = LitJson.JsonMapper.ToObject<Live2DModelDataJson>( json_path );

			//直列化されたJSONを復元
			//JSONファイルを読み込む
			var ret = new Live2DModelData();
			var model = model_data.model;
			ret.mocData = DataLoader.LoadLive2DMocData( name + "/" + model );

			// Throws if the JSON has no textures array.
			ret.textureFiles = new Texture2D[model_data.textures.Length];

			int texturecount = 0;
			foreach( var src in model_data.textures )
			{
				var src_name = name +"/" + src;

				// Texture order follows the JSON array; a missing texture leaves a null entry.
				var tex = DataLoader.LoadLive2DTexture( src_name );
				ret.textureFiles[texturecount] = tex;
				texturecount++;
			}

			if( model_data.motions != null )
			foreach( var kv in model_data.motions )
			{
				var motion = new MotionData();
				motion.name = kv.Key;
				foreach( var src in kv.Value )
				{
					var data = DataLoader.LoadLive2DMotionJson( name + "/" + src.file);

					// Missing or empty motion files are skipped, so a group may hold fewer motions
					// than the JSON lists.
					if( data == null || data.Length == 0 )
					{
						continue;
					}

					var motion_data = Live2DMotion.loadMotion( data );
					motion.data.Add( motion_data );
				}
				ret.motions.Add( motion.name, motion );
			}

			// Without a pose entry, poseData stays null.
			if( model_data.pose != null && model_data.pose != string.Empty )
			{
				var pose_data = DataLoader.LoadLive2DPoseData( name + "/" + model_data.pose );
				ret.poseData = pose_data;
			}

			return ret;
		}

		public MotionData GetMotion( string name )
		{
			// Returns null for a group name that was not loaded.
			if( this.motions.ContainsKey( name ) )	return this.motions[name];
			return null;
		}

		public void Cleanup()
		{
			this.mocData = null;
			
			for(var i = 0 ; i < this.textureFiles.Length ; i++)
			{
				// Each texture asset is unloaded before its reference is cleared.
				Resources.UnloadAsset(this.textureFiles[i]);
				this.textureFiles[i] = null;
			}
			this.textureFiles = null;
			
			this.motions.Clear();
		}
	}
}
