/*
 * Defeat variant of the result screen. Awake resets time scale and shows one random hint before
 * the base timer starts. Start stops the battle BGM, shows the result animator and plays the lose
 * BGM two seconds later. When the base timer fires, the result canvas is revealed through the
 * canvas animator.
 */
using UnityEngine;
using Y3.Utils;
using UnityEngine.UI;
using Battle.BattleMain;
using biscuit.Utils;
using Y3.Sound;
using DRAVILOR.Sound;

namespace Battle.BattleResult
{
    /// <summary>
    /// バトルリザルト画面のコントローラー。
    /// 敗北
    /// </summary>
    public class BattleResultLoseController : BattleResultController
    {

        /// <summary>
        /// ヒント部分
        /// </summary>
        [SerializeField]
        private Text hintText;
        /// <summary>
        /// 再戦するかどうかの選択肢
        /// </summary>
        [SerializeField]
        private GameObject buttons;


        /// <summary>
        /// リザルトテキストのアニメータkey
        /// </summary>
        [SerializeField]
        private Animator canvasAnime;

        /// <summary>
        /// ヒント文章
        /// </summary>
        private string[] tips =
        {
            "神花解放して勇者や精霊にサポートしてもらおう",
            "技うどん玉で必殺技Lvをあげよう",
            "敵を優位な属性で倒せば早く昇段できるよ"
        };

        protected override void Awake()
        {
            // Time scale is reset to 1 and the hint is chosen before base.Awake starts the
            // animation timer.
            Time.timeScale = 1f;
            SetupTips();
            base.Awake();
        }

        private void Start()
        {
            BattleUtil.StopBgm(0);
            resultAnimator.gameObject.SetActive(true);
            StartCoroutine(StartBGM());
        }

        System.Collections.IEnumerator StartBGM()
        {
            // The lose BGM waits two seconds after Start has stopped the battle BGM.
            yield return new WaitForSeconds(2.0f);
            BattleUtil.PlayBgm(SEList.battle_bgm_lose, 500);
        }

        /// <summary>
        /// ヒント部分のセッティング
        /// </summary>
        private void SetupTips()
        {
            // Random.Range with int arguments excludes the upper bound, so with three tips the
            // index is 0, 1 or 2.
            var tipsNum = UnityEngine.Random.Range(0, tips.Length);
            this.hintText.text = tips[tipsNum];
            hintText.gameObject.SetActive(true);
        }

        /// <summary>
        /// リザルトキャンバスの表示
        /// </summary>
        public override void OnAnimationFinish()
        {
            // Sets the ShowCanvas animator parameter to reveal the result canvas, then lets the
            // base clear waitAnimation.
            canvasAnime.SetBool("ShowCanvas", true);
            base.OnAnimationFinish();
        }
    }
}
