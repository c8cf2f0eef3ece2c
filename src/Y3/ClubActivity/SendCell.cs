/*
 * Draws one row of the send page from either a request the user can still post or one already
 * posted. SetData picks an overload by runtime type. A postable request shows as Idle, and a
 * posted one waits with an auto-withdraw countdown until a challenger takes it, then runs with a
 * live timer. SetChallengeState adds send-page parts on top of the base state display.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Y3.Data;
using Y3.UI;
using Y3.Utils;

namespace Y3.ClubActivity
{
	public class SendCell : ActivityBaseCell
	{
		[SerializeField]
		public Text quantity;
		[SerializeField]
		Text friendNameText;
		[SerializeField]
		Text cancelableTimeText;
		[SerializeField]
		public Graphic sendButton;
		[SerializeField]
		public Graphic cancelButton;
		[SerializeField]
		Transform actibityTime;

		public override void SetData(object d)
		{
			// The base runs first, then the type check; any other type gets only the base
			// handling.
			base.SetData(d);
			var sendableData = d as SendableRequestData;
			var sendedData = d as SendedRequestData;
			if (sendableData != null)
				SetData(sendableData);
			else if (sendedData != null)
				SetData(sendedData);
		}

		void SetData(SendableRequestData d)
		{
			titleText.text = d.title;
			durationTimeTxt.text = TimeUtil.ConvertRemainingTime(d.time, "HH:mm");
			deadTimeTxt.text = TimeUtil.ConvertDiffDays(d.expired_at, "日");
			quantity.text = d.quantity.ToString();
			SetChallengeState(ClubActivityConstants.ChallengeState.Idle);
			icon.sprite = ResourceUtil.GetItemSprite(d.MasterData().image_id);
		}

		void SetData(SendedRequestData d)
		{
			titleText.text = d.title;
			friendNameText.text = d.challenger_name;
			durationTimeTxt.text = TimeUtil.ConvertRemainingTime(d.time, "HH:mm");
			// End time read by the running countdown.
			terminationTime = d.finished_at;
			// No challenger yet means the request is still waiting to be taken.
			if (string.IsNullOrEmpty(d.challenger_name))
			{
				var remainTime = UnixTime.FromUnixTime(d.expired_at) - System.DateTime.Now;
				// Example: with 3 days 4 hours left, the day count 3 is shown; with 5 hours 7
				// minutes left, 05:07 is shown.
				if (remainTime.Days > 1)
					cancelableTimeText.text = string.Format("依頼中… 残り {0}日 で自動取り下げ", remainTime.Days);
				else
					cancelableTimeText.text = string.Format("依頼中… 残り {0:D2}:{1:D2} で自動取り下げ", remainTime.Hours, remainTime.Minutes);
				SetChallengeState(ClubActivityConstants.ChallengeState.Wait);
			}
			else
			{
				SetChallengeState(ClubActivityConstants.ChallengeState.Run);
				// Fills in the remaining time right away instead of waiting for the page's first
				// tick.
				CountDown();
			}
			icon.sprite = ResourceUtil.GetItemSprite(d.MasterData().image_id);
		}

		public void SetReward(SendedRequestData data)
		{
			titleText.text = data.title;
			friendNameText.text = data.challenger_name;
			SetChallengeState(ClubActivityConstants.ChallengeState.End);
			// Hides the complete button after the End state has turned it on.
			completeButton.gameObject.SetActive(false);
		}

		public override void SetChallengeState(ClubActivityConstants.ChallengeState state)
		{
			// The base runs first so the changes below override what it set for the state.
			base.SetChallengeState(state);
			if (state == ClubActivityConstants.ChallengeState.Wait)
			{
				sendButton.gameObject.SetActive(false);
				// The cancel graphic becomes the button's target graphic, and the Idle state
				// object is also turned on.
				button.targetGraphic = cancelButton;
				stateGameObjectDict[ClubActivityConstants.ChallengeState.Idle].gameObject.SetActive(true);
			}
			else if (state == ClubActivityConstants.ChallengeState.End)
			{
				completeButton.gameObject.SetActive(true);
				actibityTime.gameObject.SetActive(false);
			}
			else if (state == ClubActivityConstants.ChallengeState.Run)
			{
				completeButton.gameObject.SetActive(false);
				actibityTime.gameObject.SetActive(true);
			}
		}
	}
}
