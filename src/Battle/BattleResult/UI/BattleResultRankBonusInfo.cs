/*
 * Shows a rank image with a bonus value and plays its appearance, reporting completion once
 * through a stored callback. It starts disabled, and Play on a disabled instance calls back at
 * once; Setup enables it. OnAnimationFinish invokes the callback on its first call only. Skip
 * marks the display as ended so that call is ignored, and moves the animator to the clip's end.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Battle.BattleMain;
using Y3.Sound;
using Y3.UI;
using DRAVILOR.Sound;

namespace Battle.BattleResult.UI
{
    public class BattleResultRankBonusInfo : MonoBehaviour
    {
        [SerializeField]
        private Image rankImage;

        [SerializeField]
        private FormatText mvpText;

        public List<Sprite> rankImages;

        public Animator anime;

        private Action cb;
        private bool ended = false;
        /// <summary>
        /// Starts true, so Play before Setup calls back at once without showing anything.
        /// </summary>
        private bool isDisable = true;
        
        public void Disable()
        {
            isDisable = true;
            Show(false);
        }

        public void Setup(int rank)
        {
            rankImage.sprite = GetSprite(rank);
            mvpText.Format(GetRankBonus(rank));
            // The display stays hidden until Play, because Show(true) also plays the sound.
            Show(false);
            isDisable = false;
        }

        /// <summary>
        /// ランクから画像を取得する
        /// </summary>
        /// <param name="rank"></param>
        /// <returns></returns>
        public Sprite GetSprite(int rank)
        {
            // A rank below 1 is logged and treated as 1, and a rank past the list gives a null
            // sprite; rank 3 uses rankImages[2].
            if (rank < 1)
            {
                Debug.LogWarningFormat("rank value is under 1.[{0}]",rank);
                rank = 1;
            }

            if ((rank - 1) < rankImages.Count)
            {
                return rankImages[rank - 1];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// ランクから倍率の値を取得する
        /// </summary>
        /// <param name="rank"></param>
        /// <returns></returns>
        public string GetRankBonus(int rank)
        {
            // Formats the rank with one decimal place, so 2 becomes "2.0".
            return string.Format( "{0:0.0}", rank );
        }

        public void Play(Action cb)
        {
            if (isDisable)
            {
                cb();
                return;
            }
            else
            {
                this.cb = cb;
                Show(true);
            }
        }

        public void OnAnimationFinish()
        {
            if (ended)
                return;
            ended = true;
            cb();
        }

        public void Skip()
        {
            // Skip never calls cb itself; it only keeps a later OnAnimationFinish from calling it.
            ended = true;
            
            var clip = anime.GetCurrentAnimatorClipInfo(0);
            if (clip != null && clip.Length > 0)
            {
                // The clip info is read now, and the time is set on the next frame using UniRx's
                // NextFrame.
                Observable.NextFrame().Subscribe(_ =>
                    {
                        anime.SetTime(clip[0].clip.length);
                    });
            }
        }

        public void Show(bool flg)
        {
            gameObject.SetActive(flg);
            if (flg)
            {
                // Errors from the sound call are ignored, so the panel is still shown.
                try
                {
                    BattleUtil.PlaySoundRx(SEList.battle_se_084);
                }
                catch (Exception)
                {
                }
            }
        }

    }
}
