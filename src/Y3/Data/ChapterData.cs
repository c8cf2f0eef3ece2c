/*
 * Holds a player's chapter state: release and completion flags, kind, a start and end time, and a
 * stack point. MasterData looks up the master row by master_id and passes clientEventFlag to
 * MasterDataStore.GetChapterData. Because every field is a value type, the memberwise Clone
 * produces a fully independent copy.
 */
namespace Y3.Data
{
    using Y3.Utils;

    public class ChapterData : IMasterDataLinkable<ChapterData, MasterChapterData, long>
    {
        public long id;
        public long master_id;
        public bool new_released;
        public bool completed;
        public int kind;
        public long start_at;
        public long end_at;
        public long stack_point;
        public bool clientEventFlag;

        public ChapterData()
        {
        }

        public MasterChapterData MasterData()
        {
            return MasterDataStore.GetChapterData(master_id, clientEventFlag);
        }

        public long ID()
        {
            return this.id;
        }

        public ChapterData Clone()
        {
            return this.MemberwiseClone() as ChapterData;
        }

        public override string ToString()
        {
            return ConvertUtil.DumpObject(this);
        }
    }
}
