/*
 * Deserializes literal reader answers into Response with Json.NET. The full CMD_GetNetConf answer
 * must fill every Data field. The shorter CMD_SetNetConf answer, which has no Data object, must
 * still set the code.
 */
using IDAccess1500Demo.Models;
using Newtonsoft.Json;
using Xunit;

namespace IDAccess1500Demo.Tests
{
    public class ResponseTests
    {
        [Fact]
        public void GetNetConfAnswerFillsData()
        {
            string answer = "{\"Command\":\"CMD_GetNetConf\",\"Data\":{\"IP\":\"10.0.0.5\",\"Mask\":\"255.255.255.0\","
                + "\"Gateway\":\"10.0.0.1\",\"DNS\":\"10.0.0.2\",\"MAC\":\"00:11:22:aa:bb:cc\"},\"Response\":1}";
            // The JsonProperty attribute maps the JSON "Response" key to ResponseCode. "Command"
            // has no matching property, so Json.NET skips it by default.
            Response response = JsonConvert.DeserializeObject<Response>(answer);
            Assert.Equal(1, response.ResponseCode);
            Assert.Equal("10.0.0.5", response.Data.IP);
            Assert.Equal("255.255.255.0", response.Data.Mask);
            Assert.Equal("10.0.0.1", response.Data.Gateway);
            Assert.Equal("10.0.0.2", response.Data.DNS);
            Assert.Equal("00:11:22:aa:bb:cc", response.Data.MAC);
        }

        [Fact]
        public void SetNetConfAnswerGivesResponse()
        {
            // With no Data key, Json.NET leaves response.Data null, so only ResponseCode can be
            // read here.
            Response response = JsonConvert.DeserializeObject<Response>("{\"Command\":\"CMD_SetNetConf\",\"Response\":1}");
            Assert.Equal(1, response.ResponseCode);
        }
    }
}
