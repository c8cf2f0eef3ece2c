/*
 * Fills the enhancement screen's card panel, inherited from BaseCardInfoView, in two passes. The
 * one-argument SetData shows the card as it stands, with the after column equal to the before
 * column and the exp bar at its current level plus fraction. The four-argument SetData is then
 * called on each item-count change to preview the level, exp gain, stats and skill-up chance after
 * using the items. latestProgress keeps the last previewed bar position.
 */
using UnityEngine;
using UnityEngine.UI;
using Y3.Data;
using System.Linq;
using DG.Tweening;
using Y3.Scene;
using UniRx;
using Y3.Utils;
using Y3.UI;
using UIBarExtension;

namespace Y3.Card.Enhancement
{
    //	口強化画面のカード情報を表示する
    public class CardInfoView : BaseCardInfoView
    {
        [SerializeField] private Text skillUpPercent;

        /// <summary>
        /// Last previewed bar target, written by the preview overload as a level plus the progress
        /// toward the next level.
        /// </summary>
        private float latestProgress = 1f;

        public void SetData(CardData card)
        {
            var cardMaster = card.MasterData();

            var skillMaster = MasterDataStore.GetActiveSkillData(card.active_skill_id);

            beforeLv.text = string.Format("{0}/{1}", card.level, cardMaster.max_level);
            elementImg.SetIndex(cardMaster.IndexElement());

            expUp.text = string.Empty;

            skillName.text = skillMaster.name;
            skillLv.text = string.Format("Lv {0}", card.active_skill_level);
            skillUpPercent.text = string.Empty;

            beforeHp.text = card.hit_point.ToString();
            beforeAtk.text = card.attack.ToString();

            var lv = LogicUtil.GetLevelFromExp(card.MasterData().level_category, card.exp);
            // The bar value is the level plus the progress returned for that level row, so level
            // and partial progress share one number.
            expFill.Value = (card.level + LogicUtil.GetLevelUpProgress(lv, card.exp));

            // A maxed card hides the after column through IsMaxView and returns before those
            // fields are touched.
            if (card.level >= cardMaster.max_level)
            {
                IsMaxView(true);
                return;
            }

            IsMaxView(false);

            afterLvMax.text = string.Format("/{0}", cardMaster.max_level);
            // Passing the same value as before and after makes the after column mirror the current
            // stats until a preview arrives.
            SetParam(card.level, card.level, arrows.arrowLV, this.afterLv);
            SetParam(card.attack, card.attack, arrows.arrowAtk, afterAtk);
            SetParam(card.hit_point, card.hit_point, arrows.arrowHp, afterHp);
        }

        public void SetData(CardData card, EnhancementItemData item, MasterCardLevelData afterLv, int usingNum = 1)
        {
            var cardMaster = card.MasterData();

            var itemData = item.MasterData();

            var supplyexp = itemData.exp * usingNum;

            // The chance is turned into a percent, clamped to 0–100 and shown with one decimal,
            // e.g. 0.375 becomes 37.5%. This runs before the max-level check, so the skill chance
            // still shows for a maxed card.
            skillUpPercent.SetText(string.Format("{0:F1}%", Mathf.Clamp(LogicUtil.CalcEnchancementChance(item, card.active_skill_id, card.active_skill_level, usingNum) * 100, 0, 100)));

            if (card.level >= cardMaster.max_level)
            {
                return;
            }

            beforeLv.text = string.Format("{0}/{1}", card.level, cardMaster.max_level);
            beforeHp.text = card.hit_point.ToString();
            beforeAtk.text = card.attack.ToString();

            // Preview bar target from the resulting level row and the total exp, animated over 0.5
            // seconds.
            latestProgress = (afterLv.level + LogicUtil.GetLevelUpProgress(afterLv, supplyexp + card.exp));

            expFill.Progress(latestProgress, 0.5f, true, false);

            // Stats are computed at the resulting level capped at max_level, so exp overflow never
            // yields a level above the cap.
            var calclevel = Mathf.Min(afterLv.level, cardMaster.max_level);
            var calcParam = LogicUtil.CalcParamByLevel(calclevel, card);

            SetAfterLevel(calclevel, cardMaster.max_level);

            // Once the capped result reaches max level, the shown gain is calcParam.exp minus the
            // current exp instead of the full item exp.
            if (calcParam.level >= cardMaster.max_level)
            {
                expUp.text = "+" + (calcParam.exp - card.exp);
            }
            else
            {
                expUp.text = "+" + supplyexp;
            }

            var hp = calcParam.hit_point.ToString();
            var atk = calcParam.attack.ToString();

            expMaxFill.gameObject.SetActive(afterLv.level >= cardMaster.max_level);

            // this.afterLv is the inherited Text; in this overload the parameter of the same name
            // is the level row.
            SetParam(card.level, calclevel, arrows.arrowLV, this.afterLv);
            SetParam(card.attack, calcParam.attack, arrows.arrowAtk, afterAtk);
            SetParam(card.hit_point, calcParam.hit_point, arrows.arrowHp, afterHp);

            // The getter resets the after text to the current value and returns it as the start,
            // so DOTween's string tween runs from the old number to the new one over 0.2 seconds.
            // SetParam runs first to set the arrows.
            DOTween.To(() =>
            {
                var value = card.hit_point.ToString();
                afterHp.text = value;
                return value;
            }, x => afterHp.text = x, hp, 0.2f).SetEase(Ease.OutQuad);

            DOTween.To(() =>
            {
                var value = card.attack.ToString();
                afterAtk.text = value;
                return value;
            }, x => afterAtk.text = x, atk, 0.2f).SetEase(Ease.OutQuad);
        }

        public override string ToString()
        {
            return string.Format("[CardInfoView]lv:{0},hp:{1},atk:{2}", afterLv.text, afterHp.text, afterAtk.text);
        }
    }
}
