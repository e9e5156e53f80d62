using System.Collections.Generic;
using System.IO;
using CalvoMex.Data;
using Xunit;

namespace PLS.Tests.CalvoMex
{
    public class SettingsTests
    {
        [Fact]
        public void SettingsFileKeepsDefaultsAndSetValues()
        {
            string path = Path.Combine(Settings.AppFullPath, "SettingsTests.data");
            File.Delete(path);
            try
            {
                var settings = new Settings(new List<string>(), "SettingsTests");
                Assert.Equal(7, settings.GetSetting("Doors", 7));
                settings.SetSetting("Station", "Rear left");
                settings.SaveSettings();

                var reread = new Settings(new List<string>(), "SettingsTests");
                Assert.Equal(7, reread.GetSetting("Doors", 4));
                Assert.Equal("Rear left", reread.GetSetting("Station", ""));
                Assert.Equal(2.5, reread.GetSetting("Gap", 2.5));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
