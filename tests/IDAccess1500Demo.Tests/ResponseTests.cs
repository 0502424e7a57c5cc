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
            Response response = JsonConvert.DeserializeObject<Response>(answer);
            Assert.Equal(1, response.Response1);
            Assert.Equal("10.0.0.5", response.Data1.IP1);
            Assert.Equal("255.255.255.0", response.Data1.Mask1);
            Assert.Equal("10.0.0.1", response.Data1.Gateway1);
            Assert.Equal("10.0.0.2", response.Data1.DNS1);
            Assert.Equal("00:11:22:aa:bb:cc", response.Data1.MAC1);
        }

        [Fact]
        public void SetNetConfAnswerGivesResponse()
        {
            Response response = JsonConvert.DeserializeObject<Response>("{\"Command\":\"CMD_SetNetConf\",\"Response\":1}");
            Assert.Equal(1, response.Response1);
        }
    }
}
