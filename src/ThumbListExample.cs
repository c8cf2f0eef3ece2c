/*
 * Initialises the master data store, then, for each thumbnail list controller that is assigned and
 * active, loads a user JSON resource, maps it with LitJson into an entity, stores it in DataStore
 * and gives the controller the stored values. The accessory and card paths are independent, so a
 * missing or disabled controller skips only its own load.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Y3.Data;

public class ThumbListExample : MonoBehaviour
{
    [SerializeField]
    AccessoryThumbnailListController accessoryListCtr = null;

    [SerializeField]
    CardThumbListController cardListCtr = null;

    // Start is called before the first frame update
    void Start()
    {
        MasterDataStore.Init(false);

        if(accessoryListCtr && accessoryListCtr.isActiveAndEnabled)
        {
            var srcJson = Resources.Load<TextAsset>("Json/Accessory/accessory_user");
            AccessoryListEntity listEnt = LitJson.JsonMapper.ToObject<AccessoryListEntity>(srcJson.text);
            // SetData reads from DataStore, so this update has to come first.
            DataStore.UpdateAccessoryData(listEnt);

            accessoryListCtr.SetData(DataStore.AccessoryData.Values.ToList());
        }

        if(cardListCtr && cardListCtr.isActiveAndEnabled)
        {
            var srcJson = Resources.Load<TextAsset>("Json/Card/card_user");
            CardsEntity listEnt = LitJson.JsonMapper.ToObject<CardsEntity>(srcJson.text);
            // As on the accessory path, the update must come before the SetData call below.
            DataStore.UpdateCardData(listEnt);

            cardListCtr.SetData(DataStore.CardData.Values.ToList());
        }
    }
}
