/*
 * Fills an accessory detail modal from user and master data, animating most values with DOTween.
 * The main SetData looks up the master record, then sets rarity, element and name, reloads the
 * main image with a drop-in motion unless it is showing an enhance result, and draws level, skill,
 * stats, enhance cost and the brave-coin award. Stat and cost deltas are taken against the
 * optional old data. The master-data SetData overload shows a gacha view with level and status
 * hidden. SetImage and Update share imageAlign, phase and phaseVerocity to wobble the image after
 * its intro, and SetSkillData stores the skill text that Reset and ShowEnhanceDetail retype later.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UniRx;
using DG.Tweening;
using Y3.Utils;

public class AccessoryDetailView : BaseDetailView, ModalBase
{
    #region SerializedField

    [SerializeField]
    private Image rarityImage;

    [SerializeField]
    private Text nameTxt;

    [SerializeField]
    private Image elementImage;

    [SerializeField]
    private ImageSwapper detailBoard;

    #region レベル

    [SerializeField]
    private GameObject lvBase;

    [SerializeField]
    private Text lvTxt;

    [SerializeField]
    private Text lvMaxTxt;

    [SerializeField]
    private Image lvFill;

    [SerializeField]
    private Text potentialTxt;

    #endregion

    #region 消費コイン

    [SerializeField]
    private Y3.Card.Enhancement.PaymentInfoView coinInfo;

    #endregion

    #region スキル

    [SerializeField]
    private Text skillInfoTxt;

    [SerializeField]
    private ImageSwapper skillInfoBoard;

    [SerializeField]
    private Text skillNameTxt;

    #endregion

    #region ステータス

    [SerializeField]
    private GameObject statusBase;

    [SerializeField]
    private Text statusTitle;

    [SerializeField]
    private Text statusNum;

    [SerializeField]
    private Text statusIncrease;

    [SerializeField]
    private Text supportCostNum;

    [SerializeField]
    private Text supportCostReducedNum;

    #endregion

    #region エンハンス成功後の演出

    [SerializeField]
    private GameObject particleItem;

    [SerializeField]
    private GameObject braveCoinBase;

    [SerializeField]
    private Image braveCoinImage;

    [SerializeField]
    private Text braveCoinLabel;

    #endregion

    #region ボタンのフリック回転処理

    [SerializeField]
    private Button leftButton;

    [SerializeField]
    private Button rightButton;

    public Button submitButton;

    /// <summary>
    /// Each read builds a new tuple of the left and right buttons.
    /// </summary>
    public Tuple<Button, Button> FlickButton {
        get { return Tuple.Create(leftButton, rightButton); }
    }

    #endregion

    #endregion

    #region Update

    /// <summary>
    /// Full width of the fill bar, read from its size in Awake.
    /// </summary>
    private float barWidth;

    /// <summary>
    /// Rest position of the main image, captured in SetImage after the image loads; the wobble
    /// offsets from it and resets return to it.
    /// </summary>
    private Vector3 imageAlign;

    /// <summary>
    /// Angles in radians fed to Cos and Sin in Update, reset to (PI/2, 0) when the intro sequence
    /// ends.
    /// </summary>
    private Vector2 phase;

    /// <summary>
    /// Radians added to the phase each frame; zero stops the wobble. The intro sequence ramps it
    /// from 0 to 0.025 over one second.
    /// </summary>
    private float phaseVerocity;

    /// <summary>
    /// Skill detail text at the current level; Reset retypes it into skillInfoTxt.
    /// </summary>
    private string skillInfo;

    private string enhanceSkillInfo;

    /// <summary>
    /// Data from the latest SetData call, used later by ShowEnhanceDetail and HideEnhanceDetail.
    /// </summary>
    private Y3.Data.AccessoryData currentData;

    /// <summary>
    /// The old data when one was passed, else the same object as currentData, in which case every
    /// delta is zero.
    /// </summary>
    private Y3.Data.AccessoryData accData;

    private void Update()
    {
        // x swings 70 units with cosine and y 11 units with sine, with y advancing twice as fast.
        // At 0.025 per frame, x completes a cycle in about 251 frames and y in about 126. Starting
        // from phase (PI/2, 0), both terms are 0, so the wobble begins exactly at imageAlign with
        // no jump.
        if (this.phaseVerocity > 0) {
            // 立ち絵を上下左右に立ち絵を下記の式で不規則にプルプルさせる。
            var p = this.mainImage.rectTransform.localPosition;
            p.x = this.imageAlign.x + Mathf.Cos(phase.x) * 70f;
            p.y = this.imageAlign.y + Mathf.Sin(phase.y) * 11f;
            this.mainImage.rectTransform.localPosition = p;

            this.phase.x += this.phaseVerocity;
            this.phase.y += this.phaseVerocity + this.phaseVerocity;
        }
    }
    /// <summary>
    /// Awake
    /// </summary>
    void Awake()
    {
        // Read before SetLevel changes sizeDelta, so this stays the full bar width.
        this.barWidth = this.lvFill.rectTransform.sizeDelta.x;

        this.submitButton.gameObject.SetActive(false);
        this.coinInfo.gameObject.SetActive(false);
        this.braveCoinBase.SetActive(false);
        this.particleItem.gameObject.SetActive(false);

        this.skillInfoTxt.text =
            this.skillNameTxt.text =
            this.nameTxt.text = string.Empty;

        this.supportCostReducedNum.text =
            this.supportCostNum.text =

            this.statusIncrease.text =
            this.statusNum.text =

            this.lvMaxTxt.text =
            this.lvTxt.text =
            this.potentialTxt.text = string.Empty;
        // A zero-duration fade hides the rarity icon at once, so CommonProcess can fade it in.
        this.rarityImage.DOFade(0, 0);

    }
    #endregion

    #region SetData

    public void SetData(Y3.Data.AccessoryData d, bool isEnhanceResult = false, Y3.Data.AccessoryData oldData = null)
    {
        var m = d.MasterData();

        this.currentData = d;

        Debug.Log(d.ToString());


        // With no old data, accData is d itself, so deltas are zero and the increase labels stay
        // hidden.
        this.accData = oldData != null ? oldData : d;

        this.CommonProcess(m);

        // On an enhance result, the current image and its wobble are left running.
        if (!isEnhanceResult) {
            this.SetImage(m);
        }

        this.SetLevel(d, m, isEnhanceResult);
        this.SetSkillData(m, level: d.level, isEnhanceResult: isEnhanceResult);
        this.SetParam(d, this.accData, isEnhanceResult);
        // This must follow SetSkillData, because the Reset it calls retypes the skillInfo set on
        // the line above.
        this.SetEnhanceInfo(d, m);
        // The award is computed from accData, which is the old data when one was passed.
        this.SetBraveCoin(this.accData, isEnhanceResult);
    }

    private void SetBraveCoin(Y3.Data.AccessoryData d, bool isEnhanceResult = false)
    {
        if (!isEnhanceResult) return;
        this.braveCoinBase.SetActive(true);
        Y3.Sound.Conductor.PlaySE(DRAVILOR.Sound.SEList.system_se_007);
        Y3.Sound.Conductor.PlaySE(DRAVILOR.Sound.SEList.system_se_008);

        int coins = LogicUtil.GetBraveCoinByAccessoryEnhacement(d);

        this.braveCoinLabel.text = string.Format("x{0}", coins);
        // The label starts flattened to zero height and the coin starts clear at double scale. The
        // coin then bounces to full size over 1.5s and turns white over 0.4s, and the label pops
        // open at 0.6s.
        this.braveCoinLabel.rectTransform.localScale = new Vector3(1, 0, 1);
        this.braveCoinImage.rectTransform.DOScale(Vector3.one * 2f, 0);
        this.braveCoinImage.DOColor(Y3.Data.ColorPreset.Clear, 0);


        DOTween.Sequence()
            .Insert(0, this.braveCoinImage.rectTransform.DOScale(Vector2.one, 1.5f).SetEase(Ease.OutBounce))
            .Insert(0, this.braveCoinImage.DOColor(Color.white, 0.4f).SetEase(Ease.OutQuad))
            .Insert(0.6f, this.braveCoinLabel.rectTransform.DOScale(Vector2.one, 0.2f).SetEase(Ease.OutBack))
            ;
    }

    #region 共通化できる処理

    private void CommonProcess(Y3.Data.MasterAccessoryData m)
    {
        this.rarityImage.sprite = Y3.Utils.ResourceUtil.GetRarityIcon(m.rarity);

        this.elementImage.sprite = Y3.Utils.ResourceUtil.GetElementIcon(m.element, ResourceUtil.Size.M);

        // An element value of 1 selects board index 0.
        this.skillInfoBoard.SetIndex((int)m.element - 1);
        this.detailBoard.SetIndex(m.IndexRarity());

        // Types the name out over 0.5s.
        this.nameTxt.DOText(m.name, 0.5f);


        this.rarityImage.DOFade(1, 0.5f).SetEase(Ease.Linear);
    }

    /// <summary>
    /// エンドページの背景データをセット
    /// </summary>
    /// <param name="m">M.</param>
    /// <param name="isActive">isActive</param>
    public void SetData(Y3.Data.MasterAccessoryData m, bool isActive = true)
    {
        this.CommonProcess(m);
        this.SetImage(m, isActive);

        // レベル表示を隠す
        this.lvBase.SetActive(false);

        // スキルのレベルを1で設定する
        this.SetSkillData(m);

        // ステータスを隠す
        this.statusBase.gameObject.SetActive(false);

        // 背景を表示しているため、ガチャディスプレイモードにする
        this.SetDisplayMode(AccessoryThumbnail.DisplayMode.Gacha);
    }

    /// <summary>
    /// Only the Gacha mode is handled; any other mode leaves the buttons as they are.
    /// </summary>
    public void SetDisplayMode(AccessoryThumbnail.DisplayMode mode)
    {
        switch (mode)
        {
            case AccessoryThumbnail.DisplayMode.Gacha:
                this.submitButton.gameObject.SetActive(false);
                this.coinInfo.gameObject.gameObject.SetActive(false);
                break;
        }
    }

    private void SetParam(
        Y3.Data.AccessoryData data,
        Y3.Data.AccessoryData oldData,
        bool isEnhanceResult)
    {
        // The delta is new cost minus old cost, for example 12 against 15 gives -3.
        this.SetSupportCost(
            data.cost.ToString(), data.cost - oldData.cost, isEnhanceResult);

        // HP is shown whenever hit_point is nonzero; otherwise ATK is shown.
        var isHp = data.hit_point != 0;

        string key = !isHp ? "ATK：" : "HP：";
        string val = !isHp ? data.attack.ToString() : data.hit_point.ToString();
        int diff = !isHp ? data.attack - oldData.attack : data.hit_point - oldData.hit_point;

        this.SetStatus( key, val, diff, isEnhanceResult);
    }

    private void SetSkillData(Y3.Data.MasterAccessoryData m, int level = 1, bool isEnhanceResult = false)
    {
        var skillNameStr = string.Empty;

        // With no skill found, the name and info are typed as empty text.
        var skillData = Y3.Data.MasterDataStore.GetPassiveSkillData(m.skill_id);

        if (skillData == null) {
            this.skillInfo = enhanceSkillInfo = string.Empty;
        } else {
            skillNameStr = skillData.ReplaceInfo(skillData.name, level);	
            this.skillInfo = enhanceSkillInfo = skillData.ReplaceInfo(skillData.detail, level);
        }

        // Enhance results are drawn in the Sakura colour, otherwise in white.
        var c = isEnhanceResult ? Y3.Data.ColorPreset.Sakura : Color.white;

        this.skillNameTxt.color = c;
        this.skillNameTxt.DOText(skillNameStr, 0.5f);

        this.skillInfoTxt.color = c;
        this.skillInfoTxt.DOText(this.skillInfo, 0.5f);
    }

    private void SetSupportCost(string supportCost, int diffCost, bool isEnhanceResult = false)
    {
        this.supportCostNum.DOText(supportCost, 0.5f);

        // The label is shown only on an enhance result with a nonzero delta. A negative number
        // carries its own sign, so "+" is added only for zero or more: 5 gives "(+5)" and -3 gives
        // "(-3)".
        this.supportCostReducedNum.gameObject.SetActive(isEnhanceResult && diffCost != 0);
        this.supportCostReducedNum.text = string.Format("({0}{1})", 
            diffCost < 0 ? string.Empty : "+", diffCost.ToString("N0"));
    }

    private void SetStatus(string title, string val, int diff, bool isEnhanceResult = false)
    {
        this.statusTitle.text = title;
        this.statusNum.DOText(val, 0.5f);

        this.statusIncrease.gameObject.SetActive(isEnhanceResult && diff != 0);
        // The delta is written with group separators after a fixed plus sign, for example 1200
        // gives "(+1,200)" in cultures that group with commas.
        this.statusIncrease.text = string.Format("(+{0})", diff.ToString("N0"));
    }

    private void SetLevel(Y3.Data.AccessoryData d, Y3.Data.MasterAccessoryData m, bool isEnhanceResult)
    {
        // On an enhance result, the level is wrapped in a rich-text colour tag.
        var lvTmpStr = !isEnhanceResult ? "{0}" : "<color=#E95295FF>{0}</color>";
        this.lvTxt.text = string.Format(lvTmpStr, d.level);
        this.lvMaxTxt.text = string.Format("/{0}", m.max_level);

        if (isEnhanceResult) {
            // The level text snaps to double size, then bounces back to normal size over 1.5s.
            this.lvTxt.rectTransform.DOScale(Vector3.one * 2, 0f);
            this.lvTxt.rectTransform.DOScale(Vector3.one * 1.0f, 1.5f).SetEase(Ease.OutBounce);
        }

        var isLevelMax = d.IsLevelMax();
        Vector2 size = this.lvFill.rectTransform.sizeDelta;

        // While levelling, the bar is yellow and grows from zero width each time it is set.
        if (!isLevelMax) {
            this.lvFill.color = Y3.Data.ColorPreset.Yellow;
            // Capped at 1 so quantity above next_quantity does not overflow the bar. Example:
            // quantity 30 of 60 gives half width, grown from 0 over 0.5s. The width is taken
            // from barWidth, the full width read in Awake.
            var per = this.barWidth * Mathf.Min(1f, (float)d.quantity / (float)d.next_quantity);
            size.x = per;
            this.lvFill.rectTransform.sizeDelta = new Vector2(0, size.y);
            this.lvFill.rectTransform.DOSizeDelta(size, 0.5f);
        } else {
            // At max level, the bar is pink and set to full width without a tween.
            this.lvFill.color = Y3.Data.ColorPreset.Pink;
            size.x = this.barWidth;
            this.lvFill.rectTransform.sizeDelta = size;
        }

        // At max level the needed amount shows as "-", for example "30/-".
        var needNum = isLevelMax ? "-" : d.next_quantity.ToString();
        this.potentialTxt.text = string.Format("{0}/{1}", d.quantity, needNum);
    }

    private void SetImage(Y3.Data.MasterAccessoryData m, bool playMotion = true)
    {
        // Kill(this) stops the intro sequence, which is targeted at this through SetTarget, and
        // returns how many tweens it stopped. If any were running, or the wobble is active, the
        // image goes back to rest first so imageAlign is not captured mid-motion.
        if (DOTween.Kill(this) > 0 || this.phaseVerocity > 0) {
            this.phaseVerocity = 0;
            this.mainImage.rectTransform.localPosition = this.imageAlign;
        }
        var swtfImage = Y3.GameResourceManager.Instance.GetAccessoryImage(m.unique_id, this.mainImage.rectTransform);
        // The rest position is taken after the new image is placed under mainImage.
        this.imageAlign = this.mainImage.rectTransform.localPosition;

        this.SetColor(swtfImage, Y3.Data.ColorPreset.White);

        if (playMotion) {

            #region Sequence

            // The image starts 120 above rest and squashed to 0.95 by 1.05. It drops to 20 below
            // rest over 0.7s and stretches to 1.1 by 0.9 from 0.3s. It then settles at rest over
            // 0.6s while its scale returns to 1 over 1.2s. After that the callback resets the
            // phase and the final tween ramps up the wobble speed.
            this.mainImage.rectTransform.DOLocalMoveY(this.imageAlign.y + 120, 0);
            this.mainImage.rectTransform.DOScale(new Vector2(0.95f, 1.05f), 0);


            Sequence sequence = DOTween.Sequence()
                .Append(DOTween.Sequence()
                    .Insert(0, this.mainImage.rectTransform.DOLocalMoveY(this.imageAlign.y - 20, 0.7f).SetEase(Ease.OutQuad))
                    .Insert(0.3f, this.mainImage.rectTransform.DOScale(new Vector2(1.1f, 0.9f), 0.6f).SetEase(Ease.InOutSine))
                )
                .Append(DOTween.Sequence()
                    .Insert(0, this.mainImage.rectTransform.DOLocalMoveY(this.imageAlign.y, 0.6f).SetEase(Ease.OutQuart))
                    .Insert(0, this.mainImage.rectTransform.DOScale(new Vector2(1.0f, 1.0f), 1.2f).SetEase(Ease.OutBack))
                )
                .AppendCallback(() =>
                {
                    this.phase = new Vector2(Mathf.PI * 0.5f, 0f);
                    this.phaseVerocity = 0;
                })
                .Append(DOTween.To((x) =>
                        {
                            this.phaseVerocity = x;
                        }, 0f, 0.025f, 1f)
                )
                .SetTarget(this)
            ;
            #endregion
        }
        else {
            // Without the motion, the image is tinted gray; the master-data SetData passes
            // isActive here.
            this.SetColor(swtfImage, Color.gray);
        }
    }

    /// <summary>
    /// Only a RawImage is tinted; an object without one is left unchanged.
    /// </summary>
    private void SetColor(GameObject image, Color color)
    {
        if (image.GetComponent<RawImage>() != null) {
            image.GetComponent<RawImage>().color = color;
        }
    }

    private void SetEnhanceInfo(Y3.Data.AccessoryData d, Y3.Data.MasterAccessoryData m)
    {
        this.Reset();
        this.particleItem.gameObject.SetActive(false);

        // Max値なら抜ける
        if (d.IsLevelMax()) return;

        // ポテンシャルがマックスじゃなければ抜ける
        if (d.quantity < d.next_quantity || d.next_quantity == 0) return;


        // Reaching here means the level is not max and quantity has reached a nonzero
        // next_quantity, for example 60/60. The coin cost d.money and the submit button are then
        // shown.
        this.coinInfo.Reset();
        this.coinInfo.SetData(d.money);
        this.particleItem.gameObject.SetActive(true);

        this.ShowEnhanceDetail();
    }



    /// <summary>
    /// Shows the cost and submit button, then retypes the skill box with enhanceSkillInfo.
    /// </summary>
    private void ShowEnhanceDetail()
    {
        this.coinInfo.gameObject.SetActive(true);
        this.submitButton.gameObject.SetActive(true);

        this.SetBraveCoin(this.currentData);
        MotionUtil.DeleteAndInputText(this.skillInfoTxt, this.enhanceSkillInfo, 0.3f, 0.5f);
    }

    /// <summary>
    /// Redraws the stats with currentData against itself, so every delta is zero and the increase
    /// labels are hidden.
    /// </summary>
    private void HideEnhanceDetail()
    {
        this.Reset();
        this.SetParam(this.currentData, this.currentData, false);
    }

    /// <summary>
    /// Hides the coin cost, shows the close button and retypes the stored skill detail over 0.4s.
    /// </summary>
    private void Reset()
    {
        this.coinInfo.gameObject.SetActive(false);
        this.closeButton.gameObject.SetActive(true);
        this.skillInfoTxt.text = string.Empty;
        this.skillInfoTxt.DOText(this.skillInfo, 0.4f);
    }

    /// <summary>
    /// Hides the cost, submit, close and brave-coin elements, leaving only the accessory shown.
    /// </summary>
    public void ShowEffect()
    {
        this.coinInfo.gameObject.SetActive(false);
        this.submitButton.gameObject.SetActive(false);

        this.closeButton.gameObject.SetActive(false);
        this.braveCoinBase.SetActive(false);
    }
    #endregion
    #endregion
            
    #region ModalBase

    public override void Close()
    {
    }

    #endregion
    #region───OnDestroy───
    /// <summary>
    /// ゲームオブジェクトが消滅したときの処理
    /// </summary>
    public void OnDestroy()
    {
    }
    #endregion
}
