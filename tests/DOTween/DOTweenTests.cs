/*
 * Drives DOTween through the Engine frame loop and checks the order of values a sequence reaches,
 * that its completion fires exactly once, and that a killed tween or one on a destroyed target
 * neither moves anything nor calls back.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Xunit;

namespace Tests.DOTweenStandIn
{
    public class DOTweenTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so Engine.Reset runs before every one of
        /// them.
        /// </summary>
        public DOTweenTests() { Engine.Reset(); }

        [Fact]
        public void ASequenceReachesItsValuesInOrderAndCompletesOnce()
        {
            var t = new GameObject("moved").transform;
            var log = new List<string>();
            int completed = 0;
            DOTween.Sequence()
                .Append(t.DOLocalMoveX(10, 0.1f))
                .AppendCallback(() => log.Add("x=" + t.localPosition.x))
                .Append(t.DOLocalMoveX(20, 0.1f).SetEase(Ease.Linear))
                .Join(t.DOScale(2, 0.1f))
                .AppendInterval(0.05f)
                .AppendCallback(() => log.Add("x=" + t.localPosition.x + " scale=" + t.localScale.x))
                .OnComplete(() => completed++);
            Engine.Frame();
            // After one frame the first 0.1-second move to 10 is under way but not finished, so x
            // lies strictly between its two ends.
            Assert.InRange(t.localPosition.x, 0.1f, 9.9f);
            Assert.True(Engine.RunUntil(() => completed > 0, 2f));
            // Runs a further 0.1 seconds after completion, so a second OnComplete call or an extra
            // log entry would show up in the asserts below.
            Engine.Run(0.1f);
            Assert.Equal(new[] { "x=10", "x=20 scale=2" }, log);
            Assert.Equal(1, completed);
        }

        [Fact]
        public void AKilledTweenAndOneWhoseTargetIsGoneCallNothing()
        {
            var t = new GameObject("scaled").transform;
            var gone = new GameObject("gone").transform;
            int calls = 0;
            var tween = t.DOScale(3, 0.2f).OnComplete(() => calls++);
            gone.DOLocalMoveY(5, 0.2f).OnComplete(() => calls++);
            Engine.Frame();
            Engine.Frame();
            tween.Kill();
            Object.Destroy(gone.gameObject);
            var scale = t.localScale;
            Engine.Run(0.4f);
            Assert.Equal(0, calls);
            Assert.Equal(scale, t.localScale);
            Assert.False(tween.IsPlaying());
        }
    }
}
