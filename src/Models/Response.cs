using Newtonsoft.Json;

namespace IDAccess1500Demo.Models
{
    /// <summary>
    /// The reader's answer on TCP port 8001 to CMD_GetNetConf and CMD_SetNetConf.
    /// </summary>
    public class Response
    {
        [JsonProperty("Response")]
        public int Response1 { get; set; }

        [JsonProperty("Data")]
        public Data Data1 { get; set; }
    }

    public class Data
    {
        [JsonProperty("IP")]
        public string IP1 { get; set; }

        [JsonProperty("Mask")]
        public string Mask1 { get; set; }

        [JsonProperty("Gateway")]
        public string Gateway1 { get; set; }

        [JsonProperty("DNS")]
        public string DNS1 { get; set; }

        [JsonProperty("MAC")]
        public string MAC1 { get; set; }
    }
}
