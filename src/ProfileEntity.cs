/*
 * Profile update entity. The response holds the profile data, and the request sends a nested body
 * with the new nickname and comment.
 */
using System;
using Y3;
using Y3.Data;
using Y3.Entities;

[Serializable]
public class ProfileEntity : BaseEntity<ProfileEntity>
{
    public ProfileData profile;

    [Serializable]
    public class Request : EntityRequest
    {
        public Body profile;

        public Request(string nickname, string comment)
        {
            // Body is a struct, so the field already exists and the constructor can fill its
            // members directly without creating it.
            profile.nickname = nickname;
            profile.comment = comment;
        }

        public struct Body
        {
            /// <param name="nickname">Nickname.</param>
            public string nickname;

            /// <param name="comment">Comment.</param>
            public string comment;
        }
    }
}
