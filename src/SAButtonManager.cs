/*
 * Drives one special-ability button. Initialize sets its icon, rarity background, attribute frame
 * and cost pieces; the public On methods then move it between Idle, Ready, CoolDown and
 * WaitRespawn, clearing all Animator triggers before setting the one for the new state. A Ready
 * button can be dragged upward. Reaching a local y of 100, either while dragging or during the
 * inertia after release, sends one skill-use message, and DragEndAnim then eases the handle back
 * and re-enables dragging.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Y3;
using Y3.Sound;
using System.Collections;
using System.Linq;
using Y3.Data;
using Battle.BattleMain;
using DRAVILOR.Sound;

/// <summary>
/// SAボタン管理
/// </summary>
public class SAButtonManager : MonoBehaviour
{
  public enum State
  {
    Idle,
    Ready,
    CoolDown,
    WaitRespawn,
  }

  [System.Serializable]
  public class BgTexture
  {
    public CardRarity rarity;
    public Texture texture;
  }

  /// <summary>
  /// ボタンの前景色化
  /// </summary>
  [SerializeField]
  private RawImage charaImage;

  [SerializeField]
  private Image frameImage;

  [SerializeField]
  private Sprite[] frameSprites;

  [SerializeField]
  private BgTexture[] bgTextures;

  [SerializeField]
  private GameObject[] SAConsumedPieces;

  [SerializeField]
  private Image coolTimeImage;

  [SerializeField]
  private Image respawnTimeImage;

  [SerializeField]
  private Text integerRespawnTime;

  [SerializeField]
  private Text decimalRespawnTime;
  
  [SerializeField]
  private GameObject dragObj;

  private readonly int minSAAmount = 1;
  private readonly int maxSAAmount = 5;

  /// <summary>
  /// Scales both timer fills, so a full timer shows this value rather than 1.
  /// </summary>
  private readonly float normalizationFactor = 0.70555556f;

  private State state;
  private Animator anim;

  public State GetState()
  {
    return state;
  }

  private Animator Anim {
    get {
      return anim = anim != null ? anim : GetComponent<Animator>();
    }
  }

  /// <summary>
  /// Until Initialize runs, every state method except OnResetTrigger returns early.
  /// </summary>
  private bool initialized;

  /// <summary>
  /// 初期化
  /// </summary>
  public void Initialize(Sprite charaSprite, CardRarity rarity, Battle.BattleMain.AttributeType attributeType, float SAAmount)
  {
    state = State.Idle;
    
    // キャラアイコン
    SetCharaImage(charaSprite);

    // 背景
    SetBgTexture(rarity);

    // 属性
    SetAttributeImage(attributeType);

    // タップ時に消化するSA受け枠画像
    ShowConsumedPieces((int)SAAmount);

    initialized = true;
  }

  #region - - - - - Public - - - - -
  /// <summary>
  /// 待機状態
  /// </summary>
  public void OnIdle()
  {
    if (!initialized) return;
    if (state == State.Idle) return;

    // Clearing all triggers first stops a trigger left pending from an earlier state from firing
    // after this one.
    OnResetTrigger();
    state = State.Idle;
    Anim.SetTrigger("idles");
  }

  /// <summary>
  /// 使用可能
  /// </summary>
  public void OnReady()
  {
    if (!initialized) return;
    if (state == State.Ready) return;
    
    OnResetTrigger();
    state = State.Ready;
    // State is already Ready at this point, so during the result phase the button counts as Ready
    // but plays no animation or sound.
    if (BattleMainSceneController.GameController.IsResult()) return;
    Anim.SetTrigger("isReady");

    BattleUtil.PlaySoundRx(SEList.battle_se_034);
  }

  /// <summary>
  /// Animatorをリセット
  /// </summary>
  public void OnResetTrigger()
  {
    Anim.ResetTrigger("idles");
    Anim.ResetTrigger("isReady");
    Anim.ResetTrigger("coolsDown");
    Anim.ResetTrigger("died");
  }

  /// <summary>
  /// クールダウン中
  /// </summary>
  /// <param name="coolTime"></param>
  public void OnCoolDown(float coolTimeLeft, float coolTime)
  {
    if (!initialized) return;
    // The trigger fires only on entering CoolDown; later calls in the same state just refresh the
    // fill.
    if (state != State.CoolDown)
    {
      state = State.CoolDown;
      OnResetTrigger();
      Anim.SetTrigger("coolsDown");
    }
    UpdateCoolTimeDisplay(coolTimeLeft, coolTime);
  }

  /// <summary>
  /// リスポーン待ち中
  /// </summary>
  /// <param name="respawnTimeLeft"></param>
  /// <param name="respawnTime"></param>
  public void OnWaitRespawn(float respawnTimeLeft, float respawnTime)
  {
    if (!initialized) return;
    if (state != State.WaitRespawn)
    {
      state = State.WaitRespawn;
      OnResetTrigger();
      Anim.SetTrigger("died");
    }
    UpdateRespawnTimeDisplay(respawnTimeLeft, respawnTime);
  }
  #endregion

  #region - - - - - Private - - - - -                     
  private void SetCharaImage(Sprite sprite)
  {
    charaImage.texture = sprite.texture;
  }

  private void SetBgTexture(CardRarity rarity)
  {
    // A rarity with no matching entry keeps the current material; otherwise a copy is made, so
    // setting the background does not change the shared material of other buttons.
    var bgTexture = bgTextures.FirstOrDefault(bt => bt.rarity == rarity);
    if (bgTexture == null) return;
    
    var mat = Instantiate(charaImage.material);
    mat.SetTexture("_BackgroundTex", bgTexture.texture);
    charaImage.material = mat;
  }

  private void SetAttributeImage(Battle.BattleMain.AttributeType attributeType)
  {
    Sprite sprite = null;

    // Any other attribute leaves the frame sprite null.
    switch (attributeType)
    {
      case Battle.BattleMain.AttributeType.RED:
        sprite = frameSprites[0];
        break;
      case Battle.BattleMain.AttributeType.BLUE:
        sprite = frameSprites[1];
        break;
      case Battle.BattleMain.AttributeType.GREEN:
        sprite = frameSprites[2];
        break;
      case Battle.BattleMain.AttributeType.YELLOW:
        sprite = frameSprites[3];
        break;
      case Battle.BattleMain.AttributeType.PURPLE:
        sprite = frameSprites[4];
        break;
    }
    frameImage.sprite = sprite;
  }

  private void ShowConsumedPieces(int SAAmount){
    for (int i = 0; i < this.SAConsumedPieces.Length; i++) {
      this.SAConsumedPieces [i].SetActive (false);
    }
    // Example: 7 clamps to 5 and shows piece 4, and 0 clamps to 1 and shows piece 0. All pieces
    // are hidden first, so exactly one shows, and the array needs at least five entries.
    SAAmount = Mathf.Clamp(SAAmount, minSAAmount, maxSAAmount);
    SAConsumedPieces[SAAmount - 1].SetActive (true);
  }

  /// <summary>
  /// クールダウン表示更新
  /// </summary>
  private void UpdateCoolTimeDisplay(float coolTimeLeft, float coolTime)
  {
    // The fill grows as the cooldown runs out: 3 s left of 12 gives 0.75 times the factor.
    coolTimeImage.fillAmount = (1.0f - coolTimeLeft / coolTime) * normalizationFactor;
  }

  /// <summary>
  /// リスポーン待ち時間表示更新
  /// </summary>
  private void UpdateRespawnTimeDisplay(float respawnTimeLeft, float respawnTime)
  {
    // The respawn fill shrinks instead, from the full factor down to 0.
    respawnTimeImage.fillAmount = (respawnTimeLeft / respawnTime) * normalizationFactor;

    SetRespawnTimeLeft(respawnTimeLeft);
  }

  private void SetRespawnTimeLeft(float respawnTimeLeft)
  {
    integerRespawnTime.text = string.Format("{0:00}", Mathf.Floor(respawnTimeLeft));
    // 3.456 s shows as "03" and ".45"; the fraction is floored, not rounded.
    decimalRespawnTime.text = string.Format(".{0:00}", Mathf.Floor((respawnTimeLeft % 1f) * 100f));
  }

  private Vector3 defaultPos = Vector3.zero;
  
  private Transform objTran;
  private Vector2 localPos;
  private float dragStartPosY;
  private float prevDragPosY;
  private Camera uiCamera;
  private float inertiaVal;
  private bool dragEnable = true;
  private bool isSkill = false;
  private bool isDrag = false;

  public void OnDragStart (BaseEventData data)
  {
    if (!dragEnable) return;
    if (GameTime.IsStopped) return;
    if (state != SAButtonManager.State.Ready) return;
    if (BattleMainSceneController.GameController.IsCleared()) return;
    
    isSkill = false;
    isDrag = true;

    objTran = dragObj.transform;

    // The Canvas is expected five parents up; its camera is used for every screen-to-local
    // conversion during this drag.
    var parentTran = this.transform.parent.parent.parent.parent.parent;
    uiCamera = parentTran.GetComponent<Canvas> ().worldCamera;

    defaultPos = objTran.localPosition;

    Vector2 pos = Vector2.zero;
    RectTransformUtility.ScreenPointToLocalPointInRectangle (GetComponent<RectTransform> (), Input.mousePosition, uiCamera, out pos);
    dragStartPosY = pos.y;
  }

  public void OnDrag (BaseEventData data)
  {
    if (!isDrag) return;
    if (GameTime.IsStopped || BattleMainSceneController.GameController.IsCleared()) {
      StartCoroutine(this.DragEndAnim ());
    }

    Vector2 pos = Vector2.zero;
    RectTransformUtility.ScreenPointToLocalPointInRectangle (GetComponent<RectTransform> (), Input.mousePosition, uiCamera, out pos);

    // The offset is clamped to -200..0, so the handle only moves up, by at most 200 units:
    // starting at y 10 and pointing at 90 gives -80 and raises the handle by 80.
    float offsetVal = dragStartPosY - pos.y;
    if (offsetVal > 0) {
      offsetVal = 0;
    }
    if (offsetVal < -200) {
      offsetVal = -200;
    }

    objTran.localPosition = defaultPos + new Vector3 (0, -offsetVal, 0);
    prevDragPosY = pos.y;
  }

  public void OnDragEnd (BaseEventData data)
  {
    Vector2 pos = Vector2.zero;
    RectTransformUtility.ScreenPointToLocalPointInRectangle (GetComponent<RectTransform> (), Input.mousePosition, uiCamera, out pos);

    // Speed comes from the last frame's movement; taking the absolute value means a release always
    // throws the handle upward, so 6 units in 0.016 s gives 37.5.
    inertiaVal = ((pos.y - prevDragPosY) / Time.deltaTime) * 0.1f;
    inertiaVal = Mathf.Abs (inertiaVal);
    // 慣性の初速が速すぎるので、0.1倍する

    if (!isDrag || GameTime.IsStopped || BattleMainSceneController.GameController.IsCleared()) {
      isDrag = false;
      StartCoroutine(this.DragEndAnim ());
      return;
    }

    // A local y of 100 or more is the skill threshold; isSkill records that the message was sent,
    // so InertiaAnim does not send it again.
    if (objTran.localPosition.y >= 100) {
      MessageDispatcher.SendMessage(null, BattleMainSceneController.GameController, TelegramType.GameControllerSkillUse, null, 0);
      isDrag = false;
      isSkill = true;
    }
    isDrag = false;
    StartCoroutine(this.InertiaAnim ());
  }

  private IEnumerator InertiaAnim()
  {
    // Each frame the speed drops by 1000 per second and is set to zero at 10 or less: 37.5 at
    // 0.016 s per frame becomes 21.5, then 5.5, which ends the loop.
    while (Mathf.Abs(inertiaVal) > 1.0f) {
      var dir = new Vector3 (0, inertiaVal, 0);
      var pos = objTran.localPosition + (dir * Time.deltaTime);
      Debug.Log (pos);
      if (pos.y < 0) {
        pos.y = 0;
      }
      if (pos.y > 200f) {
        pos.y = 200f;
      }
      objTran.localPosition = pos;

      if (objTran.localPosition.y >= 100 && isSkill == false) {
        MessageDispatcher.SendMessage(null, BattleMainSceneController.GameController, TelegramType.GameControllerSkillUse, null, 0);
        isDrag = false;
        isSkill = true;
      }

      var mag = dir.magnitude - (1000 * Time.deltaTime);
      if (mag <= 10) {
        inertiaVal = 0;
      }
      else {
        var mp = (dir.normalized * mag);
        inertiaVal = mp.y;
      }
      
      yield return null;
    }

    StartCoroutine (this.DragEndAnim ());
  }

  private IEnumerator DragEndAnim()
  {
    // Dragging stays blocked for the whole return, including the 0.2 s pause, so a new drag cannot
    // grab the handle mid-animation.
    this.dragEnable = false;

    yield return new WaitForSeconds(0.2f);
    
    // objTran is set only by OnDragStart, so a return started without a drag just re-enables
    // dragging.
    if (objTran == null) {
      this.dragEnable = true;
      yield break;
    }

    // Each 0.025 s step removes a tenth of the offset, but at least 5 units. From 100 above the
    // rest position it moves 10, 9, 8.1 and so on, then 5 per step once the offset is under 50,
    // and snaps to defaultPos within 5.
    while (Mathf.Abs(objTran.localPosition.y - defaultPos.y) >= 5f) {

      var diff = objTran.localPosition - defaultPos;
      var d = diff / 10f;
      if (d.y < 5f) {
        d.y = 5f;
      }
      objTran.localPosition = objTran.localPosition - d;

      yield return new WaitForSeconds(0.025f);
    }
    objTran.localPosition = defaultPos;
    this.dragEnable = true;
  }

  #endregion
}
