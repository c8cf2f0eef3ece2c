/*
 * Shows pooled pop-up numbers and labels for damage, misses, guards, poison, healing and
 * experience on the main canvas. Initialize must run first: it loads the prefab and fills a stack
 * with ten instances. Get pops one, creating a new instance when the stack is empty. A public
 * method such as Damaged picks a color, text and label sprite and fires an animator trigger, then
 * ReturnToPool pushes the instance back after one second. Update draws the text whenever msg
 * differs from the last drawn value, as one digit per Text slot or as a single string.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Collections;
using Color = UnityEngine.Color;

namespace Battle.BattleMain
{
    /// <summary>
    ///　ダメージ表示を行っています
    /// </summary>
    [ExecuteInEditMode]
    public class DamageCounter : MonoBehaviour
    {
        /// <summary>
        /// Last value drawn; Update redraws only when msg differs from it.
        /// </summary>
        private string oldMsg;
        public string msg;
        [SerializeField]
        private int numberFontSize1 = 250;
        [SerializeField]
        private int numberFontSize2 = 200;
        [SerializeField]
        private Font numberFont;
        [SerializeField]
        private int dinamicFontSize = 64;
        [SerializeField]
        private Font dinamicFont;
        [SerializeField]
        private Image textImage;

        [Header("[味方が敵に攻撃した時(敵側に表示)]")]
        [SerializeField]
        private Color hitColor;
        [SerializeField]
        private Sprite criticalHit;
        [SerializeField]
        private Color criticalHitColor;
        [SerializeField]
        private Sprite weak;
        [SerializeField]
        private Color weakColor;
        [SerializeField]
        private Sprite miss;
        [SerializeField]
        private Color missColor;

        [SerializeField]
        [Header("[敵が味方に攻撃した時(味方側に表示)]")]
        private Color damageColor;
        [SerializeField]
        private Sprite criticalDamage;
        [SerializeField]
        private Color criticalDamageColor;
        [SerializeField]
        private Sprite guard;
        [SerializeField]
        private Color guardColor;

        [SerializeField]
        private Color poisonColor;


        [Header("[その他]")]
        [SerializeField]
        private Color healColor;
        [SerializeField]
        private Color expColor;

        /// <summary>
        /// Color for the next Update draw. Callers set it before changing msg and calling Update.
        /// </summary>
        private Color setColor = Color.white;

        /// <summary>
        /// One Text per digit slot, each shown or hidden through its parent object. A number longer
        /// than the list is cut to the list's length.
        /// </summary>
        [SerializeField]
        private List<Text> texts;
        [SerializeField]
        private Animator animator;

        private static Stack<DamageCounter> Pool { get; set; }
        private static DamageCounter Prefab { get; set; }

        public static void Initialize()
        {
            Prefab = ResourceController.ResourcesLoad<DamageCounter>("Prefabs/Battle/BattleMain/DamageCount");

            Pool = new Stack<DamageCounter>();
            for (int i = 0; i < 10; i++)
            {
                Create();
            }
        }

        /// <summary>
        /// Empties the stack and drops the prefab, but only when Initialize had loaded one;
        /// instances already created are not destroyed here.
        /// </summary>
        public static void Cleanup()
        {
            if (Prefab != null)
            {
                Pool.Clear();
                Prefab = null;
            }
        }

        /// <summary>
        /// Initialize must have run, since Pool is null before it. The returned instance stays off
        /// the stack until its ReturnToPool pushes it back.
        /// </summary>
        public static DamageCounter Get()
        {
            if (Pool.Count == 0)
            {
                Create();
            }

            return Pool.Pop();
        }

        void Update()
        {
            // Because the class runs in edit mode too, this also redraws when msg is edited in the
            // inspector. A string that parses as int, even one with a minus sign, takes the digit
            // path; anything else is drawn in the dynamic font.
            if (oldMsg != msg)
            {
                int n;
                // 数値の場合
                if (int.TryParse(msg, out n))
                {
                    SetNumText(n, setColor);
                }
                else
                {
                    SetText(msg, setColor);
                }
                oldMsg = msg;
            }
        }
        /// <summary>
        /// Zero damage shows a guard or miss label instead of a number and returns early, since
        /// those helpers schedule their own return to the pool. Otherwise msg is set first, so the
        /// helper's direct Update call sees a changed value and draws it in the color the helper
        /// has just set. A critical hit takes precedence over compatibility.
        /// </summary>
        public void Damaged(int value, AttackCompatibitityType compati, bool isCritical, bool isDamagePlayer)
        {
            // ダメージ0
            if(value == 0)
            {
                // プレイヤーがダメージを受けてダメージ0の場合はガード
                if (isDamagePlayer)
                {
                    Guard();
                }
                // プレイヤーがダメージを負わせて、ダメージ0の場合は空振り
                else
                {
                    Missed();
                }
                return;
            }

            msg = value.ToString();


            // クリティカル
            if(isCritical)
            {
                if (isDamagePlayer)
                {
                    CriticalDamage();
                }
                else
                {
                    CriticalHit();
                }
                
            }
            else
            {
                // プレイヤーがダメージを負わせられた
                if (isDamagePlayer)
                {
                    Damage();
                }
                // プレイヤーがダメージを負わせた
                else
                {
                    // GOOD compatibility shows the weak label, while NORMAL and BAD show a plain
                    // hit. Any other value sets no color or trigger, but the instance still
                    // returns to the pool.
                    switch (compati)
                    {
                        case AttackCompatibitityType.GOOD:
                            Weak();
                            break;
                        case AttackCompatibitityType.NORMAL:
                        case AttackCompatibitityType.BAD:
                            Hit();
                            break;
                    }

                }
            }

            StartCoroutine(ReturnToPool(1));
        }

        // クリティカルヒット
        private void CriticalHit()
        {
            // Update is called directly so the number is drawn this frame in the new color, not at
            // the next Update.
            setColor = criticalHitColor;
            Update();
            textImage.sprite = criticalHit;
            // The label's own Canvas overrides sorting with order 50, so it draws over canvases
            // with lower orders.
            textImage.GetComponent<Canvas>().overrideSorting = true;
            textImage.GetComponent<Canvas>().sortingOrder = 50;
            textImage.gameObject.SetActive(true);

            animator.SetTrigger("criticalHit");
        }

        // 効果抜群
        private void Weak()
        {
            setColor = weakColor;
            Update();
            textImage.sprite = weak;
            textImage.GetComponent<Canvas>().overrideSorting = true;
            textImage.GetComponent<Canvas>().sortingOrder = 50;
            textImage.gameObject.SetActive(true);

            animator.SetTrigger("weak");
        }

        // 通常ヒット
        private void Hit()
        {
            setColor = hitColor;
            Update();
            textImage.gameObject.SetActive(false);

            animator.SetTrigger("hit");
        }

        // 空振り
        private void Missed()
        {
            // Draws an empty string directly and leaves msg unchanged, so only the sprite label
            // shows.
            SetText(string.Empty, missColor);
            textImage.sprite = miss;
            textImage.GetComponent<Canvas>().overrideSorting = true;
            textImage.GetComponent<Canvas>().sortingOrder = 50;
            textImage.gameObject.SetActive(true);

            animator.SetTrigger("miss");
            StartCoroutine(ReturnToPool(1));
        }

        // クリティカルダメージ
        private void CriticalDamage()
        {
            setColor = criticalDamageColor;
            Update();
            textImage.sprite = criticalDamage;
            textImage.GetComponent<Canvas>().overrideSorting = true;
            textImage.GetComponent<Canvas>().sortingOrder = 50;
            textImage.gameObject.SetActive(true);

            animator.SetTrigger("criticalDamage");
        }
        
        // ダメージ
        private void Damage()
        {
            setColor = damageColor;
            Update();
            textImage.gameObject.SetActive(false);

            animator.SetTrigger("damage");
        }

        // ガード
        private void Guard()
        {
            SetText(string.Empty, guardColor);
            textImage.sprite = guard;
            textImage.GetComponent<Canvas>().overrideSorting = true;
            textImage.GetComponent<Canvas>().sortingOrder = 50;
            textImage.gameObject.SetActive(true);

            animator.SetTrigger("guard");
            StartCoroutine(ReturnToPool(1));
        }

        // 毒
        public void Poison(bool isDamagePlayer)
        {
            if (isDamagePlayer)
            {
                SetText(string.Empty, damageColor);
            }
            else
            {
                SetText(string.Empty, hitColor);

            }
            textImage.gameObject.SetActive(false);

            animator.SetTrigger("poison");
            StartCoroutine(ReturnToPool(1));
        }

        // 回復
        public void Healed(int value)
        {
            Debug.Log("Healed:" + value);
            setColor = healColor;
            msg = value.ToString();
            Update();

            animator.SetTrigger("heal");
            StartCoroutine(ReturnToPool(1));
        }

        // 経験値
        public void GotExp(int value)
        {
            setColor = expColor;
            msg = value.ToString();
            Update();

            animator.SetTrigger("experience");
            StartCoroutine(ReturnToPool(1));
        }

        /// <summary>
        /// Example: 1234 with six Text slots shows '1' at numberFontSize1 (250 by default) and 2, 3
        /// and 4 at numberFontSize2 (200), and hides slots 4 and 5. A font is reassigned only when
        /// it differs.
        /// </summary>
        private void SetNumText(int num, Color color)
        {
            var str = num.ToString();
            for (int i = 0; i < texts.Count; i++)
            {
                // 表示するもの
                if (i < str.Length)
                {
                    var mess = str[i];

                    if (i > texts.Count)
                    {
                        Debug.LogWarning("Over");
                        break;
                    }

                    texts[i].transform.parent.gameObject.SetActive(true);

                    if (texts[i].font != numberFont)
                    {
                        texts[i].font = numberFont;
                    }

                    if(i == 0)
                    {
                        texts[i].fontSize = numberFontSize1;
                    }else
                    {
                        texts[i].fontSize = numberFontSize2;
                    }

                    texts[i].color = color;
                    texts[i].text = mess.ToString();
                }
                // 表示しないもの
                else
                {
                    texts[i].transform.parent.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Puts the whole string into the first slot in the dynamic font and hides every other
        /// slot.
        /// </summary>
        private void SetText(string str, Color color)
        {
            for (int i = 0; i < texts.Count; i++)
            {
                // 表示するもの
                if (i == 0)
                {
                    texts[i].transform.parent.gameObject.SetActive(true);

                    if (texts[i].font != dinamicFont)
                    {
                        texts[i].font = dinamicFont;
                    }

                    texts[i].fontSize = dinamicFontSize;

                    texts[i].color = color;
                    texts[i].text = str;
                }
                // 表示しないもの
                else
                {
                    texts[i].transform.parent.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Both msg and oldMsg are cleared, so the next use redraws even when it shows the same
        /// value as before.
        /// </summary>
        private IEnumerator ReturnToPool(float delay)
        {
            yield return new WaitForSeconds(delay);

            msg = oldMsg = string.Empty;

            textImage.gameObject.SetActive(false);
            Pool.Push(this);
        }

        /// <summary>
        /// A new instance goes under the main canvas at unit scale and straight onto the stack.
        /// </summary>
        private static void Create()
        {
            var obj = Instantiate(Prefab);
            obj.transform.SetParent(BattleUtil.GetMainCanvas().transform);
            obj.transform.localScale = Vector3.one;

            Pool.Push(obj);
        }
    }
}
