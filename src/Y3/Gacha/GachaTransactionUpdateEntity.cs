/*
 * Defines the data shapes for a gacha transaction update call and the animation results it
 * returns. Request carries the gacha, lineup and transaction ids and builds its endpoint by
 * filling the path configured for GachaTransactionUpdateEntity. The entity's gacha_results then
 * holds the animation effect, the drawn items and the cards changed by the draw. GachaResultData,
 * AnimationItemData and AccessoryDiff are plain holders for presenting results, with accessory
 * changes kept as before/after pairs keyed by a long.
 */
using System.Collections.Generic;
using Y3.Data;
using Y3.Entities;
using DRAVILOR.Gacha;

namespace Y3.Gacha
{
    [System.Serializable]
    public class GachaTransactionUpdateEntity : BaseEntity<GachaTransactionUpdateEntity>
    {
        [System.Serializable]
        public class Request : EntityRequest
        {
            public long transaction_id;
            public long lineup_id;
            public long gacha_id;

            /// <summary>
            /// Arguments come in gacha, lineup, transaction order, which differs from the order the
            /// fields are declared in, so callers must pass them positionally in this order.
            /// </summary>
            public Request(long gachaId, long lineupId, long transaction_id)
            {
                gacha_id = gachaId;
                lineup_id = lineupId;
                this.transaction_id = transaction_id;
            }
            public override string ApiFullURL()
            {
                // The configured apiPath receives gacha_id as {0}, lineup_id as {1} and
                // transaction_id as {2}, so the path template's placeholders must follow that
                // meaning.
                return string.Format(configs[typeof(GachaTransactionUpdateEntity)].apiPath, gacha_id, lineup_id, transaction_id);
            }
        }

        public Result gacha_results;
        public struct Result
        {
            public AnimationEffectData animation;
            public List<AnimationItemData> items;
            public List<CardData> update_cards;
        }
    }
    public class GachaResultData
    {
        public AnimationEffectData animation;
        public List<AnimationItemData> items;
        public Kind kind;
        public Dictionary<long, AccessoryDiff> accessory_data;
    }
    public class AnimationEffectData
    {
        public int back_effect;
        public int chara_appear;
        public int color_before;
        public int color_after;
        public override string ToString()
        {
            return string.Format("back_effect:{0}, chara_appear:{1}, color_before:{2}, color_after:{3}", back_effect, chara_appear, color_before, color_after);
        }
    }
    public class AnimationItemData
    {
        public long id;
        public long master_id;
        public int item_category_id;
        public bool is_new;
        public int accessory_animation_id;
        /// <summary>
        /// Sets every field except id, which keeps its current value; with the defaults, the item
        /// is not new and uses accessory animation 1.
        /// </summary>
        public void SetParams(long master_id, int category, bool is_new = false, int accessory_animation_id = 1)
        {
            this.master_id = master_id;
            this.item_category_id = category;
            this.is_new = is_new;
            this.accessory_animation_id = accessory_animation_id;
        }
        public override string ToString()
        {
            return string.Format("id:{0}, master_id:{1}, item_category_id:{2}, is_new:{3}, is_rankup:{4}", id, master_id, item_category_id, is_new, accessory_animation_id);
        }
    }
    public class AccessoryDiff
    {
        public AccessoryData before;
        public AccessoryData after;
        public AccessoryDiff(AccessoryData before, AccessoryData after)
        {
            this.before = before;
            this.after = after;
        }
    }
}
