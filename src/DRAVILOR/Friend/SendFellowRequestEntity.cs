/*
 * Describes sending a friend request. The response holds the created FellowRequestData, and the
 * Request puts user_id into this entity's configured API path, with ToString giving a short
 * "user_id:<id>" text.
 */
using UnityEngine;
using System;
using Y3.Entities;

namespace DRAVILOR.Friend
{
    [Serializable]
    public class SendFellowRequestEntity : BaseEntity<SendFellowRequestEntity>
    {
        public FellowRequestData fellow_request;

        [Serializable]
        public class Request : EntityRequest
        {
            public string user_id;

            public Request(string userId)
            {
                user_id = userId;
            }

            public override string ToString()
            {
                return string.Format("user_id:{0}", user_id);
            }

            public override string ApiFullURL()
            {
                return string.Format(configs[typeof(SendFellowRequestEntity)].apiPath, user_id);
            }
        }
    }
}
