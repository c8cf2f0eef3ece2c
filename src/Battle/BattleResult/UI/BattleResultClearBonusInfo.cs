/*
 * Shows the clear bonus through an Animator bool named "Show". Setup records whether the bonus
 * should appear. Play stores the callback, sets the bool and plays a sound effect.
 * OnShowAnimationFinish runs that stored callback. Skip jumps the animation to the end of its
 * state.
 */
using System;
using UnityEngine;
using DG.Tweening;
using Y3;
using BitmapFontRenderer;
using Y3.Sound;
using UnityEngine.UI;
using UniRx;
using DRAVILOR.Sound;

namespace Battle.BattleResult.UI
{
  public class BattleResultClearBonusInfo : MonoBehaviour
  {
    private bool show = false;

    public Animator anime = null;

    private Action cb = null;
    private bool isSkip = false;

    public void Setup(bool show)
    {
      this.show = show;
    }

    public void Play(Action cb)
    {
      // Once Skip has run, Play stores no callback, so OnShowAnimationFinish does nothing.
      if (this.isSkip) return;
      this.cb = cb;
      this.anime.SetBool("Show", this.show);
      Battle.BattleMain.BattleUtil.PlaySound(SEList.battle_se_075);
    }

    public void OnShowAnimationFinish()
    {
      if (cb != null) cb();
    }

    /// <summary>スキップ処理</summary>
    public void Skip()
    {
      this.isSkip = true;
      if (!this.show) return;

      this.anime.SetBool("Show", this.show);
      // Waits one frame so the Animator has entered the state set by the bool, then moves time to
      // that state's full length.
      UniRx.Observable
      .NextFrame()
      .Subscribe(_ => {
        var stateData = this.anime.GetCurrentAnimatorStateInfo(0);
        this.anime.SetTime(stateData.length);
      });
    }
  }
}
