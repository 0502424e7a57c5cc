using Newtonsoft.Json;

namespace IDAccess1500Demo.Models
{
    /// <summary>
    /// The reader's answer on TCP port 8001 to CMD_GetNetConf and CMD_SetNetConf.
    /// </summary>
    public class Response
    {
        [JsonProperty("Response")]
        public int ResponseCode { get; set; }

        public Data Data { get; set; }
    }

    public class Data
    {
        public string IP { get; set; }

        public string Mask { get; set; }

        public string Gateway { get; set; }

        public string DNS { get; set; }

        public string MAC { get; set; }
    }
}
