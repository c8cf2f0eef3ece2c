/*
 * Serializable entity with a unixtime, uuid, session_id and code, plus a nested Request carrying a
 * uuid; its strings start empty rather than null.
 */
#pragma warning disable 618, 1591

using P31RestKit;
using Y3.Entities;

[System.Serializable]
public class RegistrationsEntity : BaseEntity<RegistrationsEntity>
{

    public int unixtime;

    public string uuid = string.Empty;

    public string session_id = string.Empty;

    public string code = string.Empty;

    [System.Serializable]
    public class Request : EntityRequest
    {
        public string uuid = string.Empty;
    } // Request

} // RegistrationsEntity
