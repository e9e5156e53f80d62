/*
 * Writes a two-shift chart through ShiftChartManager to a temporary workbook, then reads the first
 * sheet back with ExcelDataReader as plain rows and walks them in the order PLS expects. A second
 * manager then loads the same file through GetChartData to check the parsed result.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Excel;
using RendaBex.Model;
using Xunit;

namespace PLS.Tests.Wizard
{
    public class ShiftChartTests : IDisposable
    {
        /// <summary>
        /// A new GUID per test instance keeps runs apart, and Dispose removes the file afterwards.
        /// </summary>
        private readonly string file = Path.Combine(Path.GetTempPath(), "PLS.Tests.Wizard." + Guid.NewGuid().ToString("N") + ".xlsx");

        public void Dispose()
        {
            File.Delete(file);
        }

        [Fact]
        public void ShiftChartWrittenByTheWizardGivesPlsItsShiftsDaysAndDates()
        {
            ShiftChartManager manager = new ShiftChartManager { ShiftChartPath = file };
            DateTime start = new DateTime(2026, 3, 2);
            // The dates are passed as dd/MM/yyyy strings, giving a five-day range; the shift
            // names, start times and end times are matched by list index.
            manager.SaveShiftData(start.ToString("dd/MM/yyyy"), start.AddDays(4).ToString("dd/MM/yyyy"),
                new List<string> { "Early", "Late" }, new List<string> { "06:00", "14:00" }, new List<string> { "14:00", "22:00" });
            manager.NumberOfDays = "3";
            Assert.True(manager.WriteChart());

            // As PLS's ShiftBarControl.LoadShiftGraphData reads it: a heading row, the shifts up to
            // "Graph By", then by position the graph mode, the days, the start and end dates.
            object[][] rows;
            using (FileStream stream = File.Open(file, FileMode.Open, FileAccess.Read))
            {
                rows = ExcelReaderFactory.CreateOpenXmlReader(stream).AsDataSet().Tables[0].Rows.Cast<DataRow>().Select(r => r.ItemArray).ToArray();
            }
            int rowId = 1;
            List<string> shifts = new List<string>();
            // Row 0 is the heading, so the scan starts at 1; with two shifts rowId ends at 3, the
            // "Graph By" row.
            for (int i = 1; rows[i][0].ToString() != "" && rows[i][0].ToString() != "Number Of Days"; i++)
            {
                if (rows[i][0].ToString() == "Graph By") break;
                // Time cells come back as date values, so each is formatted to HH:mm, e.g. "Early
                // 06:00-14:00".
                shifts.Add(rows[i][0] + " " + Convert.ToDateTime(rows[i][1]).ToString("HH:mm") + "-" + Convert.ToDateTime(rows[i][2]).ToString("HH:mm"));
                rowId++;
            }
            Assert.Equal(new[] { "Early 06:00-14:00", "Late 14:00-22:00" }, shifts);
            // Post-increment checks the graph mode, then moves rowId to the days row.
            Assert.Equal("Number", rows[rowId++][1].ToString());
            Assert.Equal(3, Convert.ToInt32(rows[rowId][1]));
            Assert.Equal(start, (DateTime)rows[rowId + 1][1]);
            Assert.Equal(start.AddDays(4), (DateTime)rows[rowId + 2][1]);

            ShiftChartManager back = new ShiftChartManager { ShiftChartPath = file };
            Assert.True(back.GetChartData());
            Assert.Equal("Late", back.ChartData[1].ShiftNumber);
            Assert.Equal(start.AddDays(4), back.EndDate);
            Assert.False(back.ShiftChartDateRangeOption);
        }
    }
}
