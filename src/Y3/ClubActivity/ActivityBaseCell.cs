/*
 * Base list cell for a club activity challenge. Each ChallengeState maps to a GameObject through
 * StateGameObjectDict, and SetChallengeState shows only the current state's object. CountDown
 * compares terminationTime, a Unix time, with the local clock, writes the remaining time as
 * hh:mm:ss and sets the state to Run, or to End once the time has passed.
 */
using Y3.UI;
using UnityEngine;
using UnityEngine.UI;
using Y3.Data;
using Y3.Utils;
using System;
using Y3.Scene;
using UniRx;
using DG.Tweening;
using Y3.Sound;

namespace Y3.ClubActivity {
	public class ActivityBaseCell : BaseCell 
	{
        [SerializeField] protected StateGameObjectDict stateGameObjectDict;
        public ClubActivityConstants.ChallengeState State { get { return state; } }
        [SerializeField] protected Text terminationTimeText = default;
        [SerializeField] protected Button button = default;
        [SerializeField] protected Text titleText = default;
        [SerializeField] protected Text deadTimeTxt = default;
        [SerializeField] protected Text durationTimeTxt = default;
        [SerializeField] protected Graphic completeButton = default;

        [SerializeField] protected Image icon = default;

        protected ClubActivityRootController controller;

        protected ClubActivityConstants.ChallengeState state;

        protected int terminationTime = -1;

        public virtual void SetChallengeState(ClubActivityConstants.ChallengeState state)
        {
            // Every state object is hidden first, so a state with no entry leaves none shown; the
            // state field is still updated.
            foreach (GameObject state2GameObject in stateGameObjectDict.Values)
            {
                state2GameObject.SetActive(false);
            }

            GameObject o;
            var result = stateGameObjectDict.TryGetValue(state, out o);
            if (result)
            {
                o.SetActive(true);
            }
            this.state = state;
        }

        public void CountDown()
        {
            // The default -1, or any lower value, means no deadline is set, so CountDown does
            // nothing.
            if (terminationTime <= -1)
            {
                return;
            }

            TimeSpan remaining = UnixTime.FromUnixTime(terminationTime) - DateTime.Now;
            if (remaining.TotalMilliseconds > 0)
            {
                // Days are not shown, so 1 day 2 h 3 min 4 s displays "02:03:04".
                terminationTimeText.text = string.Format("{0:D2}:{1:D2}:{2:D2}", remaining.Hours, remaining.Minutes, remaining.Seconds);
                // Run is applied again on every call, hiding and re-showing the state objects each
                // time.
                SetChallengeState(ClubActivityConstants.ChallengeState.Run);
            }
            else
            {
                SetChallengeState(ClubActivityConstants.ChallengeState.End);
            }
        }


    }

    /// <summary>
    /// Marked Serializable so Unity can serialize this concrete dictionary type for the
    /// stateGameObjectDict field.
    /// </summary>
    [Serializable]
    public class StateGameObjectDict : SerializableDictionaryBase<ClubActivityConstants.ChallengeState, GameObject> { }
}
