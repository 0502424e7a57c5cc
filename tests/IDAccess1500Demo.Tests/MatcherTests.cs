/*
 * Table-driven xUnit theories for both matchers. Each InlineData row pairs an input with whether
 * it should match. The rows cover too few and too many parts, an octet above 255, a letter, an
 * empty octet, a non-hex digit and mixed-case hex.
 */
using IDAccess1500Demo.Util;
using Xunit;

namespace IDAccess1500Demo.Tests
{
    public class MatcherTests
    {
        [Theory]
        [InlineData("192.168.0.10", true)]
        [InlineData("255.255.255.0", true)]
        [InlineData("192.168.0", false)]
        [InlineData("192.168.0.10.1", false)]
        [InlineData("192.168.256.10", false)]
        [InlineData("192.168.a.10", false)]
        [InlineData("192..0.10", false)]
        public void IPConsistency(string ip, bool expected)
        {
            Assert.Equal(expected, Matcher.isIPConsistent(ip));
        }

        [Theory]
        [InlineData("00:1A:2b:3C:4d:5E", true)]
        [InlineData("00:1A:2B:3C:4D", false)]
        [InlineData("00:1A:2B:3C:4D:5G", false)]
        [InlineData("00:1A:2B:3C:4D:5E0", false)]
        public void MACConsistency(string mac, bool expected)
        {
            Assert.Equal(expected, Matcher.isMACConsistent(mac));
        }
    }
}
