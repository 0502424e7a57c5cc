using System.Text.RegularExpressions;

namespace IDAccess1500Demo.Util
{
    public static class Matcher
    {
        /// <summary>
        /// Four dot-separated decimal numbers from 0 to 255.
        /// </summary>
        public static bool isIPConsistent(string input)
        {
            string part = "(25[0-5]|2[0-4][0-9]|1[0-9][0-9]|[1-9]?[0-9])";
            return Regex.IsMatch(input, "^" + part + "(\\." + part + "){3}$");
        }

        /// <summary>
        /// Six colon-separated pairs of hex digits.
        /// </summary>
        public static bool isMACConsistent(string input)
        {
            return Regex.IsMatch(input, "^[0-9A-Fa-f]{2}(:[0-9A-Fa-f]{2}){5}$");
        }
    }
}
