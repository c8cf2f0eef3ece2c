/*
 * Pulses the CanvasGroup's alpha in an endless fade loop while enabled, and Hide fades it out and
 * then deactivates the object. Both paths kill running tweens first so fades never stack.
 */
using DG.Tweening;
using UnityEngine;

namespace Battle.BattleMain
{
    public class BattleWarningController : MonoBehaviour
    {
        private CanvasGroup canvasGroup;

        private void Awake() 
        {
            canvasGroup = GetComponent<CanvasGroup>();
        }
        private void OnEnable() 
        {
            canvasGroup.DOKill();
            canvasGroup.DOFade(1, 0.5f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
        }
        public void Hide()
        {
            canvasGroup.DOKill();
            canvasGroup.DOFade(0, 0.5f).SetEase(Ease.Linear).OnComplete(() => { gameObject.SetActive(false); });
        }
    }
}
