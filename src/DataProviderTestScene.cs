/*
 * Logs card entries 0 and 999 from DataStore.CardData, then shows that an exp written through the
 * indexer is returned by the next read of entry 0.
 */
using UnityEngine;
using Y3.Data;

public class DataProviderTestScene : MonoBehaviour
{
	// Use this for initialization
	void Start()
	{
        CardData card = DataStore.CardData[0];
        Debug.LogFormat("CardData:{0},{1},{2},{3}", card.id, card.MasterData().name, card.exp, card.hit_point);

        // データがない場合はMasterDataを参照して生成されたデータ
        card = DataStore.CardData[999];
        Debug.LogFormat("CardData:{0},{1},{2},{3}", card.id, card.MasterData().name, card.exp, card.hit_point);

        // ユーザーのカード情報を変更
        DataStore.CardData[0].exp = 555;
        // This read logs 555 as the exp.
        card = DataStore.CardData[0];
        Debug.LogFormat("CardData:{0},{1},{2},{3}", card.id, card.MasterData().name, card.exp, card.hit_point);
    }
}
