/*
 * Holds the fields shared by activity request records that are sent or can be sent, and looks up
 * their master sheet by master_id.
 */
namespace Y3.Data
{
    public abstract class BaseMyActivityRequestData
    {
        public long id;
        public long master_id;
        public string title;
        public int time;
        public int expired_at;

        public MasterClubActivityData MasterData()
        {
            return MasterDataStore.GetClubActivityData(master_id);
        }
    }
}
