namespace IDAccess1500Demo.Util
{
    public static class Flags
    {
        public enum Flag { Request }

        /// <summary>
        /// The text of the "Data" field of a broadcast: the flag's name.
        /// </summary>
        public static string GetDataString(Flag flag)
        {
            return flag.ToString();
        }
    }
}
