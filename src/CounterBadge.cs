/*
 * Shows a numeric badge only for counts of 1 or more, capping the shown number at 99, so 150 shows
 * "99".
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Y3.View;

public class CounterBadge : MonoBehaviour
{
    private const int max = 99;

    [SerializeField]
    protected Text text;

    public void SetCount(int num)
    {
        gameObject.SetActive(num >= 1);
        text.text = Math.Min(num, max).ToString();
    }
}
