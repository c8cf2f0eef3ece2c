using UnityEngine.UI;
using UnityEngine;

namespace Battle.BattleMain
{
/// <summary>
/// 宝箱の獲得数 (silver or gold box counter of the battle UI).
/// </summary>
public class TreasureBox : MonoBehaviour
{
    public Text numText;

    public void SetNum(int num)
    {
        numText.text = num.ToString();
    }

    public void SetShow(bool flg)
    {
        gameObject.SetActive(flg);
    }
}
}
