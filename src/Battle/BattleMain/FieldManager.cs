/*
 * Maps battle positions between world space and lane indices, highlights the lane nearest a point,
 * and swaps the background sprite. Instance is published by Initialize and cleared in OnDestroy,
 * so static callers depend on Initialize running first. The lane queries all read LineYPositions,
 * and the highlight methods walk LineObjects by the same index.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Battle.BattleMain
{
	public class FieldManager : MonoBehaviour
	{
		public static FieldManager Instance
		{
			get;
			private set;
		}

		public GameObject mainCanvas;
		public GameObject effectCanvas;
		public GameObject uiCanvas;
		public GameObject backCanvas;

		public Transform battleObjectsParent;

		public List<float> LineYPositions
		{
			get;
			private set;
		}
		
		public int LineCount
		{
			get;
			private set;
		}

		public List<FieldLine> LineObjects
		{
			get;
			private set;
		}
		
		public void Initialize(int lineCount)
		{
			Instance = this;
			LineCount = lineCount;
		}

		private const int enemyStartPosX = -10;
		private const float LINE_FIRST_Y = 3.0f;
		private const float LINE_LAST_Y = -1.8f;

		public void	HighlightLine(Vector2 pos)
		{
			int index = GetNearestLineIndex(pos);

			for(int i = 0; i < LineObjects.Count; i++)
			{
				if(i == index)
				{
					LineObjects[i].Line.color = Color.yellow;
					LineObjects[i].LineMarks.SetActive(true);
				}
				else
				{
					LineObjects[i].Line.color = Color.white;
					LineObjects[i].LineMarks.SetActive(false);
				}
			}
		}

		public void ResetHighlightLine()
		{
			for(int i = 0; i < LineObjects.Count; i++)
			{
				LineObjects[i].Line.color = Color.white;
				LineObjects[i].LineMarks.SetActive(false);
			}
		}

		public Vector2 GetNearestLinePos(Vector2 pos)
		{
			return new Vector2(pos.x, LineYPositions[GetNearestLineIndex(pos)]);
		}

		/// <summary>
		/// Scans linearly for the smallest vertical distance; strict &lt; keeps the lower index on
		/// ties, and an empty list returns -1.
		/// </summary>
		public int GetNearestLineIndex(Vector2 pos)
		{
			int nearest = -1;
			float dist = float.MaxValue;

			for(int i = 0; i < LineYPositions.Count; i ++)
			{
				float tmp = Mathf.Abs(LineYPositions[i] - pos.y);

				if(tmp < dist)
				{
					nearest = i;
					dist = tmp;
				}
			}

			return nearest;
		}

		/// <summary>
		/// Maps world X onto a 0 to 9 grid counted from the right: worldX 8 gives 0, -9 gives 9,
		/// and 0 gives RoundToInt(4.24) = 4.
		/// </summary>
		public int GetGameX(float worldX)
		{
			return Mathf.RoundToInt((8.0f - worldX) * 9.0f / 17.0f);
		}

		public float GetWorldY(int gameY, bool isBoss)
		{
			// An index past the end is clamped to the last line after a warning.
			if(gameY >= LineYPositions.Count)
			{
				Debug.LogWarning("gameY over !!:" + gameY + " LineYPositions.Count:" + LineYPositions.Count);
				gameY = LineYPositions.Count - 1;
			}

			float pos = LineYPositions[gameY];
		
			return pos;
		}

		public Vector2 GetEnemyStartPos(int lineNo, bool isBoss)
		{
			return new Vector2(enemyStartPosX, GetWorldY(lineNo, isBoss));
		}

		public Animator BGAnimator;

		public void ChangeBackgroundImage(string bgName)
		{
			var sr = BGAnimator.GetComponent<SpriteRenderer>();

			var sprite = BattleUtil.GetSprite(MakeBGName(bgName));
			if(sprite == null)
			{
				Debug.LogError("Not found bg sprite: name = " + bgName);
				return;
			}

			//古いのがインメモリにあるのをひとまず消す
			if(sr.sprite.texture.name != sprite.texture.name)
			{
				// Unloading is skipped when both sprites share one texture, because the new sprite
				// still needs it.
				Resources.UnloadAsset(sr.sprite.texture);
			}

			sr.sprite = sprite;
		}

		/// <summary>
		/// For example, "forest" yields the Resources path Textures/BattleTemp/bg/btl_bg_forest.
		/// </summary>
		private string MakeBGName(string bgName)
		{
			return string.Format(
				"Textures/BattleTemp/bg/btl_bg_{0}",
				bgName
			);
		}

		void	OnDestroy()
		{
			Instance = null;
		}
	}
}
