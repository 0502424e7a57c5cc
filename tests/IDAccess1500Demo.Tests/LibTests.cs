/*
 * Loads the settings.json that ships next to the test binaries and checks its four values. It then
 * moves the file away, expects the loader to return null, and moves the file back.
 */
using IDAccess1500Demo.Config;
using IDAccess1500Demo.Util;
using System;
using System.IO;
using Xunit;

namespace IDAccess1500Demo.Tests
{
    public class LibTests
    {
        [Fact]
        public void ShippedSettingsLoadAndMissingFileGivesNull()
        {
            Model model = Lib.getSettingsFromJson();
            Assert.Equal("8002", model.portDevice);
            Assert.Equal("8003", model.portServer);
            Assert.Equal("127.0.0.1", model.IP);
            // This checks only the shape of the value: an optional L, then either twelve or six
            // characters that are each 0 or 1.
            Assert.Matches("^[L]?([01]{12}|[01]{6})$", model.test);

            string path = Path.Combine(AppContext.BaseDirectory, "settings.json");
            // The rename goes in a finally block, so the file is restored even when the null
            // assertion fails.
            File.Move(path, path + ".away");
            try
            {
                Assert.Null(Lib.getSettingsFromJson());
            }
            finally
            {
                File.Move(path + ".away", path);
            }
        }
    }
}
