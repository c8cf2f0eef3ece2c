using biscuit.Utils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Y3.Sound;

namespace Y3
{
    /// <summary>
    /// タッチエフェクト
    /// </summary>
    public class TouchEffect : SingletonMonoBehaviour<TouchEffect>
    {
        // タッチした際のエフェクト
        GameObject touchEffect;

        // ドラッグした際のエフェクト
        GameObject dragEffect;
        GameObject dragEffectOrigin;

        // 押したボタンにアニメーションする際に必要
        GameObject last;
        string seToPlay;

        public bool isActive = true;

        /// <summary>
        /// 初期化を行なう。
        /// </summary>
        public void Initialize()
        {
            if (touchEffect == null)
            {
                touchEffect = Resources.Load<GameObject>("Effects/Prefabs/Edit_Home_Common_001");
            }
            if (dragEffectOrigin == null)
            {
                dragEffectOrigin = Resources.Load<GameObject>("Effects/Prefabs/Edit_Home_Common_002");
            }
        }

        /// <summary>
        /// Update処理
        /// </summary>
        void Update()
        {
            if (!isActive || Camera.main == null)
            {
                return;
            }

            var mainCamera = Camera.main;
            if( mainCamera == null ) { return; }

            Vector3 tap = mainCamera.ScreenToWorldPoint(Input.mousePosition + (mainCamera.transform.forward * 10));

            GameObject obj;
            // タッチ時の画像エフェクト
            if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began)
            {
                if (dragEffect != null)
                {
                    Destroy(dragEffect);
                    dragEffect = null;
                }

                if (touchEffect != null)
                {
                    obj = Instantiate(touchEffect, tap, Quaternion.identity) as GameObject;

                    UnityEngine.SceneManagement.Scene scene = SceneManager.GetActiveScene();
                    if (scene.name == "App/Scenes/Battle/BattleResultWinScene" || scene.name == "App/Scenes/Battle/BattleResultLoseScene")
                    {
                        var particles = obj.GetComponentsInChildren<ParticleSystem>();
                        foreach (var x in particles)
                        {
                            Renderer renderer = x.GetComponent<Renderer>();
                            renderer.sortingOrder = 200;
                        }
                    }
                }

                if (EventSystem.current != null)
                {

                    var go = EventSystem.current.currentSelectedGameObject;
                    last = go;
                    seToPlay = null;
                    if (go != null)
                    {
                        var tmp = go.name.Replace("(Clone)", string.Empty);
#if UNITY_EDITOR
                        if (Y3.Utils.SoundLink.Instance.nameToSoundLink.TryGetValue(tmp, out seToPlay) == false)
                        {
                            Debug.LogWarningFormat("sound link error:{0}", go.name);
                        }
#else
                        Y3.Utils.SoundLink.Instance.nameToSoundLink.TryGetValue(tmp, out seToPlay);
#endif
                    }
                }
            }
            else if (Input.touchCount > 0 &&
                (Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(0).phase == TouchPhase.Canceled))
            {
                if( seToPlay != null )
                {
                    if( EventSystem.current != null )
                    {
                        var go = EventSystem.current.currentSelectedGameObject;
                        if( go != null && last == go )
                        {
                            Conductor.PlaySE(seToPlay);
                        }
                    }
                    else
                    {
                        Conductor.PlaySE(seToPlay);
                    }


                    seToPlay = null;
                }

            }
            // ドラッグ時の画像エフェクト
            else if (Input.touchCount > 0 && (Input.GetTouch(0).phase == TouchPhase.Moved))
            {
                if (dragEffect == null)
                {
                    dragEffect = Instantiate(dragEffectOrigin, tap, Quaternion.identity) as GameObject;
                }
                else
                {
                    dragEffect.transform.position = tap;
                }
            }
        }
    }
}
