// Stand-in for Unity's AudioSource and AudioClip. Nothing is heard: a source keeps its clip, volume and
// loop setting, and plays for the clip's length on the game clock (a blank clip is 0 long), looping for
// ever if it loops.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public AudioClip() { }
        [field: SerializeField] public float length { get; set; }
        [field: SerializeField] public int channels { get; set; } = 2;
        public bool UnloadAudioData() => true;
    }

    public sealed class AudioSource : Behaviour
    {
        float startedAt, pausedAt = -1;
        bool playing;

        [SerializeField] AudioClip m_audioClip;
        public AudioClip clip { get => m_audioClip; set => m_audioClip = value; }
        [SerializeField] float m_Volume = 1f;
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        [field: SerializeField] public bool loop { get; set; }

        float Elapsed => (pausedAt >= 0 ? pausedAt : Time.time) - startedAt;
        public bool isPlaying => playing && pausedAt < 0 && clip != null && (loop || Elapsed < clip.length);
        public float time => clip == null || clip.length <= 0 ? 0 : loop ? Elapsed % clip.length : Mathf.Min(Elapsed, clip.length);

        public void Play() { playing = true; startedAt = Time.time; pausedAt = -1; }
        public void Stop() { playing = false; pausedAt = -1; }
        public void Pause() { if (playing && pausedAt < 0) pausedAt = Time.time; }
        public void UnPause() { if (pausedAt >= 0) { startedAt += Time.time - pausedAt; pausedAt = -1; } }

        // Silence: the samples are all zero.
        public void GetOutputData(float[] samples, int channel) => System.Array.Clear(samples, 0, samples.Length);
    }
}
