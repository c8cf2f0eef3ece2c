/*
 * Builds a list UI on demand: each added item is a copy of a prefab placed under a parent, named
 * after the parent's child count at that moment, and its Button is wired so a click writes that
 * number into a detail text. Both add methods share this sequence; the second runs it ten times.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class ListController : MonoBehaviour
{
    [SerializeField]
    private RectTransform prefab;
    [SerializeField]
    private Transform parent;

    [SerializeField]
    private Text detailText;

    public void AddElement()
    {
        RectTransform item = Instantiate(prefab);

        item.SetParent(parent, false);
        item.gameObject.SetActive(true);

        // Counted after SetParent, so the new item is included: with three children already
        // present it becomes "item4" and reports 4, and the click lambda keeps its own copy of
        // this local.
        int item_cnt = parent.childCount;
        item.name = "item" + item_cnt;

        Button button = item.GetComponent<Button>();
        button.onClick.AddListener(() => DetailSetting(item_cnt));
    }

    public void AddElementx10()
    {
        for (int i = 0; i < 10; ++i)
        {
            RectTransform item = Instantiate(prefab);

            item.SetParent(parent, false);
            item.gameObject.SetActive(true);

            int item_cnt = parent.childCount;
            item.name = "item" + item_cnt;

            Button button = item.GetComponent<Button>();
            button.onClick.AddListener(() => DetailSetting(item_cnt));
        }
    }

    private void DetailSetting(int number)
    {
        StringBuilder builder = new StringBuilder();
        builder.Append(number.ToString());
        builder.Append("番目のアイテムがクリックされました。");

        detailText.text = builder.ToString();
    }
}
