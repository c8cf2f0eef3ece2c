/*
 * Makes a sprite blink between two colours, blinks faster while an enemy is inside, and plays a
 * warning sound on entry without overlapping it.
 */
using UnityEngine;
using Y3;

public class DangerZoneController : MonoBehaviour
{
  [SerializeField]
  private Color startColor = Color.white;
  [SerializeField]
  private Color targetColor = Color.gray;
  [SerializeField]
  private float standardDuration = 1.5f;
  [SerializeField]
  private float warningDuration = 0.3f;

  private SpriteRenderer sr;
  private float blinkValue;
  private float blinkSpeed;
  private float standardBlinkSpeed;
  private float warningBlinkSpeed;
  private bool warningSound;

  private void Start()
  {
    // コンポーネント取得
    sr = GetComponent<SpriteRenderer>();
    // 点滅速度計算
    standardBlinkSpeed = 1.0f / this.standardDuration;
    // Speed is half-cycles per second: 1.5 s gives about 0.67, so one fade from the start colour
    // to the target colour takes 1.5 s.
    warningBlinkSpeed = 1.0f / this.warningDuration;

    this.blinkSpeed = this.standardBlinkSpeed;
  }

  private void Update()
  {
    // 点滅
    blinkValue += blinkSpeed * Time.deltaTime;
    // blinkValue keeps growing and is never reset, so a change of speed keeps the current phase
    // instead of making the colour jump.
    sr.color = Color.Lerp(startColor, targetColor, Mathf.PingPong(blinkValue, 1.0f));
  }

  // 敵侵入
  public void OnEnemyEnter()
  {
    // ブリンクを速くする
    this.blinkSpeed = warningBlinkSpeed;
    // The flag stays set until the callback passed to PlaySound clears it, so repeated entries in
    // the meantime do not start another copy of the sound.
    if (!this.warningSound) {
      this.warningSound = true;
      Battle.BattleMain.BattleUtil.PlaySound(DRAVILOR.Sound.SEList.battle_se_074, (string obj) =>
      {
        this.warningSound = false;
      });
    }
  }

  // 敵退出
  public void OnEnemyExit()
  {
    // ブリンクを元に戻す
    this.blinkSpeed = standardBlinkSpeed;
  }
}
