/*
 * Holds the friend-list response as a string-keyed dictionary of each friend's UserInfoData.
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
    public class FriendEntity : BaseEntity<FriendEntity>
    {
        public Dictionary<string, UserInfoData> fellowships;
    }
}
