/*
 * Holds two parameterless hooks: one runs the assigned callback if there is one, and the other
 * destroys this GameObject unless debugFlag is set. Neither hook calls the other.
 */
using System;
using UnityEngine;

namespace biscuit.Scenario.Effect
{
    public class TimelineCallbacker : MonoBehaviour
    {
        [SerializeField]
        private bool debugFlag;
        public Action callback;

        void TimeLineCallbacker ()
        {
            if (callback != null)
            {
                callback ();
            }
        }

        void TimelineCallDestroyer ()
        {
            if (!debugFlag)
            {
                UnityEngine.Object.Destroy (this.gameObject);
            }
        }
    }
}
