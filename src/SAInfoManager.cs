/*
 * Shows or clears a skill panel made of a type icon, a name with its level, and a scrolling
 * description. The parameterless Initialize hides the icon and texts, empties them and stops the
 * comment scroller. The other overloads fill them in and restart the scroller so it measures the
 * new text. The short overload passes on a level of 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class SAInfoManager : MonoBehaviour
{
    [SerializeField]
    private Image icon = default;
    [SerializeField]
    private Sprite attackSprite = default;
    [SerializeField]
    private Sprite healingSprite = default;
    [SerializeField]
    private Sprite recoverySprite = default;
    [SerializeField]
    private Text SAName = default;
    [SerializeField]
    private Text SAComment = default;
    [SerializeField]
    private SATextScroller commentScroller;

   public void Initialize()
   {
      DisableImage (icon);
      DisableText (SAName);
      DisableText (SAComment);
      commentScroller.Terminate ();
      // Best fit is turned on only in this clearing path; the filling overloads leave it
      // unchanged.
      SAName.resizeTextForBestFit = true;
   }

   public void Initialize ( SAType type, string SAName, string SAComment )
   {
      Initialize (type, SAName, 0, SAComment);
   }

   public void Initialize ( SAType type, string SAName, int SALv, string SAComment )
   {
      EnableImage (icon, type);
      // The parameter hides the field, hence this. The level gets a smaller rich-text tag: name
      // Foo at level 3 becomes Foo<size=40>Lv.</size>3.
      EnableText (this.SAName, SAName + "<size=40>Lv.</size>" + SALv);
      EnableText (this.SAComment, SAComment);
      commentScroller.Initialize ();
   }

   private void EnableImage (Image obj, SAType type)
   {
      switch (type)
      {
         case SAType.Attack:
            obj.sprite = attackSprite;
            break;
         case SAType.Healing:
            obj.sprite = healingSprite;
            break;
         case SAType.Recovery:
            obj.sprite = recoverySprite;
            break;
         // An unknown type clears the sprite, but the icon is still enabled below.
         default:
            obj.sprite = null;
            break;
      }
      obj.enabled = true;
   }

   private void DisableImage (Image obj)
   {
      obj.enabled = false;
      obj.sprite = null;
   }

   private void EnableText (Text obj, string text)
   {
      obj.text = text;
      obj.enabled = true;
   }

   private void DisableText (Text obj)
   {
      obj.enabled = false;
      obj.text = string.Empty;
   }
}
