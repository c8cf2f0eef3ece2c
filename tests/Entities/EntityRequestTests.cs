/*
 * Checks that EntityRequest.RequestJson serializes the public fields a subclass declares, reading
 * them back with LitJson.
 */
using LitJson;
using Xunit;
using Y3.Entities;

namespace Tests.Entities
{
    public class EntityRequestTests
    {
        class NameRequest : EntityRequest
        {
            /// <summary>
            /// The field names become the JSON keys exactly as written, underscores included.
            /// </summary>
            public string nickname = "Aki";
            public int quest_id = 7;
        }

        [Fact]
        public void RequestJsonCarriesEveryPublicFieldOfTheSubclass()
        {
            JsonData body = JsonMapper.ToObject(new NameRequest().RequestJson());
            Assert.Equal("Aki", (string)body["nickname"]);
            Assert.Equal(7, (int)body["quest_id"]);
        }
    }
}
