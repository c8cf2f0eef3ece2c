/*
 * Plays the visual effects for a player pair: experience pickup, level-up, knockback hits, and an
 * experience-drop particle that flies toward a UI position. Prefabs are loaded by path through
 * ResourceController or Y3.EffectCreator and placed at this view's transform or at the pair's
 * position. ViewDropExpPoint builds the drop effect and hands it to AnimatorEndCheck.
 * AnimatorEndCheck tweens the effect with DOTween and calls the caller's callback when the move
 * completes.
 */
using System;
using System.Linq;
using DG.Tweening;
using UnityEngine;

namespace Battle.BattleMain
{
    /// <summary>
    /// キャラ本体
    /// </summary>
    public class PlayerPairView : MonoBehaviour
    {
        /// <summary>
        /// frontSoloPos is the origin. frontPos and backPos sit half a unit to opposite sides of
        /// it, one 0.15 below and the other 0.15 above.
        /// </summary>
        public static Vector3 frontSoloPos = Vector3.zero;
        public static Vector3 frontPos = new Vector3(-0.5f, -0.15f);
        public static Vector3 backPos = new Vector3(0.5f, 0.15f);

        public void ExpGet(PlayerPair pair)
        {
            // 当たり判定のオブジェクトだから、位置の取得は利用者が行わなきゃダメ
            Vector2 vec = this.transform.position;
            // 右方向にずらす（位置付近で演出が欲しいから）
            vec += new Vector2(0.5f, 0.5f);

            // 経験値獲得のエフェクトを実行する
            GameObject obj = (GameObject)ResourceController.ResourcesLoad("Effects/Prefabs/Battle_Common_Unit_005");
            // The pickup effect is parented to this view so it moves with it, and it is scaled to
            // 1.5 after being instantiated.
            GameObject o = UnityEngine.Object.Instantiate(obj, vec, Quaternion.identity) as GameObject;
            o.transform.localScale = new Vector2(1.5f, 1.5f);
            o.transform.SetParent(this.transform);
        }

        public void ExpGaugeUpdate(PlayerPair pair)
        {
        }

        public void LevelUp(PlayerPair pair)
        {
            GameObject obj = (GameObject)ResourceController.ResourcesLoad("Effects/Prefabs/Battle_Common_Unit_001");
            // The level-up effect is placed at the pair's position and has no parent, so it stays
            // where the level-up happened.
            GameObject.Instantiate(obj, pair.Position, Quaternion.identity);
        }

