/*
 * Records one navigation step as a serializable value: the scene path and whether it was loaded
 * singly or additively. ToString formats both into one line.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using biscuit.Network;
using biscuit.Utils;
using Y3.Utils;
using Y3.View;
using Y3.Sound;
using Y3.Tutorial;

namespace Y3.Scene {
	[System.Serializable]
	public struct History{
		public LoadSceneMode mode;
		public string scenePath;
		
		public History(string scenePath, LoadSceneMode mode){
			this.mode = mode;
			this.scenePath = scenePath;
		}

		public override string ToString ()
		{
			return string.Format("[History]{0},{1}", scenePath, mode);
		}
	}
}
