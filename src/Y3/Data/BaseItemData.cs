/*
 * Base class for owned item records, holding id, master id and quantity. The display helpers clamp
 * a count to displayMaxquantity, which derived constructors may lower.
 */
using SQLite4Unity3d;

namespace Y3.Data
{
    public abstract class BaseItemData
    {
        public long id;
        public long master_id;
        public int quantity;
        protected int displayMaxquantity = int.MaxValue;

        protected BaseItemData ()
            : base()
        {
        }
        
		public virtual int GetDisplayQuantity()
        {
            // For example, with a cap of 999 and a quantity of 1500 this returns 999; without a
            // cap the limit is int.MaxValue.
            return UnityEngine.Mathf.Min(displayMaxquantity, quantity);
        }

		public virtual int GetDisplayQuantity(int q)
        {
            return UnityEngine.Mathf.Min(displayMaxquantity, q);
        }
    }
}
