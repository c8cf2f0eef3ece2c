/*
 * Shows an enhancement result beside the card, inherited from BaseCardInfoView. SetData fills the
 * before values, starts the after column equal to them, stores both cards and animates the exp bar
 * toward the new level over 2 seconds. Each fill-finish event from the bar, subscribed in Awake,
 * goes to DoBarProgress, which steps the after column through intermediate levels and finally
 * shows the new card. A full-screen tap skips to the end by stopping the bar and calling
 * DoBarProgress with (0, 0). startCard and endCard are shared state that SetData must set before
 * bar events arrive.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using UniRx;
using Y3.Card;
using Y3.Utils;
using Y3.Data;
using Y3.UI;
using System;
using UIBarExtension;

namespace Y3.Card.Enhancement
{
    //	口強化画面の結果情報を隣に出す
    public class ResultInfoView : BaseCardInfoView
    {
        [SerializeField]
        private Text afterSkillLv;
        [SerializeField]
        public Button closeButton;

        private CardData startCard;
        private CardData endCard;

        /// <summary>
        /// Subscription to the full-screen tap that skips the animation. It is set to null once
        /// released, so DoBarProgress and the tap handler don't release it twice.
        /// </summary>
        IDisposable fullscreenTap;

        void Awake()
        {
            // Every bar fill-finish event goes to DoBarProgress, which steps the after column as
            // the bar passes levels.
            expFill.OnFinishFillBarAsObservable.Subscribe(DoBarProgress);
        }

        void DoBarProgress( Tuple<int, int> progress ){
            // When Item1 + 1 reaches Item2, the final values from endCard are shown and the skip
            // tap is released. Passing (0, 0) always takes this branch, since 1 >= 0.
            if (progress.Item1 + 1 >= progress.Item2)
            {
                SetAfterLevel(endCard.level, endCard.MasterData().max_level);
                expUp.text = string.Format("+{0}", endCard.exp - startCard.exp);
                afterHp.text = endCard.hit_point.ToString();
                afterAtk.text = endCard.attack.ToString();
                afterSkillLv.text = endCard.active_skill_level.ToString();

                // The max-exp marker fades in only when the final level reaches the cap.
                if (endCard.level >= startCard.MasterData().max_level)
                {
                    expMaxFill.gameObject.SetActive(true);
                    MotionUtil.FadeIn(expMaxFill.transform, 0.2f, 0.8f);
                }

                if( fullscreenTap != null ){
                    FullScreenTap.OFF();
                    fullscreenTap.Dispose();
                    fullscreenTap = null;
                }
            }
            else
            {
                // Intermediate step: the displayed level is startCard.level + Item1 + 1. With
                // start level 5 and (1, 5), lvl is 6, level 7 is shown and the stats come from
                // level 6.
                var lvl = startCard.level + progress.Item1;

                /// Normal Behavior
                if (progress.Item1 + 2 >= progress.Item2)
                {
                    // On the step just before the last, the final endCard values are shown
                    // already.
                    SetAfterLevel(endCard.level, endCard.MasterData().max_level);
                    expUp.text = string.Format("+{0}", endCard.exp - startCard.exp);
                    afterHp.text = endCard.hit_point.ToString();
                    afterAtk.text = endCard.attack.ToString();
                    afterSkillLv.text = endCard.active_skill_level.ToString();
                }
                else
                {
                    /// Numerial Motion
                    var tmpCard = LogicUtil.CalcParamByLevel(lvl, startCard);

                    // The exp gain so far is the max_exp of the lvl row in the card's level
                    // category minus the starting exp.
                    var masters = MasterDataStore.GetCardLevelData().Where(i => i.level_category == startCard.MasterData().level_category);

                    var tmpMaster = masters.Where(arg => arg.level == lvl).FirstOrDefault();

                    var tmpExp = tmpMaster.max_exp;
                    SetAfterLevel(lvl + 1, startCard.MasterData().max_level);
                    expUp.text = string.Format("+{0}", tmpExp - startCard.exp);
                    afterHp.text = tmpCard.hit_point.ToString();
                    afterAtk.text = tmpCard.attack.ToString();
                }
            }
        }

        public void SetData(EnhancementResultEntitiy res, CardData oldCard)
        {
            // Must run before the bar animation emits events, since DoBarProgress reads startCard
            // and endCard.
            var before = oldCard;

            var after = res.card_enhancement.card;

            var cardMaster = oldCard.MasterData();

            skillName.text = MasterDataStore.GetActiveSkillData(after.active_skill_id).name;
            skillLv.text = "Lv " + before.active_skill_level;
            // Skill values are set before the max-level check, so skill changes show even for a
            // maxed card.
            SetParam(before.active_skill_level, after.active_skill_level, arrows.arrowSkill, afterSkillLv, ColorPreset.Green);
            expMaxFill.gameObject.SetActive(false);

            startCard = before;
            endCard = after;

            elementImg.SetIndex(cardMaster.IndexElement());
            beforeLv.text = string.Format("{0}/{1}", before.level, cardMaster.max_level);
            SetAfterLevel(before.level, cardMaster.max_level);
            expUp.text = string.Format("+{0}", 0);

            beforeHp.text = before.hit_point.ToString();
            // The after column starts equal to before and is advanced by DoBarProgress.
            afterHp.text = before.hit_point.ToString();
            beforeAtk.text = before.attack.ToString();
            afterAtk.text = before.attack.ToString();

            // A maxed card returns here with no bar animation and no skip tap.
            if (before.level >= cardMaster.max_level)
            {
                IsMaxView(true);
                return;
            }

            IsMaxView(false);

            var lv = LogicUtil.GetLevelFromExp(cardMaster.level_category, before.exp);

            expFill.Value = (before.level + LogicUtil.GetLevelUpProgress(lv, before.exp));

            lv = LogicUtil.GetLevelFromExp(cardMaster.level_category, after.exp);
            float progLevel = after.level + LogicUtil.GetLevelUpProgress(lv, after.exp);

            // A card that reaches max shows a full bar at max_level instead of its level plus
            // fraction.
            if (after.level >= cardMaster.max_level)
            {
                progLevel = (float)cardMaster.max_level;
            }

            SetParam(before.level, after.level, arrows.arrowLV, afterLv);
            SetParam(before.attack, after.attack, arrows.arrowAtk, afterAtk);
            SetParam(before.hit_point, after.hit_point, arrows.arrowHp, afterHp);
            // Animates over 2 seconds from the starting bar value; its fill-finish events drive
            // DoBarProgress.
            expFill.Progress(progLevel, 2f, false, true);

            // Transparent overlay that catches a tap anywhere to skip.
            FullScreenTap.ON(new Color(0, 0, 0, 0), true);

            // On skip: release the overlay, stop the bar, jump to the final values through the (0,
            // 0) call and set the bar directly to its end value. AddTo ties the subscription to
            // this GameObject's lifetime.
            fullscreenTap = FullScreenTap.OnTapObservable().Subscribe(_ =>
            {
                FullScreenTap.OFF();
                fullscreenTap.Dispose();
                fullscreenTap = null;
                expFill.StopAnimation();
                DoBarProgress( Tuple.Create( 0, 0 ) );
                expFill.Value = progLevel;
            })
            .AddTo(gameObject);

        }
    }
}
