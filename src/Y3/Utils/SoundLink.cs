/*
 * Maps string names to strings in a serialized dictionary stored in the SoundLink asset under
 * Resources. Instance loads that asset on first use and returns the loaded object itself, not a
 * copy.
 */
using UnityEngine;
using System;

namespace Y3.Utils
{
    public class SoundLink : ScriptableObject
    {
        [Serializable]
        public class LinkDictionary : SerializableDictionaryBase<string, string>
        {
        }

        public LinkDictionary nameToSoundLink;

        private static SoundLink instance;
        public static SoundLink Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = UnityEngine.Resources.Load<SoundLink>("SoundLink");
                }

                return instance;
            }
        }
    }
}
