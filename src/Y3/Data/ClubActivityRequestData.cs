/*
 * Holds a pending club activity request, which always reports the Wait state and looks up its
 * master sheet by master_id.
 */
using Y3.ClubActivity;

namespace Y3.Data
{
    public class ClubActivityRequestData
    {
        public string id;
        public string owner_name;
        public long master_id;
        public string title;
        public int time;
        public int expired_at;
        public string description;

        public ClubActivityRequestData()
        {
        }

        public ClubActivityConstants.ChallengeState GetState()
        {
            return ClubActivityConstants.ChallengeState.Wait;
        }

        /// <summary>
        /// MemberwiseClone copies fields shallowly; because they are all strings and value types,
        /// the copy can be changed without affecting the original.
        /// </summary>
        public ClubActivityRequestData Clone()
        {
            return (ClubActivityRequestData)MemberwiseClone();
        }
        public MasterClubActivityData MasterData()
        {
            return MasterDataStore.GetClubActivityData(master_id);
        }
    }
}
