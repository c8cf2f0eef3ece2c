/*
 * Holds the scrollable backlog: each MessageLog becomes a clone of a template cell parented under
 * the scroll content, and closing hides the panel and invokes the callback stored by the last Show
 * call.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

using biscuit.Scenario.Common;
using biscuit.Scenario.Entity;

namespace biscuit.Scenario.UI {
	public class MessageLogView : MonoBehaviour {
		[SerializeField] MessageLogCell cellOriginal;
		[SerializeField] GameObject scrollViewContent;
		private Action callback;

		public void Show(bool flg, Action callback)
		{
            this.callback = callback;
			this.gameObject.SetActive(flg);
		}

		public void AddMessageLog(MessageLog log)
		{
			MessageLogCell cell = Instantiate<MessageLogCell>(cellOriginal);

			cell.SetActor(log.ActorName);
			cell.SetMessage(log.Message);

			cell.transform.SetParent(scrollViewContent.transform);
			// SetParent keeps world scale by default, so the local scale is reset to 1 to fit the
			// content's layout.
			cell.transform.localScale = Vector3.one;

			cell.SetVoices(log.Voices);

			cell.Show(true);
		}

		public void OnClose()
		{
			this.gameObject.SetActive(false);
            if (callback != null)
            { callback(); }
        }

		public void ClearLog()
		{
			foreach (Transform cell in this.scrollViewContent.gameObject.transform)
			{
				// The template is skipped so it survives; Destroy is deferred to the end of the
				// frame, so removing children here does not disturb the loop.
				if (cellOriginal.gameObject != cell.gameObject)
				{
					Destroy(cell.gameObject);
				}
			}
		}
	}
}
