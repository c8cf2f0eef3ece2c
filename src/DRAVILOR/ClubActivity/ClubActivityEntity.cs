/*
 * Groups the entities for request sheets and receivable requests. The list entities return
 * dictionaries keyed by string. Each action entity pairs its response fields with a Request that
 * either fills the configured API path through string.Format or, in SendRequestEntity, carries its
 * payload as a field. DeleteSendedRequestEntity has no response data, and
 * UpdataSendedRequestEntity reuses the challenge ResultData type.
 */
using System.Collections.Generic;
using Y3.Entities;
using DRAVILOR.Data;
using Y3.Data;

namespace DRAVILOR.ClubActivity
{
    public class ReceivableRequestEntity : BaseEntity<ReceivableRequestEntity>
    {
        public Dictionary<string, ClubActivityRequestData> activity_requests;
    }

    public class ReceivableRequestLockEntity : BaseEntity<ReceivableRequestLockEntity>
    {
        public bool locked;

        [System.Serializable]
        public class Request : EntityRequest
        {
            public string activity_request_id;

            public override string ToString()
            {
                return string.Format("id:{0}", activity_request_id);
            }

            /// <summary>
            /// Puts activity_request_id into {0} of the path template configured for
            /// ReceivableRequestLockEntity.
            /// </summary>
            public override string ApiFullURL()
            {
                return string.Format(configs[typeof(ReceivableRequestLockEntity)].apiPath, activity_request_id);
            }
        }
    }

    [System.Serializable]
    public class SendableRequestEntity : BaseEntity<SendableRequestEntity>
    {
        public Dictionary<string, SendableRequestData> activity_request_sheets;
    }

    public class SendedRequestEntity : BaseEntity<SendedRequestEntity>
    {
        public Dictionary<string, SendedRequestData> ordered_activity_request_sheets;
    }

    public class SendRequestEntity : BaseEntity<SendRequestEntity>
    {
        public SendedRequestData ordered_activity_request_sheet;

        public class Request : EntityRequest
        {
            /// <summary>
            /// Has the same name as the outer class's response field, so the request body and the
            /// reply both use ordered_activity_request_sheet.
            /// </summary>
            public BodyData ordered_activity_request_sheet;

            public Request(long user_activity_request_sheet_id)
            {
                // BodyData is a struct held in a field, so this writes the id straight into the
                // field rather than into a copy.
                this.ordered_activity_request_sheet.user_activity_request_sheet_id = user_activity_request_sheet_id;
            }
        }

        public struct BodyData
        {
            public long user_activity_request_sheet_id;
        }
    }

    public class DeleteSendedRequestEntity : BaseEntity<DeleteSendedRequestEntity>
    {
        // レスポンスデータはない

        public class Request : EntityRequest
        {
            public long ordered_activity_request_sheet_id;

            public Request(long ordered_activity_request_sheet_id)
            {
                this.ordered_activity_request_sheet_id = ordered_activity_request_sheet_id;
            }

            /// <summary>
            /// Formats the sheet id into {0} of the path template configured for
            /// DeleteSendedRequestEntity.
            /// </summary>
            public override string ApiFullURL()
            {
                return string.Format(configs[typeof(DeleteSendedRequestEntity)].apiPath, ordered_activity_request_sheet_id);
            }
        }
    }

    public class UpdataSendedRequestEntity : BaseEntity<UpdataSendedRequestEntity>
    {
        /// <summary>
        /// The reply carries the updated sheet and a ResultData, the same type that
        /// ChallengeResultEntity returns for a challenge outcome.
        /// </summary>
        public SendedRequestData ordered_activity_request_sheet;
        public ResultData result;

        public class Request : EntityRequest
        {
            public long ordered_activity_request_sheet_id;

            public Request(long ordered_activity_request_sheet_id)
            {
                this.ordered_activity_request_sheet_id = ordered_activity_request_sheet_id;
            }

            public override string ApiFullURL()
            {
                return string.Format(configs[typeof(UpdataSendedRequestEntity)].apiPath, ordered_activity_request_sheet_id);
            }
        }
    }
}