        // 左側の敵から与えられた時にエフェクトが反転する
        public void KnockbackEffect(bool isLeft)
        {
            GameObject knockbackObj = (GameObject)ResourceController.ResourcesLoad("Effects/Prefabs/Battle_Common_Hit_004");
            GameObject obj = UnityEngine.Object.Instantiate(knockbackObj, this.transform.position, Quaternion.identity) as GameObject;

            // A hit from the left keeps the prefab's orientation. A hit from the right mirrors the
            // effect with a negative x scale.
            if (isLeft)
            {
                obj.transform.localScale = Vector3.one;
            }
            else
            {
                // 逆を向かせる
                obj.transform.localScale = new Vector3(-1.0f, 1.0f, 1.0f);

                ParticleSystem[] arr = obj.GetComponentsInChildren<ParticleSystem>();
                foreach (ParticleSystem p in arr)
                {
                    // Billboard particles face the camera whatever the transform's scale is. So
                    // each enabled billboard renderer is switched to local alignment and turned
                    // 180 degrees around Y to flip it as well.
                    if (p.GetComponent<ParticleSystemRenderer>().renderMode == ParticleSystemRenderMode.Billboard)
                    {
                        ParticleSystemRenderer pr = p.GetComponent<ParticleSystemRenderer>();
                        if (pr.enabled)
                        {
                            pr.alignment = ParticleSystemRenderSpace.Local;
                            pr.transform.Rotate(new Vector3(0, 180f, 0));
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// 経験値ドロップ
        /// </summary>
        public void ViewDropExpPoint(float point, int expType, int pairId, Action animeEndFunc)
        {
            // An expType of 1 or less shows nothing, but the callback still runs immediately so
            // the caller's sequence continues.
            if (expType <= 1)
            {
                // 経験値エフェクトを発生させない場合はシカトで次
                if (animeEndFunc != null)
                {
                    animeEndFunc();
                }
                
                return;
            }

            string prefabName = string.Empty;
            prefabName = "Effects/Prefabs/Battle_Common_Common_004";

            // The destination is read once, here. If the UI position changes during the flight,
            // the tween does not follow it.
            Vector3 endPos = BattleMainSceneController.GameController.battleUI.GetCurrentSAPosition();

            // A fresh parent under the effect canvas carries the effect. The tween moves this
            // parent, while the effect stays at zero local offset inside it.
            GameObject parentObj = new GameObject();
            parentObj.transform.SetParent(FieldManager.Instance.effectCanvas.transform);
            parentObj.transform.position = this.transform.position;
            
            GameObject obj = Y3.EffectCreator.Create(prefabName);
            obj.transform.SetParent(parentObj.transform);
            obj.transform.localPosition = Vector3.zero;

            int ColorNo = 1;

            // The color tier comes from the amount: 0.5 or 1 gives tier 1, 2 or 3 gives 2, 7 or 10
            // gives 3, and 25 gives 4.
            if (point <= 1f)
            {
                ColorNo = 1;
            }
            else if (point <= 3)
            {
                ColorNo = 2;
            }
            else if (point <= 10)
            {
                ColorNo = 3;
            }
            else
            {
                ColorNo = 4;
            }

            // パーティクル実行
            SkillExpDropController skillExpDropController = obj.GetComponent<SkillExpDropController>();
            skillExpDropController.Initialize(ColorNo);

            // Canvasを無視してパーティクルが表示されるので、
            // UIの上に来るように設定し直す
            ParticleSystem[] arr = obj.GetComponentsInChildren<ParticleSystem>();
            // Every particle renderer is put on the UI sorting layer at order 400 so the particles
            // draw over the canvas.
            foreach (ParticleSystem p in arr)
            {
                Renderer pr = p.GetComponent<Renderer>();
                pr.sortingLayerName = "UI";

                pr.sortingOrder = 400;
            }

            // すぐそばに飛んでってバイバイ
            AnimatorEndCheck(expType, parentObj, obj, endPos, animeEndFunc);
        }

        private void AnimatorEndCheck(int expType, GameObject parentObj, GameObject obj, Vector3 endPos, Action animeEndFunc)
        {
            // The flight time is 0.1 seconds per unit of distance, so a distance of 8 takes 0.8
            // seconds. A distance of 0 completes at once.
            float dis = Vector3.Distance(parentObj.transform.position, endPos);
            Debug.Log("dis:" + dis);

            // ease変えたかったらここ
            var tween = parentObj.transform.DOMove(endPos, dis * 0.1f)
                .SetEase(Ease.InQuint)
                .OnComplete(() =>
                {
                    // After arrival, the emitters stop 0.3 seconds later and the objects are
                    // destroyed 1.7 seconds later. The callback itself runs right at completion,
                    // not after cleanup.
                    DOVirtual.DelayedCall(0.3f, () => {
                        var particleSystems = obj.GetComponentsInChildren<ParticleSystem>();
                        if (particleSystems != null && particleSystems.Length > 0) {
                            particleSystems.ToList().ForEach(e =>
                            {
                                e.Stop();
                            });
                        }
                    });
                    
                    // moveが終わってからエフェクト残しとくと格好良い気がする。
                    DOVirtual.DelayedCall(1.7f, () => {
                        obj.GetComponent<EffectDestroyer2>().Destroy();
                        Destroy(parentObj);
                    });

                    if (animeEndFunc != null)
                    {
                        animeEndFunc();
                    }
                });
        }
    }
}
