/*
 * Holds the response for pending friend requests: a string-keyed dictionary of FellowRequestData,
 * each with its id, status, creation time and the sending user's info.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Y3.Entities;
using DRAVILOR.Data;
using Y3.Data;

namespace DRAVILOR.Friend
{
    [Serializable]
    public class FellowRequestEntity : BaseEntity<FellowRequestEntity>
    {
        public Dictionary<string, FellowRequestData> fellow_requests;
    }

    public class FellowRequestData
    {
        public long id;
        public FellowRequestStatus status;
        public int created_at;
        public UserInfoData from_user;
    }
}
