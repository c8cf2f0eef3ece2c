/*
 * Drives scenario presentation effects that commands call: background blur, pseudo camera moves,
 * zooms and shakes, message-window shakes, actor focus and fades. The camera is simulated by
 * moving bgView and actorView opposite to the target point and scaling them, with actorView
 * offsets multiplied by ScenarioConfig.Instance.CanvasScale so both layers stay aligned. Each
 * effect builds a DOTween sequence whose tweens run together and ends with a callback that invokes
 * the optional cb. ShakeCameraStart and ShakeCameraEnd share the shakeCameraEffect field, so End
 * acts only on the shake most recently started.
 */
using UnityEngine;
using biscuit.Utils;
using biscuit.Scenario.UI;
using biscuit.Scenario.Entity;
using DG.Tweening;
using System;
using UnityEngine.UI;

namespace biscuit.Scenario.Effect
{
    // 演出する処理のコントローラークラス
    // コマンド側で演出を呼び出すために使用する
    public class EffectController : MonoBehaviour
    {
        // フェードビュー
        [SerializeField]
        FadeEffectView fadeView;

        // 背景ブラーマテリアル
        [SerializeField]
        Material bgBlur;

        // 背景ビュー
        [SerializeField]
        BGView bgView;

        // キャラクタービュー
        [SerializeField]
        ActorView actorView;

        // メッセージビュー
        [SerializeField]
        MessageView messageView;

        /// <summary>
        /// Null until ShakeCameraStart runs; each call replaces it with a new instance.
        /// </summary>
        ShakeCameraEffect shakeCameraEffect;

        // シーン中の背景にぼかし効果
        public void BGBlurOn()
        {
            // Unity's default overload also returns an Image on bgView itself and skips inactive
            // children.
            var images = bgView.GetComponentsInChildren<Image>();
            foreach (var image in images)
            {
                image.material = bgBlur;
            }
        }

        // シーン中の背景にぼかし解除
        public void BGBlurOff()
        {
            var images = bgView.GetComponentsInChildren<Image>();
            foreach (var image in images)
            {
                // A null material makes each Image fall back to the default UI material.
                image.material = null;
            }
        }

        // カメラのワーク位置、スケール変更
        public void LookAtCamera(float x, float y, float scale, float duration, Action cb)
        {
            var sequence = DOTween.Sequence();
            // Content moves opposite to the look-at point: x=100 with CanvasScale 2 sends bgView
            // to -100 and actorView to -200, while z is kept.
            sequence.Append(bgView.transform.DOLocalMove(new Vector3(-x, -y, bgView.transform.localPosition.z), duration, false));
            sequence.Join(actorView.transform.DOLocalMove(new Vector3(-x * ScenarioConfig.Instance.CanvasScale, -y * ScenarioConfig.Instance.CanvasScale, actorView.transform.localPosition.z), duration));
            sequence.Join(bgView.transform.DOScale(new Vector3(scale, scale, bgView.transform.localScale.z), duration));
            sequence.Join(actorView.transform.DOScale(new Vector3(scale, scale, actorView.transform.localScale.z), duration));
            // Append followed by Join makes all four tweens run at once, so cb fires only after
            // every one of them has finished.
            sequence.AppendCallback(() =>
            {
                if (cb != null)
                {
                    cb();
                }
            });
        }

        // カメラのワーク位置変更
        public void MoveCamera(float x, float y, float duration, Action cb)
        {
            var sequence = DOTween.Sequence();
            // Uses the same position mapping as LookAtCamera but leaves the scale untouched.
            sequence.Append(bgView.transform.DOLocalMove(new Vector3(-x, -y, bgView.transform.localPosition.z), duration, false));
            sequence.Join(actorView.transform.DOLocalMove(new Vector3(-x * ScenarioConfig.Instance.CanvasScale, -y * ScenarioConfig.Instance.CanvasScale, actorView.transform.localPosition.z), duration));
            sequence.AppendCallback(() =>
            {
                if (cb != null)
                {
                    cb();
                }
            });
        }

        // カメラのスケール変更
        public void ScaleCamera(float scale, float duration, Action cb)
        {
            var sequence = DOTween.Sequence();
            sequence.Append(bgView.transform.DOScale(new Vector3(scale, scale, bgView.transform.localScale.z), duration));
            sequence.Join(actorView.transform.DOScale(new Vector3(scale, scale, actorView.transform.localScale.z), duration));
            sequence.AppendCallback(() =>
            {
                if (cb != null)
                {
                    cb();
                }
            });
        }

