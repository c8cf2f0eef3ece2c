// Stand-in for CRI ADX2 (CriWare's sound library for Unity): cue sheets, category volumes, ExPlayers, the
// output analyzer and the sequencer callback. Nothing is heard. A player keeps its cue, volume, loop and
// pause state; a started cue plays for its length and then reaches PlayEnd (a cue that no added cue sheet
// lists lasts 0 seconds, so it ends on the next frame).
// The stand-in's .acb file is text, one cue a line: "name seconds". A cue sheet whose file is missing is
// still added, with no cues.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

public static class CriAtom
{
    static readonly Dictionary<string, CriAtomExAcb> sheets = new Dictionary<string, CriAtomExAcb>();
    static readonly Dictionary<string, float> categoryVolumes = new Dictionary<string, float>();

    // A relative path lies under the streaming assets folder, as on the device.
    public static CriAtomExAcb AddCueSheet(string name, string acbFile, string awbFile, CriFsBinder binder = null)
    {
        var path = string.IsNullOrEmpty(acbFile) ? null : Path.Combine(Application.streamingAssetsPath, acbFile);
        var acb = new CriAtomExAcb();
        if (path != null && File.Exists(path))
            foreach (var line in File.ReadAllLines(path))
            {
                var parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 2 && float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds))
                    acb.cues[parts[0]] = seconds;
            }
        return sheets[name] = acb;
    }

    public static void RemoveCueSheet(string name) => sheets.Remove(name);

    public static CriAtomExAcb GetAcb(string name) => sheets.TryGetValue(name, out var acb) ? acb : null;

    // The length of a cue in the added cue sheets, 0 when none lists it.
    internal static float CueLength(CriAtomExAcb acb, string cue)
    {
        foreach (var a in acb != null ? new[] { acb } : sheets.Values.ToArray())
            if (a.cues.TryGetValue(cue ?? "", out var seconds)) return seconds;
        return 0f;
    }

    public static void SetCategoryVolume(string name, float volume) => categoryVolumes[name] = volume;

    // A category that was never set plays at full volume.
    public static float GetCategoryVolume(string name) => categoryVolumes.TryGetValue(name, out var v) ? v : 1f;
}

public static class CriAtomEx
{
    public enum Parameter { Volume }
    public enum ResumeMode { PausedPlayback }
    public struct CueInfo { public string name; }
}

public class CriAtomExAcb
{
    internal readonly Dictionary<string, float> cues = new Dictionary<string, float>();

    public CriAtomEx.CueInfo[] GetCueInfoList() => cues.Keys.Select(n => new CriAtomEx.CueInfo { name = n }).ToArray();
}

public class CriFsBinder { }

public class CriAtomExPlayer
{
    public enum Status { Stop, Playing, PlayEnd }

    CriAtomExAcb acb;
    string cue;
    Status status = Status.Stop;
    bool loop, paused;
    float volume = 1f, length, played, since;
    int startFrame;

    public void SetCue(CriAtomExAcb acb, string name) { this.acb = acb; cue = name; }
    public void SetVolume(float volume) => this.volume = volume;
    public float GetParameterFloat32(CriAtomEx.Parameter id) => volume;
    public void Loop(bool loop) => this.loop = loop;
    public void SetFadeInTime(int ms) { }
    public void SetFadeOutTime(int ms) { }
    public void SetRandomSeed(uint seed) { }
    public void AttachFader() { }
    public void UpdateAll() { }

    public void Start()
    {
        length = CriAtom.CueLength(acb, cue);
        status = Status.Playing;
        paused = false;
        played = 0f;
        since = Time.unscaledTime;
        startFrame = Time.frameCount;
    }

    public void Stop() { status = Status.Stop; paused = false; }

    public void Pause()
    {
        if (!paused) played += Time.unscaledTime - since;
        paused = true;
    }

    public void Resume(CriAtomEx.ResumeMode mode)
    {
        if (paused) since = Time.unscaledTime;
        paused = false;
    }

    public bool IsPaused() => paused;

    // A cue that is not looping and not paused ends once its length has been played, at the earliest on
    // the frame after it started.
    public Status GetStatus()
    {
        if (status == Status.Playing && !loop && !paused && Time.frameCount > startFrame
            && played + Time.unscaledTime - since >= length)
            status = Status.PlayEnd;
        return status;
    }
}

// Measures a player's output; nothing sounds here, so there is nothing to measure.
public class CriAtomExPlayerOutputAnalyzer
{
    public enum Type { SpectrumAnalyzer }

    CriAtomExPlayer player;

    public CriAtomExPlayerOutputAnalyzer(Type[] types) { }

    public void AttachExPlayer(CriAtomExPlayer player) => this.player = player;

    // The output's loudness on a channel: silence, since nothing sounds.
    public float GetRms(int channel) => 0f;
}

// Sequence events would come from playing cues; none play, so the callback is kept and never called.
public static class CriAtomExSequencer
{
    public delegate void EventCbFunc(string eventParamsString);

    static EventCbFunc callback;

    public static void SetEventCallback(EventCbFunc func, string separator) => callback = func;
}
