/*
 * Drives a unit's HP bar from the battle object it watches, either a player pair or an enemy. Each
 * frame Update reads the HP ratio, level, attribute and gauge type. Until Init succeeds it keeps
 * retrying, then it refills the bar once, and after that UpdateBar shows each change on two
 * layers: the leading layer jumps to the new ratio at once, and the other catches up after a
 * pause. Bosses go through BossInit, which plays one fill per attribute in a coroutine while
 * initStop freezes Update. BossReInit waits for that to end before forcing a new Init and refill.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

namespace Battle.BattleMain
{
    public class HpBarController : MonoBehaviour
    {
        [SerializeField]
        List<BarColorSet> colors;
        [SerializeField]
        Sprite[] levelIcons;
        [SerializeField]
        BattleObject battleObj;
        PlayerPair pair;
        Enemy enemy;
        //背景 //フレーム



        [SerializeField]
        Image freamBase;
        [SerializeField]
        Outline fream;
        //体力後退
        [SerializeField]
        Image backBar;
        //プラスアニメ
        [SerializeField]
        Image backPlusBar;
        //ゲージ
        [SerializeField]
        Image bar;
        //名前 赤 //みどり
        [SerializeField]
        Outline nameTitleBorder;
        [SerializeField]
        Outline nameBorder;
        [SerializeField]
        Text name;
        //レベル
        [SerializeField]
        Image levelIcon;

        [SerializeField]
        Color plusWhite;
        [SerializeField]
        Color plusBlack;


        bool isInitEnd = false;
        float speed = 0.9f;
        float checkTime = 1f;
        /// <summary>
        /// oldPar is the ratio shown last; targetPar is where the trailing layer currently stands.
        /// </summary>
        float targetPar;
        float oldPar;
        int level;
        bool isBoss;
        BarColorSet colorSet;
        /// <summary>
        /// Battle time of the last ratio change, or of the last frame on which both layers already
        /// matched; trailing waits checkTime after it.
        /// </summary>
        float checkTimer;
        bool isFrameHalved;

        /// <summary>
        /// The inspector battleObj decides the mode; if it is neither type, both stay null and
        /// Update shows 0 with the previous level.
        /// </summary>
        void Start()
        {
            if (battleObj is PlayerPair)
            {
                pair = battleObj as PlayerPair;
            }
            else if (battleObj is Enemy)
            {
                enemy = battleObj as Enemy;
            }
        }

        /// <summary>
        /// Starts true, so the first successful Init is followed by a refill animation before
        /// normal tracking begins.
        /// </summary>
        bool InitUpBarFlg = true;
        public float DurationSeconds;
        public Ease EaseType;

        /// <summary>
        /// While true, Update does nothing; it is set during the boss intro coroutine and cleared
        /// when that coroutine finishes.
        /// </summary>
        bool initStop;

        void Update()
        {
            if(initStop) return;

            float par = 0;
            int lv = 0;
            bool isPlayer = true;
            AttributeType type = AttributeType.NONE;
            // Gauge type 2 is used for players and when there is no target; only enemies supply
            // their own type.
            int hpGaugeType = 2;

            if(pair != null)
            {
                isPlayer = true;
                type = pair.AttributeType;
                // HP ratio, for example 300 of 1200 gives 0.25.
                par = (float)pair.CurrentHp / (float)pair.MaxHp;
                lv = pair.BattleLevel;
                if(name != null)
                {
                    switch(pair.friendType)
                    {
                        case FriendType.GUEST:
                            name.text = "GUEST";
                            break;
                        case FriendType.FRIEND:
                            name.text = "FRIEND";
                            break;
                        case FriendType.OWNER:
                        default:
                            name.text = string.Empty;
                            break;
                    }
                }
            }
            else if(enemy != null)
            {
                isPlayer = false;
                type = enemy.attributeType;

                par = (float)enemy.currentHp / (float)enemy.CalHpMax;
                hpGaugeType = (int)enemy.hpGaugeType;
                lv = enemy.battleLevel;
                if(name != null)
                {
                    name.text = enemy.enemyName;
                }
            }
            else
            {
                par = 0;
                // With no target, the level is carried over from the previous frame (0 on the
                // first frame).
                lv = lastLv;
            }
            lastLv = lv;

            // Three phases: retry Init until it accepts the attribute, then refill, then normal
            // tracking with negative ratios raised to 0.
            if(!isInitEnd){
                Init(type, par, lastLv, isPlayer, hpGaugeType);
            }else{
                if(InitUpBarFlg){
                    InitUpBar();
                }else{
                    if(par < 0) par = 0;

                    UpdateCheck(par, lastLv, isPlayer, hpGaugeType);
                }
            }

        }
        int lastLv;
        /// <summary>
        /// Returns before setting isInitEnd while the attribute is NONE, so Update retries every
        /// frame. colors is indexed by attribute value minus 1, so its order must follow the enum
        /// from value 1 upward. Gauge type 1 halves the frame's preferred width once; isFrameHalved
        /// stops a re-Init from shrinking it again. Type 0 always hides this object, and type 3
        /// hides it except on bosses.
        /// </summary>
        void Init(AttributeType attType, float par, int lv, bool isPlayer, int hpGaugeType)
        {
            if(attType == AttributeType.NONE) return;

            ColorSet(colors[(int)attType-1]);

            targetPar = oldPar = par;
            UpdateBar(targetPar, isPlayer, hpGaugeType);
            level = lv;
            SetLevel(level);
            switch (hpGaugeType)
            {
                //Boss
                case 1:
                    LayoutElement le = fream.GetComponent<LayoutElement>();
                    if (null != le && !isFrameHalved)
                    {
                        le.preferredWidth *= 0.5f;
                        isFrameHalved = true;
                    }
                    break;
                case 3:
                    if (!isBoss)
                    {
                        // Enemyの場合
                        this.gameObject.SetActive(false);
                    }
                    break;
                case 0:
                    this.gameObject.SetActive(false);
                    break;
                default:
                    break;
            }
            isInitEnd = true;
        }

        /// <summary>
        /// Marks the bar as a boss bar and calls Update directly so Init runs now with the boss's
        /// values, then freezes Update. The object is activated before StartCoroutine because Unity
        /// does not run coroutines on inactive objects.
        /// </summary>
        public void BossInit(Enemy e, List<AttributeType> atts)
        {
            isBoss = true;
            enemy = e;
            battleObj = e;
            isInitEnd = false;
            Update();
            initStop = true;
            gameObject.SetActive(true);
            StartCoroutine(InitUpCheck(atts));
        }

        /// <summary>
        /// Fills the bar once per attribute, in that attribute's color. After every fill but the
        /// last it adds a life icon and empties the bar, so three attributes leave two icons and a
        /// full bar in the last color. An empty list just clears initStop.
        /// </summary>
        IEnumerator InitUpCheck(List<AttributeType> atts)
        {
            for(int i=0; i < atts.Count; i++)
            {
                AttributeType t = atts[i];
                yield return InitUp(t);

                if(i < atts.Count-1)
                {
                    BattleMainSceneController.GameController.battleUI.BossLifeIconCtr.AddIcon(t);
                    bar.fillAmount = 0f;
                }
            }
            initStop = false;
        }

        /// <summary>
        /// Each frame closes 70% of the remaining gap: 0, 0.7, 0.91, 0.973, and on toward 1.
        /// </summary>
        IEnumerator InitUp(AttributeType attType)
        {
            ColorSet(colors[(int)attType-1]);
            bar.fillAmount = 0f;
            while(bar.fillAmount < 1f)
            {
                bar.fillAmount = Mathf.Lerp(bar.fillAmount, 1f, 0.7f);
                yield return null;
            }
        }

        /// <summary>
        /// Waits until any running intro clears initStop, then forces Init with the enemy's current
        /// attribute and another refill, and removes one life icon.
        /// </summary>
        public void BossReInit()
        {
            StartCoroutine(BossReInitCheck());
        }

        DG.Tweening.Tweener blinkTweem;


        IEnumerator BossReInitCheck()
        {
            while(initStop)
            {
                yield return null;
            }

            isInitEnd = false;
            InitUpBarFlg = true;
            BattleMainSceneController.GameController.battleUI.BossLifeIconCtr.RemoveIcon();
        }

        //元に戻す処理
        void InitUpBar()
        {
            bar.fillAmount = Mathf.Lerp(bar.fillAmount, 1f, speed);
            if (bar.fillAmount >= 1f) InitUpBarFlg = false;
        }

        /// <summary>
        /// The border color goes to the frame outline and to whichever name outlines exist; both
        /// gauge layers take the gauge color, and the frame base is always black.
        /// </summary>
        void ColorSet(BarColorSet c)
        {
            fream.effectColor = c.Border;
            freamBase.color = Color.black;
            bar.color = c.Gauge;
            backBar.color = c.Gauge;
            if (null != nameTitleBorder) {
                nameTitleBorder.effectColor = c.Border;
            }

            if (null != nameBorder) {
                nameBorder.effectColor = c.Border;
            }
        }

        /// <summary>
        /// A non-boss bar whose ratio is 0 or less hides its parent object, but only while the
        /// frame is shown; the level icon is redrawn only when the level changes.
        /// </summary>
        void UpdateCheck(float par, int lv, bool isPlayer, int hpGaugeType)
        {
            if (par <= 0 && !isBoss && fream.gameObject.activeSelf)
            {
                transform.parent.gameObject.SetActive(false);
            }

            UpdateBar(par, isPlayer, hpGaugeType);

            if (lv != level)
            {
                level = lv;
                SetLevel(level);
            }
        }


        //レベル切り替え
        void SetLevel(int lv)
        {
            if (lv >= levelIcons.Length || lv < 0)
            {
                Debug.LogError("SetLevel Over Error Level=" + lv);
                return;
            }

            levelIcon.sprite = levelIcons[lv];
        }

        [System.Serializable]
        public class BarColorSet
        {
            public Color Border;
            public Color Gauge;
        }

        void UpdateBar(float par, bool isPlayer, int hpGaugeType)
        {
            // boss以外背景表示
            if (!fream.gameObject.activeSelf)
            {
                if (hpGaugeType == 1 || hpGaugeType == 2)
                {
                    fream.gameObject.SetActive(true);
                }
            }

            // A new ratio goes at once to the leading layer. A rise moves both back layers up and
            // turns the plus layer white; a fall moves the front bar down and turns it black.
            // Either way the trailing timer restarts.
            if (par != oldPar)
            {
                //増加のとき
                if (par > oldPar)
                {
                    backBar.fillAmount = par;
                    backPlusBar.fillAmount = par;
                    oldPar = par;

                    backPlusBar.color = plusWhite;

                }
                //減少の時
                else
                {
                    bar.fillAmount = par;
                    oldPar = par;
                    backPlusBar.color = plusBlack;
                }
                checkTimer = GameTime.BattleTime;
            }

            // The trailing layer catches up only after checkTime (1 s of battle time) has passed
            // since the last change. Each step keeps 90% of the gap to oldPar: from 0.5 toward 1.0
            // it goes 0.55, 0.595, and so on. After a rise the front bar trails upward; after a
            // fall the back layers trail downward.
            if (targetPar != oldPar)
            {
                if (GameTime.BattleTime - checkTimer < checkTime) return;
                //減少
                if (oldPar > targetPar)
                {
                    targetPar = Mathf.Lerp(oldPar, targetPar, speed);
                    bar.fillAmount = targetPar;
                }
                else
                {
                    targetPar = Mathf.Lerp(oldPar, targetPar, speed);

                    backBar.fillAmount = targetPar;
                    backPlusBar.fillAmount = targetPar;
                }
            }
            else checkTimer = GameTime.BattleTime;
        }

        [SerializeField]
        CanvasGroup blink;
    }
}
