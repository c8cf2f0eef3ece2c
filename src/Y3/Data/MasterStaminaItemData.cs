/*
 * Maps stamina_items rows in items.db, adding a stamina amount, an add_type code and a description
 * to MasterItemData.
 */
using SQLite4Unity3d;
using DRAVILOR.Data;

namespace Y3.Data
{

    [SQLRegistery("items.db"), SQLite4Unity3d.Table ("stamina_items")]
    public class MasterStaminaItemData : MasterItemData
    {
        public MasterStaminaItemData ()
            : base ()
        {
        }

        public int stamina { get; set; }
        
        public int add_type { get; set; }
        public string description { get; set; }

    }
     
}
