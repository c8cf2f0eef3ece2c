/*
 * Shows a character image and plays an optional voice line; when the voice finishes, the
 * controller's own animator advances with the "end" trigger and the character animator receives
 * "remove". Start sets the sprite from SDcharacterID. VoiceOn is a separate public call that
 * starts playback and so leads to both triggers.
 */
using UnityEngine;
using Y3;
using Y3.Sound;
using UnityEngine.UI;

public class AccesoryEffectController : CutsceneControllrtBase {

	private Animator anicon;    
    public float durationSec = 3.5F;

    // SDキャラID
    public long SDcharacterID;

    // キャラのVoiceID
    public string characterVoiceId;
    
    // キャラの画像
    [SerializeField]
    Image SDcharacterImage;
    // キャラの画像アニメーター
    [SerializeField]
    Animator SDcharacterAnicon;

    void Start()
    {
		anicon = this.GetComponent<Animator>();
        SDcharacterImage.sprite = GetSdCharaImage(SDcharacterID);       
    }
    
    public void VoiceOn()
    {
        if (string.IsNullOrEmpty(characterVoiceId) == false)
        {
            // A null or empty voice id skips playback entirely, so no completion handler runs and
            // neither trigger fires.
            Conductor.PlayVOICE(characterVoiceId, x => OnVociceComplete());
        }
    }

    void SDcharacterAnimatorSetter()
    {
        SDcharacterAnicon.SetTrigger("remove");
    }

    void OnVociceComplete()
    {

        // Each animator is checked on its own, so a missing one does not stop the other trigger.
        if (anicon != null) NextAnimationAtTrigger(anicon, "end");
        if (SDcharacterAnicon != null) SDcharacterAnicon.SetTrigger("remove"); 
    }

    
}
