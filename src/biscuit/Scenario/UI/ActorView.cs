/*
 * Scenario view for actors; it keeps ScenarioBaseView's scale tween unchanged.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using biscuit.Scenario.Common;
using biscuit.Scenario.UI;

namespace biscuit.Scenario.UI
{
    public class ActorView : ScenarioBaseView
    {
    }
}
