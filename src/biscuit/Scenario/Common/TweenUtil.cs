/*
 * Maps lowercase ease names to DOTween Ease values so scenario data can choose an easing curve by
 * text.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace biscuit.Scenario.Common{
    public class TweenUtil{

        /// <summary>
        /// Keys are all lowercase and matched exactly; the 31 entries cover Linear plus the in, out
        /// and in-out variants of each curve family.
        /// </summary>
        static private Dictionary<string,Ease> EaseList = new Dictionary<string, Ease>()
        {
            { "linear", Ease.Linear },
            { "insine", Ease.InSine },
            { "outsine", Ease.OutSine },
            { "inoutsine", Ease.InOutSine },
            { "inquad", Ease.InQuad },
            { "outquad", Ease.OutQuad },
            { "inoutquad", Ease.InOutQuad },
            { "incubic", Ease.InCubic },
            { "outcubic", Ease.OutCubic },
            { "inoutcubic", Ease.InOutCubic },
            { "inquart", Ease.InQuart },
            { "outquart", Ease.OutQuart },
            { "inoutquart", Ease.InOutQuart },
            { "inquint", Ease.InQuint },
            { "outquint", Ease.OutQuint },
            { "inoutquint", Ease.InOutQuint },
            { "inexpo", Ease.InExpo },
            { "outexpo", Ease.OutExpo },
            { "inoutexpo", Ease.InOutExpo },
            { "incirc", Ease.InCirc },
            { "outcirc", Ease.OutCirc },
            { "inoutcirc", Ease.InOutCirc },
            { "inelastic", Ease.InElastic },
            { "outelastic", Ease.OutElastic },
            { "inoutelastic", Ease.InOutElastic },
            { "inback", Ease.InBack },
            { "outback", Ease.OutBack },
            { "inoutback", Ease.InOutBack },
            { "inbounce", Ease.InBounce },
            { "outbounce", Ease.OutBounce },
            { "inoutbounce", Ease.InOutBounce },
        };

        /// <summary>
        /// Unknown names fall back to Ease.Linear, so "InSine" with capitals returns Linear; a null
        /// name makes ContainsKey throw.
        /// </summary>
        static public Ease GetEase( string easeName ){
            if( EaseList.ContainsKey( easeName ) ){
                return EaseList[ easeName ];
            }

            return EaseList[ "linear" ];
        }
    }
}
