using IDAccess1500Demo.Config;
using Newtonsoft.Json;
using System;
using System.IO;

namespace IDAccess1500Demo.Util
{
    public static class Lib
    {
        /// <summary>
        /// Reads settings.json from the program's folder; null when it is missing or can't be read.
        /// </summary>
        public static Model getSettingsFromJson()
        {
            try
            {
                string path = Path.Combine(AppContext.BaseDirectory, "settings.json");
                return JsonConvert.DeserializeObject<Model>(File.ReadAllText(path));
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
