/*
 * Badge that shows a count; it hides itself in Awake, and showing or hiding toggles its whole
 * GameObject, so the text keeps its last value.
 */
using UnityEngine.UI;
using UnityEngine;

namespace Battle.BattleMain
{
public class BossPopInfo : MonoBehaviour
{
    /// <summary>
    /// お知らせ数
    /// </summary>
    public Text badgeText;

    private void Awake()
    {
        SetShow(false);
    }

    public void SetNum(int num)
    {
        badgeText.text = num.ToString();
    }

    public void SetShow(bool flg)
    {
        gameObject.SetActive(flg);
    }
}
}
