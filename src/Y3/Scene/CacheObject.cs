/*
 * Holds one scene cache entry: a value stored under a key, with the time it was saved.
 */
using UnityEngine;
using System;

namespace Y3.Scene
{
	public struct CacheObject{
		public DateTime savedTime;
		public object value;
		public string key;

		public override string ToString ()
		{
			return string.Format("[SceneCache]{0}, {1}, {2}", key, savedTime, value);
		}
	}
}
