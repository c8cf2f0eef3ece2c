/*
 * Describes the enhancement response, holding the upgraded accessory and a brave_coin amount, and
 * its Request, whose URL puts the accessory id into the configured API path and whose body carries
 * the requested level.
 */
using biscuit.Network;
using Y3.Entities;
using Y3.Data;

[System.Serializable]
public class AccessoryEnhancementResultEntity : BaseEntity<AccessoryEnhancementResultEntity>
{
    public AccessoryData accessory;

    public int brave_coin;

    [System.Serializable]
    public class Request : EntityRequest
    {
        public long id;

        public Body accessory;

        public Request(long id, int level)
        {
            this.id = id;
            // Body is a struct, so its field can be set here without creating it first.
            this.accessory.level = level;
        }

        public override string ApiFullURL()
        {
            return string.Format(configs[typeof(AccessoryEnhancementResultEntity)].apiPath, id);
        }
    }

    public struct Body
    {
        public int level;
    }
}
