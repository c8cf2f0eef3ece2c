/*
 * Fills and shows the friend-registration panel of the battle result. Setup writes the rank, the
 * user name and the leader skill, sets up the main character and the sub character when present,
 * and sets whether the request button can be used. Play and End only show and hide the panel.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Y3;
using Y3.Data;
using BitmapFontRenderer;
using Y3.Sound;

namespace Battle.BattleResult.UI
{
  public class BattleResultFriendPanelController : MonoBehaviour
  {
    public Text rankText = null;
    public Text userNameText = null;
    public Text skillNameText = null;
    
    public Text skillLabelText = null;

    public BattleResultFriendCharacterInfo main = null;

    public BattleResultFriendCharacterInfo sub = null;

    public Button requestButton = null;

    public void Setup(BattleResultFriendPanelParameter p)
    {
      this.rankText.text = p.userRank.ToString();
      this.userNameText.text = p.userName;
      this.skillNameText.text = p.leaderSkillName;

      // Only an empty string hides the label; a null skill name does not equal string.Empty, so
      // the label stays visible.
      if(p.leaderSkillName == string.Empty)
      {
        skillLabelText.gameObject.SetActive(false);
      }

      this.main.Setup(p.main);
      
      // When there is no sub character, its row is hidden through Disable.
      if(p.sub == null)
      {
        sub.Disable();
      }
      else
      {
        this.sub.Setup(p.sub);
      }

      // When requestable is false, the button cannot be pressed to send a friend request.
      this.requestButton.interactable = p.requestable;
    }

    public void Play()
    {
      this.gameObject.SetActive(true);
    }

    public void End()
    {
      this.gameObject.SetActive(false);
    }
  }
}
