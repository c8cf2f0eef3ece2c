/*
 * Plays a two-character scene. Start sets both character images from the ids in bgp, or runs the
 * sample-data hook instead when debugFlag is set. Helpers that take a parameter name set bools on
 * each character's animator, and Voice1On plays an optional voice. bgp is hidden from the
 * inspector, so it must be assigned in code before Start runs.
 */
using UnityEngine;
using Y3;
using Y3.Sound;
using UnityEngine.UI;

public class BotamochiGetController : CutsceneControllrtBase {
   
    /// <summary>
    /// ぼた餅GET シーン パラメータクラス
    /// </summary>
    [HideInInspector]
    public BotamochiGetParameter bgp;

    // その日の食事をする人
    [SerializeField]
    Image cookCharaImage;
    // あんころ餅をあげる人
    [SerializeField]
    Image customerCharaImage;

    [SerializeField]
    Animator cookAnicon;
    [SerializeField]
    Animator customerAnicon;

    public void Voice1On()
    {
        // A null or empty VoiceID skips playback; no completion callback is passed in either case.
        if (string.IsNullOrEmpty(bgp.VoiceID))
        {
            return;
        }

        Conductor.PlayVOICE(bgp.VoiceID, null);
    }
    
    void Start()
    {            
        if (debugFlag)
        {
            SetSampleDate();
        }
        else
        {
            cookCharaImage.sprite = GetSdCharaImage(bgp.SDcharacter1ID);
            customerCharaImage.sprite = GetSdCharaImage(bgp.SDcharacter2ID);

        }

        ObjectInitializer();
    }

    void SetSampleDate()
    {
    }

    void ObjectInitializer()
    {
        
    }

    //キャラ２
    void CustomerAnimationBoolOnSetter(string param)
    {
        // Each helper targets one animator and sets one bool, so an on/off pair must use the same
        // parameter name to undo each other.
        customerAnicon.SetBool(param, true);
    }

    void CustomerAnimationBoolOffSetter(string param)
    {
        customerAnicon.SetBool(param, false);
    }

    //キャラ１
    void CookAnimationBoolOnSetter(string param)
    {
        cookAnicon.SetBool(param, true);
    }

    void CookAnimationBoolOffSetter(string param)
    {
        cookAnicon.SetBool(param, false);
    }
}

/// <summary>
/// ぼた餅GET シーン パラメータクラス
/// </summary>
[System.Serializable]
public class BotamochiGetParameter
{
    // その日の食事をする人
    public int SDcharacter1ID { get; set; }
    // あんころ餅をあげる人
    public int SDcharacter2ID { get; set; }


    public string VoiceID { get; set; }

    private System.Action nextPageCallback;
    public System.Action NextPageCallback
    {
        get { return nextPageCallback; }
        set { nextPageCallback = value; }
    }
}
