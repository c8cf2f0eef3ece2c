/*
 * Switches a sprite material's scrolling from the scrollSwitch flag. Each frame it sets
 * _ScrollCheck to 1 or 0, and while scrolling it also writes scrollSpeed and AddValue to
 * _UScrollSpeed and _Tint. When the switch goes off, those two keep their last values.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Y3;
using Y3.Sound;
using Y3.Data;

public class CharacterEffectController : MonoBehaviour {
    private Material mat;
    public bool scrollSwitch = false;
    [SerializeField]
    private float AddValue = 1;

    public float scrollSpeed = 1f;

    // Use this for initialization
    void Start()
    {
        // Reading material gives this renderer its own material instance, so other sprites are not
        // changed.
        mat = GetComponent<SpriteRenderer>().material;
    }

    // Update is called once per frame
    void Update()
    {
        if (!scrollSwitch)
        {
            mat.SetFloat("_ScrollCheck", 0);
        }
        else if (scrollSwitch)
        {
            mat.SetFloat("_ScrollCheck", 1);
        }
        if (scrollSwitch)
        {
            CharacterEffectChanger();
        }
    }

    void CharacterEffectChanger()
    {
        mat.SetFloat("_UScrollSpeed", scrollSpeed);
        mat.SetFloat("_Tint", AddValue);
    }
}
