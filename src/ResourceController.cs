/*
 * Caches objects loaded from Unity Resources in two static dictionaries keyed by path, one for
 * single loads and one for LoadAll arrays. ClearAll passes every cached object to ClearBase, which
 * unloads the textures, sprites and materials it refers to. It then empties both dictionaries and
 * asks Unity to unload unused assets, so later loads start from empty caches.
 */
using UnityEngine;
using System.Collections.Generic;

public static class ResourceController {

	private static Dictionary<string, UnityEngine.Object> dic = new Dictionary<string, UnityEngine.Object> ();

	private static Dictionary<string, UnityEngine.Object[]> dicAll = new Dictionary<string, UnityEngine.Object[]> ();

	public static UnityEngine.Object ResourcesLoad(string path){

		// A path already in the cache returns the stored object, even when the first load found
		// nothing and stored null, so a missing asset is not retried until ClearAll.
		if (dic.ContainsKey (path)) {
			return dic[path];
		}
		dic [path] = Resources.Load (path);

		return dic[path];
	}

	public static T ResourcesLoad<T>(string path) where T : UnityEngine.Object{
		// Both ResourcesLoad overloads share dic and key it by path alone; if the object cached
		// for this path is not a T, the as cast returns null.
		if (dic.ContainsKey (path)) {
			return dic[path] as T;
		}
		dic [path] = Resources.Load<T> (path);

		return dic[path] as T;
	}

	public static T[] ResourcesLoadAll<T>(string path) where T : UnityEngine.Object{
		if (dicAll.ContainsKey (path)) {
			return dicAll [path] as T[];
		}
		dicAll [path] = Resources.LoadAll<T> (path);

		return dicAll[path] as T[];
	}

	public static void ClearAll(){
		UnityEngine.Debug.Log ("here");

		foreach (UnityEngine.Object obj in dic.Values) {
			UnityEngine.Debug.Log ("cleaning " + obj);
			ClearBase (obj);
		}

		dic.Clear ();


		foreach (UnityEngine.Object[] objects in dicAll.Values) {
			foreach (UnityEngine.Object obj in objects) {
				UnityEngine.Debug.Log ("cleaning " + objects);
				ClearBase (obj);
			}
		}
		dicAll.Clear ();

		// Runs after both dictionaries are cleared, so their references no longer keep the loaded
		// assets in use.
		Resources.UnloadUnusedAssets ();
	}

	/// <summary>
	/// A Sprite gives up its texture. A GameObject gives up the assets of its sprite, particle and
	/// UI renderers on itself and all children, inactive ones included. A MonoBehaviour covers only
	/// the UI images of its GameObject tree, and other types and null are skipped.
	/// </summary>
	private static void ClearBase(UnityEngine.Object obj){

		if (obj is Sprite) {
			Sprite sp = obj as Sprite;
			Resources.UnloadAsset (sp.texture);
		} else if (obj is GameObject) {
			var go = obj as GameObject;
			UnityEngine.Debug.Log ("cleaning " + go.name);

			// SpriteRendererクリア
			foreach (var renderer in go.GetComponentsInChildren<SpriteRenderer> (true)) {
				Resources.UnloadAsset (renderer.sprite);
			}

			// ParticleSystemRendererクリア
			foreach (var renderer in go.GetComponentsInChildren<ParticleSystemRenderer> (true)) {
				if (null != renderer.sharedMaterial) {
					Resources.UnloadAsset (renderer.sharedMaterial.mainTexture);
					Resources.UnloadAsset (renderer.sharedMaterial);
				}
			}

			// IMG
			foreach (var renderer in go.GetComponentsInChildren<UnityEngine.UI.Image>(true)) {
				UnityEngine.Debug.Log ("unload " + renderer.name);
				Resources.UnloadAsset (renderer.sprite);
			}

			// RawIMG
			foreach (var renderer in go.GetComponentsInChildren<UnityEngine.UI.RawImage>(true)) {
				if (renderer.texture is RenderTexture) {
					(renderer.texture as RenderTexture).Release ();
				}
				Resources.UnloadAsset (renderer.texture);
				renderer.material = null;
			}
		} else if (obj is MonoBehaviour) {
			var go = (obj as MonoBehaviour).gameObject;

			// IMG
			foreach (var renderer in go.GetComponentsInChildren<UnityEngine.UI.Image>(true)) {
				UnityEngine.Debug.Log ("unload " + renderer.name);
				Resources.UnloadAsset (renderer.sprite);
			}

			// RawIMG
			foreach (var renderer in go.GetComponentsInChildren<UnityEngine.UI.RawImage>(true)) {
				if (renderer.texture is RenderTexture) {
					(renderer.texture as RenderTexture).Release ();
				}
				Resources.UnloadAsset (renderer.texture);
				renderer.material = null;
			}
		}
	}
}
