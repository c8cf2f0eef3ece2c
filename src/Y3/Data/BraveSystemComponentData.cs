/*
 * Holds a player's brave system component with its level and cap, and links it to its master row
 * by master_id. MasterData looks up the store on each call. IsReload identifies the skill-swap
 * component by its fixed master id.
 */
namespace Y3.Data
{
    public class BraveSystemComponentData : IMasterDataLinkable<BraveSystemComponentData, MasterBraveSystemComponentData, long>
    {
        public long id = 0L;
        public long master_id;

        public int level;
        public int max_level;

        /// <summary>
        /// 技能の入れ替え機能ＩＤ
        /// </summary>
        const long ReloadID = 301L;

        public BraveSystemComponentData()
        {

        }

        /// <summary>
        /// ID取得
        /// </summary>
        /// <returns></returns>
        public long ID()
        {
            return this.id;
        }

        public MasterBraveSystemComponentData MasterData()
        {
            return MasterDataStore.GetBraveSystemComponent(master_id);
        }

        public BraveSystemComponentData Clone()
        {
            // All fields are value types, so the copy is fully independent.
            return (BraveSystemComponentData)this.MemberwiseClone();
        }

        /// <summary>
        /// 技能のリキャスト機能かどうか
        /// </summary>
        /// <returns><c>true</c>, if reload was ised, <c>false</c> otherwise.</returns>
        public bool IsReload()
        {
            // Only the master id decides this; the instance id plays no part.
            return this.master_id == ReloadID;
        }
    }
}
