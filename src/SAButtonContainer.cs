/*
 * Builds and tracks special-ability buttons keyed by an index. Setup instantiates one button per
 * index under a position slot and stores it with its cost. The IF methods forward state changes to
 * the button at a given index and ignore unknown indices, while UpdateButtonState moves every
 * button between Idle and Ready based on the current SP value. selectButtonNo links SelectButton
 * to LateUpdate, which keeps the selection circle on the chosen button.
 */
using Battle.BattleMain;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using Y3;
using Y3.Data;

/// <summary>
/// Sa button container.
/// </summary>
public class SAButtonContainer : MonoBehaviour {

  /// <summary>
  /// Sabutton item.
  /// </summary>
  private class SAButtonItem {
    public SAButtonManager bm;
    public float cost;

    public SAButtonItem(SAButtonManager bm, float cost)
    {
      this.bm = bm;
      this.cost = cost;
    }
  }

  [SerializeField]
  private UnityEngine.GameObject selectCircle;

  [SerializeField]
  private UnityEngine.GameObject buttonPrefab;

  [SerializeField]
  private List<UnityEngine.GameObject> saButtonPos = new List<UnityEngine.GameObject>();
  
  [SerializeField]
  private GameObject nonFriendObj;

  private int selectButtonNo = -1;
  /// <summary>
  /// Keys are the caller's index, not the slot; a second Setup with the same index is ignored.
  /// </summary>
  private Dictionary<int,SAButtonItem> buttons = new Dictionary<int, SAButtonItem>();

  #region MonoBehaviour

  public void Setup(int index, Sprite sprite, long cardId, Battle.BattleMain.AttributeType attributeType, float saAmount, int order)
  {
    selectCircle.GetComponent<Image>().raycastTarget = false;

    // nonFriendObj is shown whenever PlayerManager's pairs lack key 3; this runs on every call,
    // including calls that then return early.
    if (!PlayerManager.Instance.Pairs.ContainsKey(3)) {
      nonFriendObj.SetActive(true);
    }
    else {
      nonFriendObj.SetActive(false);
    }

    if (buttons.ContainsKey (index)) {
      return;
    }
    if (saButtonPos.Count < index) {
      Debug.LogError ("sa button pos count is over. [index=" + index + "/count=" + saButtonPos.Count + "]");
      return;
    }

    GameObject inst = Instantiate (buttonPrefab);
    // マスタ採番の順序をボタンの表示に合わせるためにデクリメント
    if (order != 0) order--;
    // Order 1 and order 0 both land in slot 0, and order 3 lands in slot 2; the slot list must
    // hold an entry for the resulting value.
    inst.transform.SetParent(saButtonPos [order].transform);
    inst.transform.localPosition = Vector3.zero;
    inst.transform.localScale = Vector3.one;

    SAButtonManager bm = inst.GetComponent<SAButtonManager> ();

    // カードデータ
    var masterCardData = MasterDataStore.GetCardData(cardId);
    var rarity = (CardRarity)System.Enum.ToObject(typeof(CardRarity), masterCardData.rarity);

    // The button receives the amount divided by 10 for its piece display, so 30 becomes 3, while
    // the stored cost keeps the full 30 for comparison with SP.
    bm.Initialize (sprite, rarity, attributeType, saAmount / 10);
    buttons.Add (index, new SAButtonItem(bm, saAmount));
  }


  void LateUpdate ()
  {
    if (buttons.ContainsKey (selectButtonNo)) {
      // Runs after animations each frame, so the circle follows the button's Objects child as it
      // moves.
      selectCircle.transform.position = buttons [selectButtonNo].bm.transform.Find("Objects").position;
    }
  }

  #endregion

  #region IF
  
  public void SelectButton (int index = -1)
  {

    selectButtonNo = index;

    if (buttons.ContainsKey (index)) {
      // The circle takes the slot's local position at once; LateUpdate then tracks the exact world
      // position.
      selectCircle.transform.localPosition = buttons [index].bm.transform.parent.localPosition;
      selectCircle.SetActive (true);
    } else {
      selectCircle.SetActive (false);
    }
  }
  
    public void OnReady (int index)
  {
    if (buttons.ContainsKey (index)) {
      buttons [index].bm.OnReady ();
    }
  }
  
  public void OnIdel (int index)
  {
    if (buttons.ContainsKey (index)) {
      buttons [index].bm.OnIdle ();
    }
  }
  
  public void UpdateCoolTimeInfo(int index, float time, float total)
  {
    if (buttons.ContainsKey (index)) {
      buttons [index].bm.OnCoolDown (time, total);
    }
  }

  public void UpdateRespawnInfo (int index, float time, float total)
  {
    if (buttons.ContainsKey (index)) {
      buttons [index].bm.OnWaitRespawn (time, total);
    }
  }
  
  public void UpdateButtonState (float spValue)
  {
    foreach (var button in buttons.Values) {
      // Example: a cost of 30 with spValue 25 sends a Ready button back to Idle; buttons in
      // CoolDown or WaitRespawn are left unchanged either way.
      bool isPlayable = button.cost <= spValue;
      
      if (isPlayable && button.bm.GetState () == SAButtonManager.State.Idle) {
        button.bm.OnReady ();
      }

      if (!isPlayable && button.bm.GetState () == SAButtonManager.State.Ready) {
        button.bm.OnIdle ();
      }
    }

  }

  /// <summary>
  /// index番目のSAボタン位置を取得する
  /// </summary>
  /// <returns>The button position.</returns>
  /// <param name="index">Index.</param>
  public Vector3 GetButtonPosition(int index)
  {
    if (buttons.ContainsKey(index)) {
      return buttons[index].bm.transform.position;
    }

    return Vector3.zero;
  }
  
  #endregion
}
