/*
 * Groups a main character, an optional sub character, a rank bonus and a relation display into one
 * pair panel of the battle result. Setup hides the whole object when there is no main character
 * and disables the parts whose data is missing. Each Play method hands its completion callback to
 * one part, and the matching Skip method sends that part to its end.
 */
using UnityEngine;
using Y3.Data;

namespace Battle.BattleResult.UI
{
	public class BattleResultPairController : MonoBehaviour
	{
        [SerializeField]
        GameObject rootObject;

        [SerializeField]
        BattleResultCharacterInfo charaMain;

        [SerializeField]
        BattleResultCharacterInfo charaSub;

        [SerializeField]
        BattleResultRankBonusInfo rankInfo;

        [SerializeField]
        BattleResultRelationInfo relation;

        [SerializeField]
        GameObject mvpPanel;

        /// <summary>
        /// MVPが有効表示かどうか
        /// </summary>
        public bool Enable;

        public float WaitTimeMVP = 0.5f;
        /// <summary>
        /// Delay in seconds before the two character animations start.
        /// </summary>
        public float WaitTimeChara = 1f;
        public float WaitTimeFriend = 1f;

        public void Show(bool flg)
        {
            rootObject.SetActive(flg);
        }

        public bool IsShow()
        {
            return rootObject.activeSelf;
        }

        //==== ランクボーナス ====
        public void PlayExpBonus(System.Action cb)
        {
            rankInfo.Play(cb);
        }
        public void SkipExpBonus()
        {
            rankInfo.Skip();
        }

        //==== キャラクター ====
        public void PlayChara(System.Action cb)
        {
            Show(true);

            // The characters start after a delay, so the work runs in a coroutine on this object.
            StartCoroutine(this.PlayEffect(cb));
        }

        System.Collections.IEnumerator PlayEffect(System.Action cb)
        {
            yield return new WaitForSeconds(WaitTimeChara);

            // Both characters start in the same frame. Each sets its flag and calls
            // PlayEffectCallback, which invokes cb only once both flags are set, so it fires after
            // the slower one finishes.
            charaMain.Play( () =>
            {
                mainCallbackCompleted = true;
                PlayEffectCallback(cb);
            });
            charaSub.Play(() =>
            {
                subCallbackCompleted = true;
                PlayEffectCallback(cb);
            });
        }

        private void PlayEffectCallback(System.Action cb)
        {
            if (mainCallbackCompleted && subCallbackCompleted)
            {
                cb();
            }
        }

        /// <summary>
        /// Written by the two character callbacks and read by PlayEffectCallback.
        /// </summary>
        private bool mainCallbackCompleted = false;
        private bool subCallbackCompleted = false;


        public void SkipCharaAnimation()
        {
            charaMain.Skip();
            charaSub.Skip();
        }

        //==== 親密度 ====
        public void PlayRelation(System.Action cb)
        {
            relation.Play(cb);
        }

        public void SkipRelation()
        {
            relation.Skip();
        }

        //==== 公開入出力 ====

        /// <summary>
        /// TeamPanelのパラメータから、MVP/キャラクター等の表示を行う
        /// </summary>
        /// <param name="p"></param>
        public void Setup(BattleResultTeamPanelParameter p)
        {
            // Returning here leaves the characters, the rank bonus and the relation without setup,
            // since the object is hidden.
            if (p.main == null)
            {
                // MasterデータからNoneがかえってくる、無視する
                gameObject.SetActive(false);
                return;
            }

            Setup(charaMain, p.main);
            Setup(charaSub, p.sub);


            // 表示非表示擬態
            mvpPanel.SetActive(p.isMVP);

            RankBonusSetup(p);

            RelationSetup(p);
        }

        private void Setup(BattleResultCharacterInfo info, BattleResultCharaParameter p)
        {
            // A null parameter disables that character display instead of setting it up.
            if (p == null)
            {
                // #2364 [バグ]おてつだいキャラの記録にレベルアップの判定
                // 片方しか設定されていないならば、こちらは無効化する
                info.Disable();
                return;
            }

            info.Setup(p);
        }

        private void RankBonusSetup(BattleResultTeamPanelParameter p)
        {
            rankInfo.Setup(p.battleRank);
        }

        private void RelationSetup(BattleResultTeamPanelParameter p)
        {
            // おてつだいキャラなし、親密度上昇なしは動作なしにする
            if (p.sub == null || p.relationDisable)
            {
                relation.Disable();
                return;
            }

            relation.Setup(p.relationPrevLevel, p.relationLevel, p.relationAddExp, p.relationCurrentExp, p.relationExpTotal);
        }
    }
}
