/*
 * Checks that the layout manager reads a visual-settings file, takes changes to grid size and
 * mode, and writes files that the plain settings reader understands. The test writes a known
 * layout into a fresh temporary folder and reads it through InterfaceManager. It then changes
 * columns, rows, the grid flag and the chart grid, saves, and reads both files back with the plain
 * settings reader.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RendaBex.Core.Interface;
using Xunit;

namespace PLS.Tests.Wizard
{
    // The catalogue entries (PlsControls) hold WPF pictures, so Mono can't make them; the layout
    // here comes from the file, as a profile brings it.
    public class InterfaceTests : IDisposable
    {
        /// <summary>
        /// A GUID in the name keeps runs apart, and the test creates the folder itself.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "PLS.Tests.Wizard." + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void VisualSettingsWrittenByInterfaceManagerListTheControlsWithTheirCellsAsPlsReadsThem()
        {
            Directory.CreateDirectory(folder);
            string visual = Path.Combine(folder, "VisualSettings.data");
            // PLS's own default layout (006 MainWindow.RefreshUI) with the wizard's mode.
            File.WriteAllLines(visual, new[]
            {
                "Columns=1;2;1;1;1;1;", "Rows=1;1;1;1;1;1;", "NumberOfControls=3",
                "Control1=ActiveModelControl,1,0,2,1", "Control2=PopupChartsButtonControl,5,0,1,1,Control Panel",
                "Control3=ServerConnectionIconControl, 5, 5, 1, 1", "Mode=Auto", "ParentWindow=none",
            });

            InterfaceManager manager = new InterfaceManager { InterfaceDataPath = visual, GraphsDataPath = Path.Combine(folder, "PopupWindowChartsSettings.data") };
            Assert.True(manager.ReReadInterfaceData());
            // Six entries in Columns give a count of six, which is kept as a string.
            Assert.Equal("6", manager.ColCount);
            Assert.True(manager.AutoMode);
            manager.ColCount = "7";
            manager.RowCount = "5";
            manager.ShowGrid = true;
            manager.GraphsColCount = "2";
            Assert.True(manager.SaveAllFiles());

            var file = new global::CalvoMex.Data.Settings(new List<string> { folder }, "VisualSettings");
            // The saved mode holds both the automatic mode and the grid flag, so it is checked by
            // substring after lower-casing.
            string mode = file.GetSetting<string>("Mode", "Production").ToLower();
            Assert.Contains("auto", mode);
            Assert.Contains("grid", mode);
            // The six widths read in are kept, and the added seventh column takes width 1.
            Assert.Equal(new[] { "1", "2", "1", "1", "1", "1", "1" }, file.GetSetting<string>("Columns", "").Trim(';').Split(';'));
            // Lowering the row count to five drops the sixth row.
            Assert.Equal(5, file.GetSetting<string>("Rows", "").Trim(';').Split(';').Length);
            Assert.Equal(3, file.GetSetting<int>("NumberOfControls", 0));
            // type, column, row, column span, row span, extra data
            Assert.Equal(new[] { "ActiveModelControl", "1", "0", "2", "1" }, file.GetSetting<string>("Control1", "").Split(','));
            // Extra data after the spans is written back as well.
            Assert.Equal(new[] { "PopupChartsButtonControl", "5", "0", "1", "1", "Control Panel" }, file.GetSetting<string>("Control2", "").Split(','));
            Assert.Equal("none", file.GetSetting<string>("ParentWindow", ""));

            var graphs = new global::CalvoMex.Data.Settings(new List<string> { folder }, "PopupWindowChartsSettings");
            // The chart column count of 2 is saved to its own file.
            Assert.Equal(2, graphs.GetSetting<string>("Columns", "").Trim(';').Split(';').Length);
        }
    }
}
