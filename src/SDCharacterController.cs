/*
 * Shows a small character image and can start an animation on it. Start loads the sprite for
 * SdcharaImageID, so the ID and any param must be set before Start runs.
 */
using System;
using biscuit.Utils;
using UnityEngine;
using UnityEngine.UI;

public class SDCharacterController : MonoBehaviour
{
    [SerializeField]
    private Image characterImage = default;
    [HideInInspector]
    public long SdcharaImageID = 0;

    [HideInInspector]
    public Animator charaAnicon;

    [Serializable]
    public class Parameter
    {
        public string triggerName = string.Empty;
        public bool isGlad = false;
    }

    public Parameter param = null;

    public void SetHappy ()
    {
        // Reuses an existing Parameter, so isGlad keeps its value and only the trigger becomes
        // happy.
        param = param ?? new Parameter ();
        param.triggerName = "happy";
    }

    void Start ()
    {
        characterImage.sprite = SingletonMonoBehaviour<Y3.GameResourceManager>.Instance.GetSDCharacterImage (SdcharaImageID);
        charaAnicon = GetComponent<Animator>();

        if (param != null)
        {
            charaAnicon.SetTrigger (param.triggerName);
            charaAnicon.SetBool ("glad", param.isGlad);
        }
    }
}
