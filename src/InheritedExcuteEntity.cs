/*
 * Serializable entity holding a uuid, with a nested Request that carries a code, an
 * inherited_password and a uuid.
 */
#pragma warning disable 618, 1591

using P31RestKit;
using Y3.Entities;

[System.Serializable]
public class InheritedExcuteEntity : BaseEntity<InheritedExcuteEntity>
{

    public string uuid;

    public class Request : EntityRequest
    {
        public string code;
        public string inherited_password;
        public string uuid;
    } // Request

} // InheritedExcuteEntity
