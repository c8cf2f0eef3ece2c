using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using biscuit.Scenario.Common;

namespace biscuit.Scenario.UI
{
    public class ScenarioBaseView : MonoBehaviour
    {

        /// <summary>
        /// Tweens the transform to a uniform scale over the given seconds.
        /// </summary>
        public virtual void SetScale(float scale, float duration)
        {
            transform.DOScale(Vector3.one * scale, duration);
        }
    }
}
