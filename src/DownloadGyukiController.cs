/*
 * Runs a small feeding game for a UI character: it walks toward the touched point, and when its
 * trigger hits something it steps beside that object, chews three times and counts the meal. Every
 * overDoseCount meals it levels up, which slows it, raises the meals needed next time, swells its
 * cheeks and stomach and spawns an effect. Update switches between chasing and chewing on the ate
 * flag, which OnTriggerEnter2D sets and the chewing branch clears.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Y3.Sound;
using DRAVILOR.Sound;

public class DownloadGyukiController : MonoBehaviour
{
    const int CHEWING_LIMIT = 3;

    [SerializeField]
    private int levelupStep = 3; // 最初に設定された値に対してどのくらいの増分を加えるかを表す値(経験値なので基本的に最初に設定した値の倍)
    private float expandLimit = 1; // この値で画像が最大限に膨らんだと判定する

    [HideInInspector]
    public int overDoseCount;

    [SerializeField]
    private GameObject cheakObj_L;

    [SerializeField]
    private GameObject cheakObj_R;

    [SerializeField]
    private GameObject stomachObj;

    private float expandValue;

    private Animator gyukiAnicon;

    private Vector2 targetPos; // 目標座標

    private ushort eatCount;
    private ushort level;

    private bool ate;       // すでに食べたかどうか
    private int chewingCount;   // 食べきったかどうか（咀嚼しているかどうか）

    private float timeElapsed = 0;

    [SerializeField]
    private GameObject levelupEffect;

    void Start()
    {
        gyukiAnicon = GetComponent<Animator>();
        Initialize();
    }

    public void Initialize()
    {
        cheakObj_R.transform.localScale = new Vector2(0.6f, 0.6f);
        cheakObj_L.transform.localScale = new Vector2(0.6f, 0.6f);
        stomachObj.transform.localScale = new Vector2(1f, 0.6f);
        targetPos = GetComponent<RectTransform>().position;

        eatCount = 0;
        level = 1;

        // expandValue is derived from this count only here, so later increases in LevelUp do not
        // change the growth step.
        overDoseCount = CHEWING_LIMIT;
        ExpandValueReload();
    }

    private void ExpandValueReload()
    {
        // With overDoseCount at 3 this is about 0.133 per level-up, so cheeks starting at 0.6 near
        // 1 after about three level-ups.
        expandValue = 0.4f / overDoseCount;
    }

    public void GyukiEatAction()
    {
        Conductor.PlaySE(SEList.system_se_056);
        gyukiAnicon.SetTrigger("eat");
    }

    private void ExpandGyuki()
    {
        float y = cheakObj_L.transform.localScale.y;
        if (y < expandLimit) // まだ膨らむ
        {
            AddScale(cheakObj_L, expandValue, expandValue);
            AddScale(cheakObj_R, expandValue, expandValue);
            AddScale(stomachObj, 0, expandValue);
        }

        // Once the cheek y scale reaches expandLimit, all three parts are snapped to exactly 1,
        // hiding any overshoot from the fixed step.
        if (cheakObj_L.transform.localScale.y >= expandLimit) // 膨らみきった
        {
            cheakObj_R.transform.localScale = new Vector2(1f, 1f);
            cheakObj_L.transform.localScale = new Vector2(1f, 1f);
            stomachObj.transform.localScale = new Vector2(1f, 1f);
        }

    }

    private void AddScale(GameObject expandObj, float addValue_x, float addValue_y)
    {
        float x, y;
        x = expandObj.transform.localScale.x;
        y = expandObj.transform.localScale.y;
        expandObj.transform.localScale = new Vector2(x + addValue_x, y + addValue_y);
    }

    // Update is called once per frame
    void Update()
    {
        timeElapsed += Time.deltaTime;

        if (ate)    // 1回ちゃんと食べたかどうかを哀愁する
        {
            Vector2 currentPos = GetComponent<RectTransform>().position;
            GetComponent<RectTransform>().position = Vector2.MoveTowards(currentPos, targetPos, 1.5f * Time.deltaTime);

            gyukiAnicon.SetBool("move", true); // 咀嚼するのを分かりやすく入れるため

            if (timeElapsed > 0.5f) // 一定間隔で咀嚼を再生する
            {
                timeElapsed = 0;
                chewingCount += 1;
                GyukiEatAction();
            }
            // chewingCount starts at 1, so two more chews at 0.5-second intervals reach the limit
            // of 3, about one second after contact; Stop then pins targetPos to the current spot.
            if (chewingCount >= CHEWING_LIMIT)
            {
                Stop();
                ate = false; // 1回ぶんの処理終了
            }

        }

        else // 食事対象を追いかけるシーン
        {
            Move();
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (ate)  // すでに食べてるので判定を無視する
        {
            return;
        }

        GyukiEatAction();
        ate = true;

        timeElapsed = 0;
        chewingCount = 1; // 食べてすぐに口閉じてるのはさすがにな…

        Vector3 localScale = GetComponent<RectTransform>().localScale;
        Vector2 currentPos = GetComponent<RectTransform>().position;
        Vector2 targetedPos = collision.transform.position;

        float colliderOffset = collision.GetComponent<BoxCollider2D>().size.x;

        // The target is one collider width past the character's own x, on the side where the hit
        // object lies: with the object to the right and a width of 0.5, targetPos.x becomes x +
        // 0.5. The y of targetPos is kept.
        targetPos.x = (transform.position.x) + colliderOffset * ((targetedPos - currentPos).x > 0 ? 1 : -1);

        // The x scale is made negative when the target lies to the right and positive otherwise,
        // flipping the sprite to face it.
        localScale.x = (targetPos - currentPos).x > 0 ? -Mathf.Abs(localScale.x) : +Mathf.Abs(localScale.x);
        GetComponent<RectTransform>().localScale = localScale;

        eatCount++;
        // With the defaults the first level-up comes after 3 meals, the next after 6, then 9,
        // since levelupStep is added each time and eatCount restarts at 0.
        if (eatCount >= overDoseCount)
        {
            LevelUp();
        }
    }

    private float CalcSpeed()
    {
        // Speed falls as level rises and tends toward 0.5: level 1 gives 2.0, level 2 gives 1.25,
        // level 3 gives 1.0.
        return 1.5f / level + 0.5f;
    }

    private void LevelUp()
    {
        level++;
        overDoseCount += levelupStep;
        eatCount = 0;

        ExpandGyuki();

        Instantiate(levelupEffect, transform.position, Quaternion.identity);
    }

    private void Move()
    {
        Vector2 currentPos = GetComponent<RectTransform>().position;
        Camera cam = Camera.main;
        // With a camera looking along +z, adding forward * 10 sets the screen point's z to 10, the
        // distance ScreenToWorldPoint uses to place the point in the world.
        Vector2 mousPos = cam.ScreenToWorldPoint(Input.mousePosition + cam.transform.forward * 10);

        // 向きをtouchpositionに合わせる
        if (Input.touchCount > 0)
        {
            targetPos = mousPos;

            Vector3 localScale = GetComponent<RectTransform>().localScale;
            localScale.x = (targetPos - currentPos).x > 0 ? -Mathf.Abs(localScale.x) : +Mathf.Abs(localScale.x);
            GetComponent<RectTransform>().localScale = localScale;
        }

        var moveSpeed = CalcSpeed();
        // Without a touch the previous target is kept, so the character finishes walking to the
        // last touched point, or stays put after Stop, and then idles.
        if ((targetPos - currentPos).magnitude > 0)
        {
            GetComponent<RectTransform>().position = 
                Vector2.MoveTowards(currentPos, targetPos, moveSpeed * Time.deltaTime);
            gyukiAnicon.SetBool("move", true);
        }
        else
        {
            gyukiAnicon.SetBool("move", false);
        }
    }

    public void Stop()
    {
        targetPos = (Vector2)GetComponent<RectTransform>().position;
        gyukiAnicon.SetBool("move", false);
        ate = false;
    }

    public bool isEating { get { return ate; } }
}
