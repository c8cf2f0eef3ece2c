/*
 * Drives the Conductor sound API from UI handlers. Start registers the BGM, SE and voice cue
 * sheets, but only when Initialize succeeds. The public methods start, stop, pause and resume BGM,
 * play voices with or without an end callback, and pass slider values to SoundConfig as category
 * volumes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Y3.Sound;
using Y3.Config;

public class CriSoundExample : MonoBehaviour
{
    private static System.Action<string> afx;

    // Use this for initialization
    void Start()
    {
        // サウンド機能の初期化
        if (Conductor.Initialize()) {
            Conductor.AddCueSheet("BGMcue.acb", null, "BGMcue");
            Conductor.AddCueSheet("SEcue.acb", null, "SEcue");
            Conductor.AddCueSheet("VOICEcue.acb", null, "VOICEcue");
        }
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void StartBGM1()
    {
        Conductor.PlayBGM("bgm_normal");
    }

    public void StartBGM2()
    {
        Conductor.PlayBGM("bgm_boss");
    }

    public void StartBGM3()
    {
        // The wait is 500 only when BGM is already playing, so a first track starts without it.
        int wait = Conductor.IsPlayingBGM() ? 500 : 0;
        Conductor.PlayBGM("bgm_wave3", wait);
    }
    public void StartBGM4()
    {
        // Same as StartBGM3, with a wait of 5000 when a track is already playing.
        int wait = Conductor.IsPlayingBGM() ? 5000 : 0;
            Conductor.PlayBGM("bgm_mankai", wait);
    }

    public void StopBGM()
    {
        Conductor.StopBGM();
    }

    public void StopBGMWithFade()
    {
        // フェードアウトする場合
        Conductor.StopBGM(1000);
    }

    public void PauseBGM()
    {
        Conductor.PauseBGM();
    }

    public void PauseBGMWithFade()
    {
        // フェードアウトする場合
        Conductor.PauseBGM(90);
    }

    public void ResumeBGM()
    {
        Conductor.ResumeBGM();
    }

    public void ResumeBGMWithFade()
    {
        // フェードインする場合
        Conductor.ResumeBGM(90);
    }


    /**
     * ボイス再生
    */
    public void PlayVoice1()
    {
        // 再生終了コールバックを指定
        Conductor.PlayVOICE("voice_01", delegate (string name) {
            // 再生終了時の通知ハンドラ
            Debug.LogFormat("{0} playend.", name);
        });
    }

    public void PlayVoice2()
    {
        // 停止、待機は無い場合
        Conductor.PlayVOICE("voice_02");
    }

    public void PlayVoice3()
    {
        StartCoroutine(DelayPlayVoice());
    }

    /// <summary>
    /// Plays voice_02, then voice_01 half a second later through a coroutine, without stopping the
    /// first.
    /// </summary>
    private IEnumerator DelayPlayVoice()
    {
        Conductor.PlayVOICE("voice_02");
        yield return new WaitForSeconds(0.5f);
        Conductor.PlayVOICE("voice_01");
    }

    public void StopVoiceAll()
    {
        Conductor.StopAllVOICE();
    }


    /// <summary>
    /// The slider value is passed through unchanged as the BGM category volume.
    /// </summary>
    public void OnBgmVolumeChange(float val)
    {
        SoundConfig.SetVolume( SoundConfig.Category.BGM, val);
    }

    public void OnVoiceVolumeChange(float val)
    {
        SoundConfig.SetVolume( SoundConfig.Category.VOICE, val);
    }
}
