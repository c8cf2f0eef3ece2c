/*
 * Data shapes for the present API. There are request and response entities for listing held
 * presents, a bulk response, claiming one present, and listing claim history, all carrying
 * PresentData records. Each request class formats its parameters in ToString, and the claim
 * request builds its URL from a configured path.
 */
using System;
using System.Collections.Generic;
using FullSerializer;
using Y3.Data;
using Y3.Entities;

namespace Y3.Present
{
    /// <summary>
    /// プレゼント保有一覧の返却値
    /// </summary>
    [Serializable]
    public class PresentsEntity : BaseEntity<PresentsEntity>
    {
        /// <summary>
        /// リクエストクラス
        /// </summary>
        [Serializable]
        public class Request : EntityRequest
        {
            /// <summary>
            /// 所有所属ID
            /// </summary>
            public long id;

            /// <summary>
            /// Produces "id:" followed by the value, e.g. "id:7".
            /// </summary>
            public override string ToString()
            {
                return string.Format("id:{0}", id);
            }
        }
        
        /// <summary>
        /// プレゼント保有一覧の返却値
        /// </summary>
        public List<PresentData> gifts;
    }
    
    [Serializable]
    public class PresentBulkEntity : BaseEntity<PresentBulkEntity>
    {
         
        /// <summary>
        /// Same list shape as PresentsEntity, but with no request class of its own.
        /// </summary>
        public List<PresentData> gifts;
    }
     
    /// <summary>
    /// One present record from the server. The grant, receipt and receivable times are plain ints.
    /// </summary>
    public class PresentData
    {
        /// <summary>
        /// プレゼントID
        /// </summary>
        public long id;

        /// <summary>
        /// タイトル
        /// </summary>
        public string title;

        /// <summary>
        /// プレゼント名
        /// </summary>
        public string name;

        /// <summary>
        /// プレゼント付与日時
        /// </summary>
        public int reception_at;
        
        /// <summary>
        /// プレゼント受取日時
        /// </summary>
        public int received_at;
        
        /// <summary>
        /// プレゼント受取可能日時
        /// </summary>
        public int receivable_at;

        /// <summary>
        /// アイテムの数量
        /// </summary>
        public int quantity;

        /// <summary>
        /// アイテム種別
        /// </summary>
        public ItemCategory item_category_id;

        /// <summary>
        /// アイテムID
        /// </summary>
        public long item_id;

        public List<CardData> update_cards;
        
        public PresentType type;
        
        /// <summary>
        /// Shallow copy through MemberwiseClone, so the clone and the original share the same
        /// update_cards list.
        /// </summary>
        public PresentData Clone()
        {
            return (PresentData) MemberwiseClone();
        }

        public override string ToString()
        {
            return string.Format("item_category_id:{0}, item_id:{1}",item_category_id, item_id );
        }
    }

    /// <summary>
    /// プレゼントを受取る
    /// </summary>
    [Serializable]
    public class UpdatePresentEntity : BaseEntity<UpdatePresentEntity>
    {
        /// <summary>
        /// リクエストクラス
        /// </summary>
        [Serializable]
        public class Request : EntityRequest
        {
            /// <summary>
            /// プレゼントID
            /// </summary>
            public long gift_id;

            public override string ToString()
            {
                return string.Format("gift_id:{0}", gift_id);
            }

            /// <summary>
            /// The configured apiPath for UpdatePresentEntity is a format string whose {0} slot
            /// receives gift_id. For example, a path "gifts/{0}" with gift_id 42 would give
            /// "gifts/42".
            /// </summary>
            public override string ApiFullURL()
            {
                return string.Format(configs[typeof (UpdatePresentEntity)].apiPath, gift_id);
            }
        }

        /// <summary>
        /// プレゼントを受取る
        /// </summary>
        public PresentData gift;
    }
    
    /// <summary>
    /// 受取履歴のリスト
    /// </summary>
    [Serializable]
    public class PresentsHistoryEntity : BaseEntity<PresentsHistoryEntity>
    {
        /// <summary>
        /// リクエストクラス
        /// </summary>
        [Serializable]
        public class Request : EntityRequest
        {
            /// <summary>
            /// 所有所属ID
            /// </summary>
            public long id;

            public override string ToString()
            {
                return string.Format("id:{0}", id);
            }
        }
        
        /// <summary>
        /// Claim history reuses the PresentData shape.
        /// </summary>
        public List<PresentData> gifts;
    }
}
