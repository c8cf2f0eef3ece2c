using DG.Tweening;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Y3;
using Y3.Data;
using Y3.Utils;
using FlatBuffers;

public class NewMemoryDialog : MonoBehaviour, ModalBase
{
    [SerializeField]
    private Text storyTitle;

    /// <summary>
    /// 絵柄画像.
    /// </summary>
    [SerializeField]
    private Image storyIcon;

    /// <summary>
    /// An unknown id falls back to the first adventure entry, so the title is never left empty. An
    /// empty store makes First throw.
    /// </summary>
    public void SetupData(long adventureBookId)
    {
        var adventureData = MasterDataStore.GetAdventureData(adventureBookId);
        if (null == adventureData)
        {
            adventureData = MasterDataStore.GetAdventureData().First().Value;
        }

        ConvertUtil.SetText(this.storyTitle, adventureData.name);
    }

    public void SetName(string name)
    {
        ConvertUtil.SetText(this.storyTitle, name);
    }
}
