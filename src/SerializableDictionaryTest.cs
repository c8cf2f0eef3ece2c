/*
 * Exposes two int-valued dictionaries as serialized fields, one keyed by KeyCode and one by
 * string, each through a nested concrete subclass of the generic base.
 */
using UnityEngine;
using Y3.Utils;

public class SerializableDictionaryTest : MonoBehaviour
{
    [System.Serializable]
    public class StringIntDictionary : SerializableDictionaryBase<string, int> { }
    [System.Serializable]
    public class KeycodeIntDictionary : SerializableDictionaryBase<KeyCode, int> { }

    [SerializeField]
    KeycodeIntDictionary testDic = null;

    [SerializeField]
    StringIntDictionary testDic2 = null;
}
