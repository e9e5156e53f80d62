/*
 * Checks that the settings wizard's manager reads a settings file, takes edits, and writes a file
 * that the program's own settings reader understands. Each test seeds Settings.data in a fresh
 * temporary folder and edits it through SettingsManager. It then writes with CreateTempFile
 * followed by CopyOver, in that order. The result is read back both by a second manager and by the
 * plain settings reader, which checks names, stored values, and lines the wizard leaves untouched.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RendaBex.Model;
using Xunit;

namespace PLS.Tests.Wizard
{
    public class SettingsTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "PLS.Tests.Wizard." + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void SettingsDataWrittenBySettingsManagerIsReadBackWithItsValuesUnderPlsNames()
        {
            // The trailing separator matters because file names are appended to this path by plain
            // concatenation.
            string settingsFolder = Path.Combine(folder, "Settings") + "/";
            Directory.CreateDirectory(settingsFolder);
            // A line the wizard does not edit, as PLS's own settings file holds them.
            File.WriteAllLines(settingsFolder + "Settings.data", new[] { "RensarenMode=True", "Output1=CSV" });

            SettingsManager manager = new SettingsManager { SettingsFolder = settingsFolder, TempFolder = Path.Combine(folder, "Temp") + "/" };
            Assert.True(manager.ReReadSettingsFile());
            // Output1=CSV from the seeded file shows up as the CSV output flag.
            Assert.True(manager.Setting.OutputIsCSV);
            manager.DeviceIsEZSpeed = false;
            manager.DeviceIsEZEnergy = true;
            // The unit lists are rebuilt after the switch to the energy device, so the indexes set
            // next refer to the energy lists.
            manager.PopulateEnergySpeedUnits();
            manager.Setting.SelectedSpeedIndex = 4;
            manager.Setting.SelectedForceIndex = 2;
            manager.Setting.SelectedGapTxt = "1.00";
            manager.Setting.ExportPath = "/exports";
            manager.Setting.InspectString = "$$Vin$$ $$LHFRAverage$$";
            manager.Setting.InputIsBarcode = true;
            manager.Setting.OutputIsCSV = false;
            manager.Setting.OutputIsQDA = true;
            manager.Setting.KeepOldDataIndex = 1;
            manager.Setting.SelectedVinDisplay = 5;
            // Moving the fifth door to the front is checked below as Hood coming first.
            manager.DoorList.Move(4, 0);
            // The temporary file is written first, and CopyOver then puts it in place of
            // Settings.data.
            Assert.True(manager.CreateTempFile());
            Assert.True(manager.CopyOver());

            // A second manager with no temp folder only reads, which shows the values came from
            // the file.
            SettingsManager back = new SettingsManager { SettingsFolder = settingsFolder };
            Assert.True(back.ReReadSettingsFile());
            Assert.True(back.DeviceIsEZEnergy);
            Assert.False(back.DeviceIsEZSpeed);
            Assert.Equal("J", back.SpeedUnits[back.Setting.SelectedSpeedIndex].Name);
            Assert.Equal("kg", back.ForceUnits[back.Setting.SelectedForceIndex].Name);
            Assert.Equal("1.00", back.Setting.SelectedGapTxt);
            // Setting the gap text is expected to switch the gap flag on.
            Assert.True(back.Setting.GapEnabled);
            Assert.Equal("/exports", back.Setting.ExportPath);
            Assert.Equal("$$Vin$$ $$LHFRAverage$$", back.Setting.InspectString);
            Assert.True(back.Setting.InputIsBarcode);
            Assert.False(back.Setting.OutputIsCSV);
            Assert.True(back.Setting.OutputIsQDA);
            Assert.Equal(1, back.Setting.KeepOldDataIndex);
            Assert.Equal(5, back.Setting.SelectedVinDisplay);
            Assert.Equal("Hood,Left Front,Left Rear,Right Front,Right Rear,Trunk", string.Join(",", back.DoorList));

            // As PLS reads the file: CalvoMex.Data.Settings names, and every Input/Output line.
            var file = new global::CalvoMex.Data.Settings(new List<string> { settingsFolder }, "Settings");
            // Single throws when a name is missing or repeated, so each name must appear exactly
            // once.
            Func<string, string> value = name => file.AllSettings.Single(s => s.Name == name).Value;
            Assert.Equal("Energy", value("Device"));
            Assert.Equal("1.00", value("Gap Tolerance"));
            // Units are stored under the file's own codes, not as the list indexes set above.
            Assert.Equal("8", value("SpeedUnits"));
            Assert.Equal("11", value("ForceUnits"));
            // KeepOldDataIndex 1 is written as No.
            Assert.Equal("No", value("KeepOldData"));
            Assert.Equal("12", value("VinStart"));
            Assert.Equal("$$Vin$$ $$LHFRAverage$$", value("InspFormatString"));
            // The seeded line that the wizard does not edit is kept.
            Assert.Equal("True", value("RensarenMode"));
            string[] lines = File.ReadAllLines(settingsFolder + "Settings.data");
            // Only one Input line has a value, and among the Output lines only QDA does, so
            // clearing the CSV output leaves no value behind.
            Assert.Equal(new[] { "Barcode" }, lines.Where(l => l.Contains("Input")).Select(l => l.Split('=').Last()).Where(v => v != ""));
            Assert.Equal(new[] { "QDA" }, lines.Where(l => l.Contains("Output")).Select(l => l.Split('=').Last()).Where(v => v != ""));
        }

        [Fact]
        public void TheCsvOutputTurnsOnPlsDailyExportAndOnlyTheChosenPortsAreWrittenByName()
        {
            string settingsFolder = Path.Combine(folder, "Settings") + "/";
            Directory.CreateDirectory(settingsFolder);
            // The seeded file has automatic export turned off.
            File.WriteAllLines(settingsFolder + "Settings.data", new[] { "AutoExport=False" });

            SettingsManager manager = new SettingsManager { SettingsFolder = settingsFolder, TempFolder = Path.Combine(folder, "Temp") + "/" };
            Assert.True(manager.ReReadSettingsFile());
            // The file names no AIS box port, so none is selected (the port list is a WMI query,
            // which Mono lacks; on Windows the list would offer the machine's ports).
            Assert.Equal(-1, manager.Setting.SelectedComPort);
            // As the integration tab sets them: the CSV "Out" box and an entry of the port list.
            manager.Setting.OutputIsCSV = true;
            // The entry text has a description after the port name, and only the name should be
            // written.
            manager.Setting.SelectedScannerComString = "COM3 - USB Serial Device (COM3)";
            Assert.True(manager.CreateTempFile());
            Assert.True(manager.CopyOver());

            // PLS reads AutoExport for its daily CSV export and opens ScannerCOM as a port name.
            var file = new global::CalvoMex.Data.Settings(new List<string> { settingsFolder }, "Settings");
            // Turning on CSV output switches AutoExport on.
            Assert.True(file.GetSetting<bool>("AutoExport", false));
            Assert.Equal("COM3", file.GetSetting<string>("ScannerCOM", "COM1"));
            // PLS would open any AisBoxSerialPort as the AIS box.
            Assert.DoesNotContain(file.AllSettings, s => s.Name == "AisBoxSerialPort");
        }
    }
}
