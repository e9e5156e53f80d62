using System;
using System.Collections.Generic;
using System.IO;
using CalvoMex.EZAnything.Data;
using CalvoMex.EZAnything.Data.DynamicSettings;
using CalvoMex.EZAnything.Data.Models;
using CalvoMex.EZAnything.Data.SettingProfiles.Persistence;
using PLS.PLSSettings;
using Xunit;

namespace PLS.Tests.PLS
{
    public class PLSSettingsWrapperTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "PLS.Tests.PLS." + Guid.NewGuid().ToString("N")) + "/";

        public PLSSettingsWrapperTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void SettingsDataIsReadWithTheDefaultsPlsStartsWith()
        {
            // Settings.data as the wizard writes it: name=value lines.
            File.WriteAllLines(folder + "Settings.data", new[] { "Device=EnergyPod", "Input1=Barcode", "RensarenMode=True", "RensarenPort=none", "AisBoxSerialPort=COM3" });

            var settings = new PLSSettingsWrapper(new global::CalvoMex.Data.Settings(new List<string> { folder }, "Settings"));

            Assert.Equal("EnergyPod", settings.GetSetting<string>("Device", "Speed"));
            Assert.True(settings.GetSetting<bool>("RensarenMode", false));
            // A value that does not parse gives the default; a missing one gives it and is written.
            Assert.Equal(38102, settings.GetSetting<int>("RensarenPort", 38102));
            Assert.Equal("127.0.0.1", settings.GetSetting<string>("RensarenIPAddress", "127.0.0.1"));
            Assert.Equal("COM3", settings.GetSettingList<string>("AisBoxSerialPort", new List<string> { "" })[0]);
            Assert.Contains("RensarenIPAddress=127.0.0.1", File.ReadAllLines(folder + "Settings.data"));
        }

        [Fact]
        public void SpecModelTakesTheDeviceDefaultsAndThenItsDoorProfiles()
        {
            // The pod profiles kept for the doors; a radius is stored in thousandths of an inch.
            File.WriteAllText(folder + "EZAnythingDoors.json", @"[
                { ""UniqueID"": 1, ""Name"": ""Soft"", ""Settings"": [
                    { ""Key"": 2, ""Type"": ""System.Single"", ""Value"": 1250 },
                    { ""Key"": 85, ""Type"": ""System.Single"", ""Value"": 2.5 },
                    { ""Key"": 714, ""Type"": ""System.Boolean"", ""Value"": true } ] } ]");
            var settings = new PLSSettingsWrapper(new global::CalvoMex.Data.Settings(new List<string> { folder }, "Settings"))
            {
                PLSInstance = new ProfileManager(folder)
            };
            var model = new Model { IsLHFREnabled = true, LHFRSpeedPodProfile = "Soft", RHFRSpeedPodProfile = "Soft", TrunkSpeedPodProfile = "Missing" };
            var deviceDefaults = new DynamicSettingSet
            {
                new DynamicSetting { UniqueKey = (DynamicSettingInfo.Key)SettingUniqueKeyValues.Radius, Default = 1500f },
                new DynamicSetting { UniqueKey = (DynamicSettingInfo.Key)SettingUniqueKeyValues.LowerPerimeterTolerance, Default = 0.5f },
            };

            settings.OverwriteModelWithProfiles(new List<string> { "Soft", "Soft", "Missing", "" }, model, deviceDefaults);

            // The profile's values win over the defaults; a value it lacks keeps the default.
            Assert.Equal(1.25, model.LHFRRadius, 6);
            Assert.Equal(2.5, model.UpperTolerance(DoorLocation.LHFR), 6);
            Assert.Equal(0.5, model.LowerTolerance(DoorLocation.LHFR), 6);
            // The window is switched on only at a door that is enabled.
            Assert.True(model.IsLHFRWindowEnabled);
            Assert.False(model.IsRHFRWindowEnabled);
            // A profile name with no stored profile still takes the defaults.
            Assert.Equal(1.5, model.TrunkRadius, 6);
            Assert.Equal(0, model.LHRRRadius);
        }
    }
}
