/*
 * Holds the two Text components of a quick-finish confirmation, a message and an item count, which
 * other code fills.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UniRx;
using UniRx.Triggers;
using Y3.Entities;
using Y3.Utils;
using DRAVILOR.Data;


namespace DRAVILOR.ClubActivity
{
    public class QuickFinishConfirmView : MonoBehaviour
    {
        public Text msgTxt;
        public Text numItemTxt;
    }
}
