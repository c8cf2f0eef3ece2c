/*
 * Fills one reward row of the clear dialog, either with two given strings or, from a tuple of
 * content id, category and quantity, with an item thumbnail, its name and a quantity line.
 */
using System;
using UniRx;
using UnityEngine;
using Y3;
using Y3.Data;
using Y3.Utils;
using UnityEngine.UI;

public class ClearRewardItem : MonoBehaviour
{
    /// <summary>
    /// テキスト.
    /// </summary>
    [SerializeField]
    private Text firstLabel;

    /// <summary>
    /// テキスト.
    /// </summary>
    [SerializeField]
    private Text secondLabel;

    /// <summary>
    /// サムネ.
    /// </summary>
    [SerializeField]
    private RectTransform itemIcon;

    public void Setup(string first, string second)
    {
        firstLabel.text = first;
        secondLabel.text = second;
    }

    public void SetupItem(Tuple<long, ItemCategory, int> reward)
    {
        Debug.Log(reward.Item2);
        // CreateThumbnail places the thumbnail under itemIcon and returns a tuple: its second
        // element fills the first label and its third follows the count, e.g. quantity 3 gives "x3
        // " plus that text.
        var data = ResourceUtil.CreateThumbnail(reward.Item2, reward.Item1, itemIcon);
        ConvertUtil.SetText(firstLabel, data.Item2);
        ConvertUtil.SetText(secondLabel, string.Format("x{0}   {1}", reward.Item3, data.Item3));

        // Card and accessory icons move 16 units down; the offset adds to the current position, so
        // a second SetupItem call on the same row shifts them again.
        switch (reward.Item2)
        {
            case ItemCategory.Card:
                itemIcon.anchoredPosition += new Vector2(0, -16f);
                break;

            case ItemCategory.Accessory:
                itemIcon.anchoredPosition += new Vector2(0, -16f);
                break;
        }
    }
}
