/*
 * Fetches the outcome of a challenge. The Request puts activity_challenge_id into the entity's
 * configured API path, and the reply's result field is read into ResultData with its nested
 * Familiarity. UpdataSendedRequestEntity in the same namespace reuses ResultData.
 */
namespace DRAVILOR.ClubActivity
{
    public class ChallengeResultEntity : Y3.Entities.BaseEntity<ChallengeResultEntity>
    {
        public ResultData result;

        /// <summary>
        /// チャレンジ結果取得のリクエスト
        /// </summary>
        public class Request : Y3.Entities.EntityRequest
        {
            public long activity_challenge_id;

            public override string ToString()
            {
                return string.Format("id:{0}", activity_challenge_id);
            }

            /// <summary>
            /// Substitutes activity_challenge_id for the {0} placeholder in the path template
            /// registered in configs for ChallengeResultEntity.
            /// </summary>
            public override string ApiFullURL()
            {
                
                return string.Format(configs[typeof(ChallengeResultEntity)].apiPath, activity_challenge_id);
            }
        }
    }

    public class ResultData
    {
        public long challenge_id;
        public bool big_hit;
        public string item_name;
        public int quantity;
        public long item_category_id;
        public bool giftbox;
        public long master_id;
        public int unit_exp;
        public Familiarity familiarity;
    }

    public class Familiarity
    {
        public int exp;
        public int before;
        public int after;
    }
}
