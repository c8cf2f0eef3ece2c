/*
 * Card thumbnail list with paging buttons and a busy highlight. Each thumbnail built by the base
 * class gets a CardHighlight placed behind its other children, dimmed when its card id is in
 * busyIds.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Y3.Data;
using Y3.UI;
using Y3.View.Thumb;
using Y3.Utils;
using DRAVILOR.View.Thumb;


namespace Y3.ClubActivity
{
	public class CardList : CardThumbListController
	{
		[SerializeField]
		private Button nextButton;

		[SerializeField]
		private Button prevButton;

		[HideInInspector]
		public List<long> busyIds;

		public CardHighlight highlightPrefab;

		void Awake()
		{
			spacing = new Vector2(4, 40f);
			rect = new Rect(-89f, 92f, 190f, 204f);
			nextButton.onClick.AddListener(OnTapNext);
			prevButton.onClick.AddListener(OnTapPrev);
		}

		void OnTapNext()
		{
			// Slides the content 300 units left over half a second, relative to its current
			// position; OnTapPrev mirrors this to the right.
			view.ScrollRect.content.DOLocalMoveX(-300f, duration: 0.5f).SetRelative();
		}

		void OnTapPrev()
		{
			view.ScrollRect.content.DOLocalMoveX(300f, duration: 0.5f).SetRelative();
		}

		protected override List<BaseThumb<CardData>> SetThumbnail(List<CardData> models, BaseThumb<CardData> prefab)
		{
			var list = base.SetThumbnail(models, prefab);
			list.Cast<CardThumbnail>().All(obj =>
			{
				// Sibling index 0 puts the highlight first, so SetBusy tints the thumbnail's other
				// children.
				var high = Instantiate(highlightPrefab, obj.transform, false);
				high.transform.SetSiblingIndex(0);

				high.SetBusy(busyIds.Contains(obj.CardId));
				high.SetSelect(false);
				// Busy state is recomputed each time the thumbnail receives new data.
				obj.OnSetData().Subscribe(d =>
				{
					high.SetBusy(busyIds.Contains((int)d.id));
				});
				return true;
			});
			return list;
		}
	}
}
