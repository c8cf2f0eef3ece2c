/*
 * Data shapes for the gacha API. GachaEntity receives the product list, where each product carries
 * lineups (draw options with cost and draw count) and an optional pickup. GachaTicketEntity
 * receives owned tickets, which look up their display details in the local gacha_tickets master
 * table through master_id. A draw takes two calls made by the top controller:
 * GachaTransactionCreateEntity posts the lot count to a URL built from the gacha and lineup ids.
 * The transaction id and gacha id it returns then address the follow-up update request.
 */
using System;
using System.Collections.Generic;
using biscuit.Network;
using Y3.Entities;

namespace DRAVILOR.Gacha
{
    /// <summary>
    /// ガチャ情報取得電文 TP-03‐010-CM01-GNG-005
    /// </summary>
    public class GachaEntity : BaseEntity<GachaEntity>
    {
        /// <summary>
        /// Filled from the response; the top controller keeps this list as its Gachas, and each tab
        /// picks the first product whose kind matches it.
        /// </summary>
        public List<GachaProductData> gachas;

        [System.Serializable]
        new public class Request : EntityRequest
        {
            public Request()
            {
            }
            public override string ToString()
            {
                return string.Format("GachaEntity:");
            }
        }
    }

    /// <summary>
    /// One playable draw option of a product. consumable decides whether its play button is
    /// enabled; the tutorial overwrites it, and the play button sets it to true after wiring a
    /// non-consumable billing lineup to its alert dialog.
    /// </summary>
    public class Lineup
    {
        public long id;
        public bool consumable;
        public Data.ConsumptionResourceId consumption_resource_id;
        public int consumption_amount;
        /// <summary>
        /// Draws per play: 1 selects the single-draw label and any other value the multi-draw
        /// label; it is also sent as the request body's lot_count.
        /// </summary>
        public int lot_count;

        public override string ToString()
        {
            return string.Format("[Lineup] id:{0},consumable:{1},consumption_resource_id:{2},lot_count:{3}", id, consumable, consumption_resource_id, lot_count);
        }
    }

    //ピックアップ要素内容
    public class PickupContent
    {
        //アイテム種別
        public Y3.Data.ItemCategory item_category_id;
        //アイテムマスターID
        public long master_id;
    }

    public class GachaProductData
    {
        public long id;
        public string name;
        public string description;
        public int start_at;
        public int end_at;
        public long banner_id;
        public Kind kind;
        public string detail_url;
        public string caution_url;

        public List<Lineup> lineups;
        public PickupContent pickup_content;

        public override string ToString()
        {
            return string.Format("[GachaProductData] {0},{1}", id, name);
        }
    }

    /// <summary>
    /// An owned ticket instance: id is its own id, while master_id links it to
    /// MasterGachaTicketData for its name and icon.
    /// </summary>
    public class GachaTicketData : Y3.Data.IMasterDataLinkable<GachaTicketData, MasterGachaTicketData, int>
    {
        public int id;
        public int master_id;
        public int expired_at;
        public Data.ConsumptionResourceId consumption_resource_id;
        public Kind kind_id;

        #region IMasterDataLinkable

        public int ID()
        {
            return id;
        }

        /// <summary>
        /// Queries the master store on every call; nothing is cached here.
        /// </summary>
        public MasterGachaTicketData MasterData()
        {
            return Y3.Data.MasterDataStore.GetGachaTicketData(master_id);
        }

        public GachaTicketData Clone()
        {
            return (GachaTicketData)MemberwiseClone();
        }

        public override string ToString()
        {
            return string.Format("[GachaTicketData] id:{0},consume:{1},kind:{2}", id, consumption_resource_id, kind_id);
        }
        #endregion
    }

    /// <summary>
    /// Row of the local gacha_tickets table that a ticket reads through MasterDataStore when it
    /// resolves its master data.
    /// </summary>
    [SQLite4Unity3d.Table("gacha_tickets")]
    public class MasterGachaTicketData : Y3.Data.MasterItemData
    {
        //ガチャ種別
        public int gacha_kind { get; set; }
        //消費リソースタイプ
        public long consumption_resource_id { get; set; }
    }

    [SQLite4Unity3d.Table("gachas")]
    public class MasterGachas : Y3.Data.BaseMasterData
    {
        //レアリティ1のピックアップ内容の種別
        public string pickup_type { get; set; }
        //レアリティ1のピックアップ内容
        public string pickup_id { get; set; }
    }

    public class GachaTicketEntity : BaseEntity<GachaTicketEntity>
    {
        /// <summary>
        /// Response list of the user's tickets, passed unchanged to the ProcessGachaTicket
        /// callback.
        /// </summary>
        public List<GachaTicketData> gacha_tickets;
    }

    /// <summary>
    /// ガチャ実行時トランザクション作成
    /// </summary>
    [Serializable]
    public class GachaTransactionCreateEntity : BaseEntity<GachaTransactionCreateEntity>
    {
        //レスポンスフィールド
        public Result transaction;

        /// <summary>
        /// リクエストフィールド
        /// </summary>
        [Serializable]
        new public class Request : EntityRequest
        {
            //ガチャID
            public long gachaId;
            //ラインナップID
            public long lineupId;

            //リクエストボディ
            public Body transaction;

            /// <summary>
            /// Stores the ids for the URL and puts lot_count into the body; Body is a struct held
            /// in a field, so setting its member here writes straight into this request.
            /// </summary>
            public Request(long gachaId, long lineupId, int lot_count)
            {
                this.gachaId = gachaId;
                this.lineupId = lineupId;
                this.transaction.lot_count = lot_count;
            }

            public override string ApiFullURL()
            {
                // apiPath is the configured format string for this entity: {0} receives gachaId
                // and {1} lineupId.
                return string.Format(configs[typeof(GachaTransactionCreateEntity)].apiPath, gachaId, lineupId);
            }

            public struct Body
            {
                public int lot_count;
            }
        }

        /// <summary>
        /// レスポンスフィールド
        /// </summary>
        public struct Result
        {
            //トランザクションID
            public long id;
            //ガチャID
            public long gacha_id;
        }
    }
}
