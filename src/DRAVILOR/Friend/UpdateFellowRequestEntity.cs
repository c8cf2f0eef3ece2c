/*
 * Describes updating a friend request's status. The Request puts the request id into the
 * configured API path and carries the new status in a fellow_request body.
 */
using UnityEngine;
using System;
using Y3.Entities;

namespace DRAVILOR.Friend
{
    [Serializable]
    public class UpdateFellowRequestEntity : BaseEntity<UpdateFellowRequestEntity>
    {
        public FellowRequestData fellow_request;

        public class Request : EntityRequest
        {
            public long id;
            public BodyData fellow_request;

            public Request(long id, FellowRequestStatus status)
            {
                this.id = id;
                // BodyData is a struct, so its status can be set in place without creating the
                // body first.
                fellow_request.status = status;
            }

            public override string ToString()
            {
                return string.Format("id:{0}", id);
            }

            public override string ApiFullURL()
            {
                Config config = configs[typeof(UpdateFellowRequestEntity)];

                // Logs the formatted path before returning it.
                Debug.Log(string.Format(config.apiPath, id));

                return string.Format(config.apiPath, id);
            }
        }

        public struct BodyData
        {
            public FellowRequestStatus status;
        }
    }
}
