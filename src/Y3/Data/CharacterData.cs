/*
 * Links a user character record to its master character row through master_id, and carries
 * intimacy points stored per string key.
 */
using System.Collections.Generic;

namespace Y3.Data
{
    public class CharacterData : IMasterDataLinkable<CharacterData, MasterCharacterData, int>
    {
        public int id;
        public int master_id;
        public Dictionary<string, int> intimacy_points;

        public MasterCharacterData MasterData()
        {
            return MasterDataStore.GetCharacterCardData(master_id);
        }

        public int ID()
        {
            return id;
        }

        /// <summary>
        /// MemberwiseClone is shallow, so the clone and the original share the same intimacy_points
        /// dictionary.
        /// </summary>
        public CharacterData Clone()
        {
            return (CharacterData)MemberwiseClone();
        }
    }
}
