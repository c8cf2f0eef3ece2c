/*
 * Stores player preferences in a serializable BasePref subclass: three volumes, stamina and
 * notification toggles, nickname, tutorial flags, last deck and per-stage story positions.
 * MakeDefault fills initial values when no saved file exists, while SoundDefault resets only the
 * volumes. UpdatePosition and GetLastPosition share LastPositionData, a dictionary keyed by stage
 * id. The first creates the dictionary on demand; the second returns null when the dictionary is
 * absent. Clone builds a new instance and passes the position dictionary through
 * ConvertUtil.DeepClone instead of assigning the reference.
 */
using Y3.Preferences;
using Y3.Utils;
using System;

[Serializable]
public class UserSetting : BasePref<UserSetting>
{
    // sound options
    public float BgmVolume { get; set; }
    public float SeVolume { get; set; }
    public float VoiceVolume { get; set; }

    public bool StaminaChkbox { get; set; }
	public bool NotificationChkbox { get; set; }
    public string nickName { get; set; }
    public bool mission_beginner_complete { get; set; }
    public bool TutorialCompleteAndIntoHome { get; set; }
    public long LastBattleDeck { get; set;  }
    public StorySaveDictionary LastPositionData { get; set; }
    public int LastSelectedDifficulty { get; set; }
    public long LastSelectedStageId { get; set; }

    /// <summary>
    /// Replaces any earlier entry for the same stageId, so each stage keeps only its latest
    /// position. For example, two calls for stage 5 leave one entry holding the second call's
    /// values.
    /// </summary>
    public void UpdatePosition(long stageId, int difficulty, long chapterId, long questId)
    {
        // A new instance that has not gone through MakeDefault holds null here.
        if(LastPositionData == null)
        {
            LastPositionData = new StorySaveDictionary();
        }

        LastPositionData[stageId] = new StorySaveData(){ difficulty = difficulty
                                                        , chapterId = chapterId
                                                        , questId = questId };
    }

    /// <summary>
    /// Returns null both when no dictionary exists and when the stage has no entry, so callers
    /// cannot tell these cases apart. The nullable struct separates "no entry" from a
    /// default-valued StorySaveData.
    /// </summary>
    public StorySaveData? GetLastPosition(long stageId)
    {
        if(LastPositionData == null)
        {
            return null;
        }
        
        if(LastPositionData.ContainsKey(stageId))
        {
            return LastPositionData[stageId];
        }

        return null;
    }

	/// <summary>
	/// Set to true by MakeDefault and carried over by Clone.
	/// </summary>
	public bool Inited { get; set; }
	
	// this is used when there is no computer-saved setting file
	public void MakeDefault()
	{
        this.BgmVolume = 0.5f;
        this.SeVolume = 0.5f;
        this.VoiceVolume = 0.5f;
        this.StaminaChkbox = true;
		this.NotificationChkbox = true;
		this.Inited = true;
        this.nickName = string.Empty;
        this.mission_beginner_complete = false;
        this.LastBattleDeck = 0;
        this.TutorialCompleteAndIntoHome = false;
        // Starts with an empty dictionary, so GetLastPosition finds one and returns null only for
        // stages that have no entry.
        this.LastPositionData = new StorySaveDictionary();
	}

    /// <summary>
    /// Uses the same 0.5 values as MakeDefault and leaves every non-sound preference untouched.
    /// </summary>
    public void SoundDefault()
    {
        this.BgmVolume = 0.5f;
        this.SeVolume = 0.5f;
        this.VoiceVolume = 0.5f;
    }
	
	public UserSetting Clone()
	{
        UserSetting result = new UserSetting();

        result.BgmVolume = this.BgmVolume;
        result.SeVolume = this.SeVolume;
        result.VoiceVolume = this.VoiceVolume;
        result.StaminaChkbox = this.StaminaChkbox;
        result.NotificationChkbox = this.NotificationChkbox;
        result.Inited = this.Inited;
        result.nickName = this.nickName;
        result.mission_beginner_complete = this.mission_beginner_complete;
        result.LastBattleDeck = this.LastBattleDeck;
        // Unlike the scalar and string fields above, the dictionary is passed through DeepClone
        // rather than copied by reference.
        result.LastPositionData = ConvertUtil.DeepClone(this.LastPositionData);
        result.TutorialCompleteAndIntoHome = this.TutorialCompleteAndIntoHome;

        return result;
	}

   
}

/// <summary>
/// This is a value type, so a value read out of the dictionary is a copy, and changing it does not
/// update the stored entry.
/// </summary>
[Serializable]
public struct StorySaveData
{
    public int difficulty { get; set; }
    public long chapterId { get; set; }
    public long questId { get; set; }
}

/// <summary>
/// Closes the generic base over stage id and StorySaveData, so UserSetting's field has a named
/// Serializable type.
/// </summary>
[Serializable]
public class StorySaveDictionary : Y3.Utils.SerializableDictionaryBase<long, StorySaveData>
{

}
