/*
 * Drives one deck list entry: SetStory picks a story icon by index, and SetEnable shows or hides
 * the story icon, the accessory slots, the skill base and the entry's texts.
 */
using UnityEngine;
using UnityEngine.UI;

public class DeckSlotItem : MonoBehaviour
{
  public Image StoryType;
  public Sprite[] StorySpites;
  public RectTransform CardThumbnailSlot;
  public RectTransform[] AccessorySlot;

  public Text LevelText;
  public Text SkillText;
  public RectTransform SkillBase;
  public Transform SelectedImage;
  public Button button;

  private Text[] childText;

  public void SetStory(int id)
  {
    // Negative or out-of-range ids leave the current sprite unchanged; for example, id 3 with
    // three sprites.
    if (id < 0 || StorySpites.Length <= id)
    {
      return;
    }
    StoryType.sprite = StorySpites[id];
  }

  public void SetEnable(bool enable)
  {
    if (childText == null)
    {
      // Cached on the first call, so Text components added under this object later are not
      // toggled.
      childText = GetComponentsInChildren<Text>();
    }

    if (StoryType != null)
    {
      StoryType.gameObject.SetActive(enable);
    }
    foreach(var accslot in AccessorySlot)
    {
      accslot.gameObject.SetActive(enable);
    }

    if (SkillBase != null)
    {
      SkillBase.gameObject.SetActive(enable);
    }

    foreach (var c in childText)
    {
      c.gameObject.SetActive(enable);
    }
  }
}
