/*
 * Shows the before and after values for one rank-up and holds the callback that lets the caller go
 * on. Setup stores the parameters per level. Play looks up the entry for the level, fills the
 * texts, marks the panel as playing and activates it; a level with no entry throws
 * KeyNotFoundException. OnNext calls the stored callback and End hides the panel. IsPlay and
 * PlayedLevel are read by the item panel when a skip decides whether a rank-up still needs to be
 * shown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Y3.Data;

namespace Battle.BattleResult.UI
{
    /// <summary>
    /// レベルアップ画面コントローラ
    /// </summary>
    public class BattleResultRankupPanelController : MonoBehaviour
    {
        public BattleResultWinController rootCtr;
        public Text  prevUserLevelText;
        public Text nextUserLevelText;
        public Text  prevStaminaText;
        public Text nextStaminaText;
        public Text  prevFriendText;
        public Text nextFriendText;
        public Text prevUdonText;
        public Text nextUdonText;
        public GameObject nextUserLevelObj;
        public GameObject nextStaminaObj;
        public GameObject nextFriendObj;
        public GameObject nextUdonObj;
        public float WaitNextPanel = 0.2f;

        private Action nextCb;
        private Dictionary<int, BattleResultRankupPanelParameter> dataLists;

        public bool IsPlay;
        public int PlayedLevel;

        /// <summary>
        /// レベルアップ画面の初期値設定
        /// </summary>
        /// <param name="data"></param>
        public void Setup(Dictionary<int, BattleResultRankupPanelParameter> data)
        {
            dataLists = data;
        }

        private void Setup(BattleResultRankupPanelParameter p)
        {
            prevUserLevelText.text = p.prevLevel.ToString();
            nextUserLevelText.text = p.nextLevel.ToString();
            prevStaminaText.text = p.prevStamina.ToString();
            nextStaminaText.text = p.nextStamina.ToString();
            prevFriendText.text = p.prevFriend.ToString();
            nextFriendText.text = p.nextFriend.ToString();
            prevUdonText.text = p.prevUdon.ToString();
            nextUdonText.text = p.nextUdon.ToString();
            // Each next marker is shown only when the value rises; equal values hide it.
            nextUserLevelObj.SetActive(p.prevLevel < p.nextLevel);
            nextStaminaObj.SetActive(p.prevStamina < p.nextStamina);
            nextFriendObj.SetActive(p.prevFriend < p.nextFriend);
            nextUdonObj.SetActive(p.prevUdon < p.nextUdon);
        }

        public void Play(int level, System.Action cb)
        {
            IsPlay = true;
            // PlayedLevel is kept after End, so it records the last level shown.
            PlayedLevel = level;
            nextCb = cb;
            Setup(dataLists[level]);
            gameObject.SetActive(true);
        }

        public void End()
        {
            // Only IsPlay is cleared; nextCb stays set until the next Play.
            IsPlay = false;
            gameObject.SetActive(false);
        }

        public void OnNext()
        {
            nextCb();
        }
    }

}
