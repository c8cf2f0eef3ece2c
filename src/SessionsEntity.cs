/*
 * Serializable entity with a unixtime, code, session_id and gk_key, whose strings default to
 * empty, plus a nested Reqeust carrying a uuid.
 */
#pragma warning disable 618, 1591

using P31RestKit;
using Y3.Entities;

[System.Serializable]
public class SessionsEntity : BaseEntity<SessionsEntity>
{

    public int unixtime;

    public string code = string.Empty;

    public string session_id = string.Empty;

    public string gk_key = string.Empty;

    [System.Serializable]
    public class Reqeust : EntityRequest
    {
        public string uuid;
    } // Reqeust

} // SessionsEntity
