/*
 * Describes the request for removing a friend. Its Request holds the target user_id and builds the
 * endpoint by putting that id into the API path configured for this entity type.
 */
using UnityEngine;
using System;
using Y3.Entities;

namespace DRAVILOR.Friend
{
    [Serializable]
    public class DeleteFriendEntity : BaseEntity<DeleteFriendEntity>
    {
        [Serializable]
        public class Request : EntityRequest
        {
            public string user_id;

            public Request(string userid)
            {
                this.user_id = userid;
            }

            public override string ApiFullURL()
            {
                return string.Format(configs[typeof(DeleteFriendEntity)].apiPath, user_id);
            }
        }
    }
}
