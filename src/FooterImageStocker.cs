/*
 * Holds per-shortcut on and off footer sprites in serializable dictionaries, edited in the
 * Inspector and loaded from Resources by FooterManager.
 */
using UnityEngine;
using UnityEngine.UI;
using Y3.Scene;
using Y3.Utils;

[System.Serializable]
public class FooterSpriteDictionary : SerializableDictionaryBase<ScenePathList.ShortCuts, Sprite> { }

/// <summary>
/// Inspector編集用
/// </summary>
public class FooterImageStocker : MonoBehaviour
{
    public FooterSpriteDictionary onSprites;
    public FooterSpriteDictionary offSprites;
}
