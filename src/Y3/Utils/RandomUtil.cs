/*
 * Picks a uniformly random entry of DataStore.CardData and returns its master data's character_id,
 * or the character master record for that id.
 */
using UnityEngine;
using System.Linq;
using Y3.Data;
namespace Y3.Utils
{
    public static class RandomUtil
    {
        public static long CharacterID()
        {
            var random = Random.Range(0, DataStore.CardData.Count);

            return DataStore.CardData.ElementAt(random).Value.MasterData().character_id;
        }

        public static MasterCharacterData Character()
        {
            return MasterDataStore.GetCharacterCardData(CharacterID());
        }
    }
}