        // カメラをリセットする
        public void ResetCamera(float duration, Action cb)
        {
            var sequence = DOTween.Sequence();
            // DOScale(1f) sets all three axes to 1, including z.
            sequence.Append(bgView.transform.DOLocalMove(new Vector3(0f, 0f, bgView.transform.localPosition.z), duration, false));
            sequence.Join(bgView.transform.DOScale(1f, duration));
            sequence.Join(actorView.transform.DOLocalMove(new Vector3(0f, 0f, actorView.transform.localPosition.z), duration, false));
            sequence.Join(actorView.transform.DOScale(1f, duration));
            sequence.AppendCallback(() =>
            {
                if (cb != null)
                {
                    cb();
                }
            });
        }

        // カメラを揺らす
        public void ShakeCamera(float duration, float strength, int vibrato, Action cb)
        {
            // The start positions are restored in the final callback, so both views end exactly
            // where they began.
            var beforeBgPos = bgView.transform.localPosition;
            var beforeActorPos = actorView.transform.localPosition;
            var sequence = DOTween.Sequence();
            // Only the x of the punched position is applied, so the shake is horizontal; actorView
            // gets bgView's x times CanvasScale, for example bg at -100 with CanvasScale 2 puts
            // the actor at -200.
            sequence.Append(DOTween.Punch(() => { return bgView.transform.localPosition; }, x =>
                {
                    bgView.transform.localPosition = new Vector3(x.x, bgView.transform.localPosition.y, bgView.transform.localPosition.z);
                    x *= ScenarioConfig.Instance.CanvasScale;
                    actorView.transform.localPosition = new Vector3(x.x, actorView.transform.localPosition.y, actorView.transform.localPosition.z);
                }, new Vector3(strength, strength, strength), duration, vibrato));
            sequence.AppendCallback(() =>
            {
                bgView.transform.localPosition = beforeBgPos;
                actorView.transform.localPosition = beforeActorPos;
                if (cb != null)
                {
                    cb();
                }
            });
        }

        /// <summary>
        /// cb is handed to Play and fires once after duration, while the shake keeps looping until
        /// ShakeCameraEnd.
        /// </summary>
        public void ShakeCameraStart(float duration, float strength, Action cb)
        {
            shakeCameraEffect = new ShakeCameraEffect(bgView, actorView);
            shakeCameraEffect.Play(duration, strength, cb);
        }

        /// <summary>
        /// If no shake is playing, cb is never invoked.
        /// </summary>
        public void ShakeCameraEnd(float duration, Action cb)
        {
            if (shakeCameraEffect != null && shakeCameraEffect.IsPlay)
            {
                shakeCameraEffect.End(duration, cb);
            }
        }

        /// <summary>
        /// An endless horizontal shake: its amplitude ramps up over duration, it loops by
        /// restarting a very long punch, and End fades it out through shakeScale.
        /// </summary>
        protected class ShakeCameraEffect
        {
            private Sequence seq;
            private BGView bgView;
            private ActorView actorView;

            public float wait = 10f;
            /// <summary>
            /// Amplitude multiplier, tweened from 1 to 0 by End.
            /// </summary>
            public float shakeScale = 1f;

            public ShakeCameraEffect(BGView bgView, ActorView actorView)
            {
                this.bgView = bgView;
                this.actorView = actorView;
            }

            public bool IsPlay
            {
                get
                {
                    return seq != null && seq.IsPlaying();
                }
            }

            public void Play(float duration, float strength, Action cb)
            {
                var beforeBgPos = bgView.transform.localPosition;
                var beforeActorPos = actorView.transform.localPosition;
                seq = DOTween.Sequence();
                // time and called are captured by the closure and survive seq.Restart, so the ramp
                // and cb happen only during the first run.
                var time = 0f;
                bool called = false;
                // The punch runs for 3600 seconds with vibrato 10. bg x is start + (punched -
                // start) * (time/duration) * shakeScale, so with start 0, punched 8, half the ramp
                // done and shakeScale 1, it is 4.
                seq.Append(DOTween.Punch(() => { return bgView.transform.localPosition; }, x =>
                {
                    bgView.transform.localPosition = new Vector3(beforeBgPos.x + (x.x - beforeBgPos.x) * (time / duration) * shakeScale, bgView.transform.localPosition.y, bgView.transform.localPosition.z);
                    // The offset from bgView's start is scaled into actor units and added to the
                    // actor's own start, so offset 8 with CanvasScale 2 at full ramp moves it 16.
                    x = (x - beforeBgPos) * ScenarioConfig.Instance.CanvasScale;
                    actorView.transform.localPosition = new Vector3(beforeActorPos.x + x.x * (time / duration) * shakeScale, actorView.transform.localPosition.y, actorView.transform.localPosition.z);
                    // cb fires on the first update after time exceeds duration; time then stops
                    // growing, so the ramp factor stays just above 1.
                    if (!called && duration < time)
                    {
                        called = true;
                        if (cb != null)
                        {
                            cb();
                        }
                    }
                    if (!called)
                    {
                        time += Time.deltaTime;
                    }
                }, new Vector3(strength, strength, strength), 3600, 10)
            );
                // When the punch ends, the positions are snapped back and the sequence restarts,
                // so the shake continues until End kills it.
                seq.AppendCallback(() =>
                {
                    bgView.transform.localPosition = beforeBgPos;
                    actorView.transform.localPosition = beforeActorPos;
                    seq.Restart(true);
                });
            }

