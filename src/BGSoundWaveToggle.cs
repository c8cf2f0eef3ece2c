/*
 * Drives a sprite's Animator and a material keyword for background effects. Damage calls fire one
 * of three shake triggers, while sound-wave and quake calls set a state that makes later shakes be
 * ignored until OnIdle restores Idling.
 */
using UnityEngine;

public class BGSoundWaveToggle : MonoBehaviour
{
  private enum State { Idling, Shake, SoundWave, Quake }

  private Animator anim;
  private Material spriteMaterial;
  private State state;

  private void Start()
  {
    // コンポーネント取得
    this.anim = GetComponent<Animator>();
    this.spriteMaterial = GetComponent<SpriteRenderer>().material;
  }

  // 待機状態開始
  private void OnIdle()
  {
    this.state = State.Idling;
    // Within this class, this is the only place the sound-wave material keyword is turned off.
    spriteMaterial.DisableKeyword("_SOUNDWAVE_ON");
  }

  public void OnDamageL()
  {
    Shake("IsShakeL");
  }

  public void OnDamageM()
  {
    Shake("IsShakeM");
  }

  public void OnDamageS()
  {
    Shake("IsShakeS");
  }

  public void OnSoundWave()
  {
    state = State.SoundWave;
    spriteMaterial.EnableKeyword("_SOUNDWAVE_ON");
    anim.SetTrigger("IsSoundWave");
  }

  public void OnQuake()
  {
    state = State.Quake;
    anim.SetTrigger("IsQuake");
  }

  private void Shake(string paramName)
  {
    if (state == State.SoundWave || state == State.Quake) return;
    state = State.Shake;
    anim.SetTrigger(paramName);
  }
}
