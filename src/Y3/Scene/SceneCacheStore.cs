/*
 * Keeps CacheObject entries in one static dictionary keyed by scene path. Save stamps each entry
 * with the local time and replaces any entry with the same key. Get and Restore index the
 * dictionary directly, so callers should check HasCache first, since a missing key throws
 * KeyNotFoundException.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Y3.Scene {
	public static class SceneCacheStore
	{
		private static Dictionary<string, CacheObject> cacheList = new Dictionary<string, CacheObject> ();
		
		public static void Save (CacheObject cache){
			// The struct arrives as a copy, so the timestamp is set on the stored entry and not on
			// the caller's value.
			cache.savedTime = DateTime.Now;
			if (HasCache (cache)) {
				cacheList [cache.key] = cache;
			} else {
				cacheList.Add (cache.key, cache);
			}
		}
		
		public static void Delete (CacheObject cache){
			if (!HasCache (cache))
				return;
				
			cacheList.Remove (cache.key);
		}
		
		public static void DeleteAll(){
			cacheList.Clear ();
		}
		
		public static bool HasCache (CacheObject cache)
		{
			return HasCache (cache.key);
		}

		public static bool HasCache (string scenePath)
		{
			return cacheList.ContainsKey (scenePath);
		}
		
		public static CacheObject Get(string scenePath){
			return cacheList[scenePath];
		}
		
		public static void Restore(ICacheable target, string scenePath){
			target.OnRestore (cacheList[scenePath]);
		}
	}
}
