/*
 * A plain pair of MAC and IP strings, with no checks.
 */
namespace IDAccess1500Demo.Models.MACIp
{
    public class MACIpPair
    {
        public string MAC { get; set; }
        public string IP { get; set; }
    }
}
