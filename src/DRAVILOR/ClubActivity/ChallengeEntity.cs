/*
 * Describes the data sent and received when a challenge starts. A Request wraps a ChallengeBody
 * that names the activity request and the slot's two user card ids, and the reply's challenge
 * field holds a ResponceData record. The types are Serializable, so their public fields can be
 * serialized.
 */
using Y3.Entities;
using System;

namespace DRAVILOR.ClubActivity
{
    [Serializable]
    public class ChallengeEntity : BaseEntity<ChallengeEntity>
    {
        public ResponceData challenge;

        /// <summary>
        /// チャレンジのリクエスト
        /// </summary>
        [Serializable]
        public class Request : EntityRequest {
            public ChallengeBody challenge;

            /// <summary>
            /// Reads challenge.activity_request_id, so challenge must be assigned before this is
            /// called, or it throws NullReferenceException.
            /// </summary>
            public override string ToString()
            {
                return string.Format("activity_request_id:{0}", challenge.activity_request_id);
            }
        }

        /// <summary>
        /// チャレンジのリクエストに必要なデータ
        /// </summary>
        [Serializable]
        public class ChallengeBody
        {
            public string activity_request_id;
            public ActivityPairData activity_slot;
        }

        /// <summary>
        /// チャレンジのリクエストに必要なデータのサブデータ
        /// </summary>
        [Serializable]
        public class ActivityPairData
        {
            public long id;
            public long primary_user_card_id;
            public long secondary_user_card_id;

        }

    }

    /// <summary>
    /// Declared at namespace level, not nested, so other code refers to it as ResponceData
    /// directly.
    /// </summary>
    [Serializable]
    public class ResponceData
    {
        public long id;
        public int termination_time;
        public string activity_request_id;
        public long activity_slot_id;
    }
}
