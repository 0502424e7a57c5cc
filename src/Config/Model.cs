namespace IDAccess1500Demo.Config
{
    /// <summary>
    /// Settings read from settings.json at start.
    /// </summary>
    public class Model
    {
        public string portDevice { get; set; }
        public string portServer { get; set; }
        public string IP { get; set; }
        public string test { get; set; }
    }
}
