/*
 * Plays a list of named battle sounds, each after its own delay in seconds. The list is played
 * when the component is enabled with IsOnEnable set, or when Play is called. The list can be
 * replaced, added to or cleared while the object is running.
 */
using System.Collections.Generic;
using UniRx;

namespace Battle.BattleMain
{
    public class BattleAnimePlaySound : UnityEngine.MonoBehaviour
    {
        [System.Serializable]
        public class SoundSet
        {
            public string SoundName = string.Empty;
            public float Delay;

            public SoundSet(string name, float delay)
            {
                SoundName = name;
                Delay = delay;
            }

            public void Play()
            {
                // Each call starts its own timer, and the subscription is not kept, so a scheduled
                // sound cannot be cancelled through this class.
                UniRx.Observable.Timer(System.TimeSpan.FromSeconds(Delay)).Subscribe(_ =>
                {
                    BattleUtil.PlaySound(SoundName);
                });
            }
        }

        public bool IsOnEnable;

        [UnityEngine.SerializeField]
        private List<SoundSet> soundList = null;

        private void OnEnable()
        {
            // Runs on every enable, so the sounds play again each time the object is turned on.
            if (IsOnEnable)
            {
                Play();
            }
        }

        public void PlayDirect(string soundName)
        {
            BattleUtil.PlaySound(soundName);
        }

        public void Play()
        {
            foreach (SoundSet soundSet in this.soundList)
            {
                soundSet.Play();
            }
        }

        public void SetSoundList(List<SoundSet> list)
        {
            // The given list is stored as is, so later changes by the caller also apply here.
            soundList = list;
        }

        public void AddSoundList(SoundSet soundSet)
        {
            soundList.Add(soundSet);
        }

        public void AddSound(string soundName, float delay = 0)
        {
            soundList.Add(new SoundSet(soundName, delay));
        }

        public void Clear()
        {
            soundList.Clear();
        }
    }
}
