/*
 * Holds the Text and Image components of a completion view, assigned in the Inspector. It has no
 * logic of its own, so the code that shows this view must write every value into these components.
 */
using UnityEngine;
using UniRx;
using UnityEngine.UI;

namespace DRAVILOR.ClubActivity
{
    public class CompleteView : MonoBehaviour
    {
        // 報酬
        [SerializeField]
        public Text rewardDescTxt;
        // コンテスト名
        [SerializeField]
        public Text contNameTxt;
        // 依頼者
        [SerializeField]
        public Text clientNameTxt;
        // 詳細
        [SerializeField]
        public Text descTxt;
        // 大当たり率
        [SerializeField]
        public Text bigHitTxt;
        // 当たり率
        [SerializeField]
        public Text normalHitTxt;
        // カードアイコン左
        [SerializeField]
        public Image leftIconImg;
        // カードアイコン右
        [SerializeField]
        public Image rightIconImg;
    }
}
