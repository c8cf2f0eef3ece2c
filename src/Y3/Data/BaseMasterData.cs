/*
 * Abstract base for SQLite-mapped records keyed by a long id, which ID() returns.
 */
namespace Y3.Data {
	using SQLite4Unity3d;

	public abstract class BaseMasterData
	{
		protected BaseMasterData() { }

		[PrimaryKey]
		public virtual long id { get; set; }

		public virtual long ID()
        {
            return id;
        }
	}
}
