/*
 * Draws a small IMGUI label at the top-left each OnGUI pass with frames per second and managed
 * heap size, each line enabled by its own flag.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace biscuit.App
{
	public class ApplicationStats : MonoBehaviour
	{
		/// <summary>
		/// FPS表示.
		/// </summary>
		public bool showFPS = true;

		/// <summary>
		/// アロケートメモリ表示.
		/// </summary>
		public bool showAllocatedMemory = true;

		public ApplicationStats()
		{
		}

		/// <summary>
		/// 初期化.
		/// </summary>
		public void Start()
		{
		}

		/// <summary>
		/// 情報表示.
		/// </summary>
		public void OnGUI()
		{
			if (!Application.isPlaying)
				return;
			
			var info = new StringBuilder();
			// Rate from the last frame alone: a 0.016 s frame shows "62.5", so the value jumps
			// from frame to frame.
			if (showFPS)
				info.Append("fps:" + (1F / Time.deltaTime).ToString("0.0")).AppendLine();

			if (showAllocatedMemory)
			{
				// Managed heap only, shown in whole units of 1,000,000 bytes: 25,400,000 bytes
				// shows "25Mb".
				var bytes = (int)System.GC.GetTotalMemory(false);
				info.Append("used memory:" + (bytes / 1000000f).ToString("0") + "Mb").AppendLine();
			}

			GUI.Label(new Rect(0.0F, 0.0F, 200.0f, 100.0f), info.ToString());
		}
	}
}
