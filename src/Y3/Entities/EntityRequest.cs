/*
 * Base request type that serializes itself to JSON with LitJson; subclasses supply the API URL.
 */
using Y3.Entities;

namespace Y3.Entities
{
    public class EntityRequest
	{
        public EntityRequest()
		{

		}

		public virtual string RequestJson()
		{
			return LitJson.JsonMapper.ToJson( this );
		}

		public virtual string ApiFullURL()
		{
			return string.Empty;
		}
    }
}
