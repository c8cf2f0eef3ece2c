/*
 * Maps an activity request sheet row as an item whose display name is its title.
 */
using SQLite4Unity3d;
using DRAVILOR.Data;

namespace Y3.Data
{
    [SQLRegisteryAttribute("items.db")]
    [Table("activity_request_sheets")]
    public class MasterClubActivityData : MasterItemData
    {
        public string title { get; set; }

        public override string name
        {
            get { return title; }
        }
    }
}
