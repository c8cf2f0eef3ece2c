/*
 * Fills a vertical and a horizontal scroll view from the same enhancement item data, using the
 * same cell prefab, and logs the id of the item tapped in either view. Each view gets its own
 * layout settings through Setup before its tap listener is attached.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Y3.Data;
using Y3.UI;

public class ScrollRectExampleController : MonoBehaviour
{
    [SerializeField]
    BaseScrollRect vertiacl = null;
    [SerializeField]
    BaseScrollRect horizontal = null;

    [SerializeField]
    ItemCell itemCell = null;
    void Start()
    {
        var vData = new LayoutGroupData(LayoutGroupType.Vertical, spacing: 20);
        vData.Setpadding(20, 20);
        vertiacl.Setup(
            models: DataStore.EnhancementItemData.Values.ToList(),
            prefab: itemCell,
            vData
        );

        vertiacl.onTapCell.AddListener((object d) =>
        {
            // The tap event passes the model as object, so it is cast back to ItemData; a model of
            // any other type would throw here.
            var data = (ItemData)d;
            Debug.Log(data.id);
        }
        );

        var hData = new LayoutGroupData(LayoutGroupType.Horizontal, spacing: 20);
        hData.Setpadding(20, 20);
        horizontal.Setup(
            models: DataStore.EnhancementItemData.Values.ToList(),
            prefab: itemCell,
            hData
        );

        horizontal.onTapCell.AddListener((object d) =>
        {
            var data = (ItemData)d;
            Debug.Log(data.id);
        }
        );
    }
}