            public void End(float duration, Action cb)
            {
                if (seq != null && seq.IsPlaying())
                {
                    // A separate tween fades shakeScale to 0. Kill(false) then stops the loop
                    // without completing it, so the restart callback does not run again.
                    var tmpSeq = DOTween.Sequence();
                    tmpSeq.Append(DOVirtual.Float(1f, 0f, duration, (v) =>
                    {
                        shakeScale = v;
                    }));
                    tmpSeq.OnComplete(() => {
                        seq.Kill(false);
                        if(cb != null)
                        {
                            cb();
                        }
                    });
                }
            }

        }

        // メッセージウィンドウを揺らす
        public void ShakeMessage(float duration, float strength, int vibrato, Action cb)
        {
            var beforePos = messageView.transform.localPosition;
            var sequence = DOTween.Sequence();
            // Unlike the camera shake, this one applies both x and y.
            sequence.Append(DOTween.Punch(() => { return messageView.transform.localPosition; }, x =>
            {
                messageView.transform.localPosition = new Vector3(x.x, x.y, messageView.transform.localPosition.z);
            }, new Vector3(strength, strength, strength), duration, vibrato));
            sequence.AppendCallback(() =>
            {
                messageView.transform.localPosition = beforePos;
                if (cb != null)
                {
                    cb();
                }
            });

        }

        // 特定のキャラクターにズームインする
        public void FocusActor(ActorEntity actor, float duration, float scale, float offsetY, Action cb)
        {
            // With a null actor nothing animates and cb runs immediately.
            if (actor != null)
            {
                // offsetY is converted to actor-view units and negated along with the position.
                offsetY *= -ScenarioConfig.Instance.CanvasScale;

                var pos = actor.transform.localPosition;
                // Moving actorView by -pos*scale brings the actor's scaled position to the origin;
                // bgView gets the same target divided by CanvasScale, the inverse of the usual
                // mapping.
                var actorViewPos = new Vector3(-pos.x * scale, -actor.transform.localPosition.y * scale + offsetY, actorView.transform.localPosition.z);
                var bgViewPos = new Vector3(actorViewPos.x / ScenarioConfig.Instance.CanvasScale, actorViewPos.y / ScenarioConfig.Instance.CanvasScale, bgView.transform.localPosition.z);

                // bg x is clamped to ±(bg width / scale). With width 1920 and scale 2 the limit is
                // 960, so -1200 clamps to -960. That gives diff 240, and with CanvasScale 2 the
                // actor is also shifted by +480.
                var width = (bgView.GetComponent<RectTransform>().rect.width / scale);
                var clamped = Mathf.Clamp(bgViewPos.x, -width, width);

                var diff = clamped - bgViewPos.x;

                bgViewPos.x += diff;
                actorViewPos.x += (diff * ScenarioConfig.Instance.CanvasScale);

                var sequence = DOTween.Sequence();
                sequence.Append(actorView.transform.DOLocalMove(actorViewPos, duration));
                sequence.Join(actorView.transform.DOScale(Vector3.one * scale, duration));
                sequence.Join(bgView.transform.DOLocalMove(bgViewPos, duration));
                sequence.Join(bgView.transform.DOScale(Vector3.one * scale, duration));
                sequence.AppendCallback(() =>
                {
                    if (cb != null)
                    {
                        cb();
                    }
                });
            }
            else
            {
                if (cb != null)
                {
                    cb();
                }
            }
        }

        // カメラのフォーカスをもとに戻す
        public void FocusActorEnd(float duration, Action cb)
        {
            var actorViewPos = new Vector3(0, 0, actorView.transform.localPosition.z);
            var bgViewPos = new Vector3(0, 0, bgView.transform.localPosition.z);
            var sequence = DOTween.Sequence();
            sequence.Append(actorView.transform.DOLocalMove(actorViewPos, duration));
            sequence.Join(actorView.transform.DOScale(Vector3.one, duration));
            sequence.Join(bgView.transform.DOLocalMove(bgViewPos, duration));
            sequence.Join(bgView.transform.DOScale(Vector3.one, duration));
            sequence.AppendCallback(() =>
                {
                    if (cb != null)
                    {
                        cb();
                    }
                });
        }
		
		// フェードイン
		public void FadeIn(float duration, System.Action callback)
		{
			// The callback is passed straight to fadeView, which decides when it runs.
			fadeView.FadeIn(duration, callback);
		}
		
		// フェードアウト
		public void FadeOut(float duration, System.Action callback)
		{
			fadeView.FadeOut(duration, callback);
		}
    }
}
