using UnityEngine.UI;
using UnityEngine;

namespace Battle.BattleMain
{
public class TimerInfo : MonoBehaviour
{
    /// <summary>
    /// 残り時間
    /// </summary>
    public Text timeText;

    /// <summary>
    /// Shows the seconds left as m:ss, counting a started second as whole, and 0:00 once the
    /// time is up.
    /// </summary>
    public void SetTime(float time)
    {
        int sec = Mathf.Max(0, Mathf.CeilToInt(time));
        timeText.text = string.Format("{0}:{1:00}", sec / 60, sec % 60);
    }

    public void SetShow(bool flg)
    {
        gameObject.SetActive(flg);
    }
}
}
