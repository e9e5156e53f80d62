/*
 * Checks that Settings keeps values in a file inside a folder list under AppFullPath. A first
 * Settings object reads and sets values, and a second one built with the same folder list and name
 * reads them back. The test folder is removed afterwards whether or not the asserts pass.
 */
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
            // The file lies in a subfolder that does not exist yet, as at a station's first start.
            string folder = Path.Combine(Settings.AppFullPath, "SettingsTests");
            // A folder left by an earlier run is removed, so the settings file really starts out
            // missing.
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
            var subFolders = new List<string> { "SettingsTests" };
            try
            {
                var settings = new Settings(subFolders, "SettingsTests");
                // Asking for a missing key with default 7 is expected to store 7, as the reread
                // below passes 4 yet expects 7.
                Assert.Equal(7, settings.GetSetting("Doors", 7));
                settings.SetSetting("Station", "Rear left");
                settings.SaveSettings();

                var reread = new Settings(subFolders, "SettingsTests");
                Assert.Equal(7, reread.GetSetting("Doors", 4));
                Assert.Equal("Rear left", reread.GetSetting("Station", ""));
                // A key that was never set or saved still comes back as the default given.
                Assert.Equal(2.5, reread.GetSetting("Gap", 2.5));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void XmlSettingsFileIsWrittenAsXmlAndReadBack()
        {
            string folder = Path.Combine(Settings.AppFullPath, "XmlSettingsTests");
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
            var subFolders = new List<string> { "XmlSettingsTests" };
            try
            {
                var settings = new Settings(subFolders, "SettingsTests", "none", "xml");
                Assert.Equal(7, settings.GetSetting("Doors", 7));

                // No SaveSettings call comes between the two objects, so the test expects the 7
                // from the first read to reach the file anyway.
                var reread = new Settings(subFolders, "SettingsTests", "none", "xml");
                Assert.Equal(7, reread.GetSetting("Doors", 4));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
