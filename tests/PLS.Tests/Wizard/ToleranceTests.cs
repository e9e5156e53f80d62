/*
 * Drives the tolerance wizard's ToleranceManager and CarModelSheet against a real spec workbook.
 * Each result is checked twice: through CarModelSheet's own reading, and through PlsTable, which
 * reads the limit tables as PLS does. The constructor deletes any spec so every test starts
 * without one, and Dispose deletes it again. The xUnit collection keeps tests that share this file
 * from running in parallel. Models are added with AddSedan or written by hand with ClosedXML,
 * saved through the manager, and then reopened with XLWorkbook to inspect the cells.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using RendaBex.Core.Tolerance;
using RendaBex.Model;
using Xunit;

namespace PLS.Tests.Wizard
{
    // The wizard's spec is PLS\spec.xlsx under the public documents (under Mono, with MONO_IOMAP,
    // /CalvoMex/PLS/spec.xlsx). WorkBook's reading and deleting show DevExpress message boxes,
    // which Mono can't load, so the spec is read back through CarModelSheet, as WorkBook reads
    // each sheet, and the ToleranceManager is made while there is no spec.
    [Collection("Wizard spec")]
    public class ToleranceTests : IDisposable
    {
        /// <summary>
        /// An empty sheet is built only to learn the spec's path, which the constructor and Dispose
        /// use.
        /// </summary>
        private readonly string spec = new CarModelSheet(false, 0, "", "").ToleranceDataPath;

        public ToleranceTests()
        {
            // The folder is the part of the path before its last backslash and is created if
            // absent; any spec from an earlier test is then deleted.
            Directory.CreateDirectory(spec.Substring(0, spec.LastIndexOf('\\')));
            File.Delete(spec);
        }

        public void Dispose()
        {
            File.Delete(spec);
        }

        [Fact]
        public void CarModelAddedAndSavedIsReadBackWithItsVinMaskAndAgeTolerancesAsPlsReadsThem()
        {
            ToleranceManager manager = new ToleranceManager();
            CarModelSheet car = AddSedan(manager);
            // A car added under a tab name the list holds is dropped, and the held one stays selected.
            manager.AddnewCarToWorkBook(false, "Sedan", "Sedan 2 door");
            Assert.Same(car, manager.SelectedWorkbook.SelectedCarModel);
            Assert.True(manager.Save());

            // A fresh sheet reading the saved spec by tab name shows what the wizard itself would
            // load.
            CarModelSheet read = new CarModelSheet(true, 2, "Sedan", "");
            Assert.Equal("Sedan", read.TabName);
            Assert.Equal("Sedan 4 door", read.DisplayName);
            Assert.Equal(car.VinMask, read.VinMask);
            // Ages and limits come back as the strings they were given, in age order; the distinct
            // LW (1.5, 2) and LT (1, 1.5) values show the two lower limits are not swapped.
            Assert.Equal(new[] { "0", "30" }, read.LFDoorSet.Select(s => s.Age));
            Assert.Equal(new[] { "6.5", "7.5" }, read.LFDoorSet.Select(s => s.UT));
            Assert.Equal(new[] { "5.5", "6" }, read.LFDoorSet.Select(s => s.UW));
            Assert.Equal(new[] { "1.5", "2" }, read.LFDoorSet.Select(s => s.LW));
            Assert.Equal(new[] { "1", "1.5" }, read.LFDoorSet.Select(s => s.LT));
            // Only UT was given for the right front door, and at age 30 it is 8.5.
            Assert.Equal("8.5", read.RFDoorSet[1].UT);

            using (XLWorkbook workbook = new XLWorkbook(spec))
            {
                IXLWorksheet sheet = workbook.Worksheet("Sedan");
                // Row 1, column 2 holds the display name, while the sheet itself is named by the
                // tab name.
                Assert.Equal("Sedan 4 door", sheet.Row(1).Cell(2).RichText.ToString());
                Assert.Equal(car.VinMask, sheet.Rows().First(r => r.Cell(1).RichText.ToString() == "Vin Mask").Cell(2).RichText.ToString());
                // Slots: 0 LHFR, 1 RHFR, 2 LHRR, 3 RHRR, 4 Hood, 5 Trunk.
                Assert.Equal(new[] { 7.5, 8.5, 0, 0, 0, 0 }, PlsTable(sheet, "UT")[30]);
                // At age 0 the right front UT of "0" and every door given no limits all read as 0,
                // since PlsTable also turns empty cells into 0.
                Assert.Equal(new[] { 6.5, 0, 0, 0, 0, 0 }, PlsTable(sheet, "UT")[0]);
                Assert.Equal(new[] { 1.5, 0, 0, 0, 0, 0 }, PlsTable(sheet, "LT")[30]);
                Assert.Equal(new[] { 6.0, 0, 0, 0, 0, 0 }, PlsTable(sheet, "UW")[30]);
                Assert.Equal(new[] { 2.0, 0, 0, 0, 0, 0 }, PlsTable(sheet, "LW")[30]);
            }
        }

        [Fact]
        public void RenamedCarModelKeepsItsSheetAndIsSavedUnderTheNewName()
        {
            ToleranceManager manager = new ToleranceManager();
            CarModelSheet car = AddSedan(manager);
            Assert.True(manager.Save());

            // RenameTab reports success, and ToString now shows the new name on the same object
            // rather than on a newly added model.
            Assert.True(car.RenameTab("Coupe"));
            Assert.Equal("Coupe", car.ToString());
            Assert.True(manager.Save());

            using (XLWorkbook workbook = new XLWorkbook(spec))
            {
                // The workbook holds exactly ReadMe and the renamed sheet, so saving under the new
                // name left no Sedan sheet behind.
                Assert.Equal(new[] { "ReadMe", "Coupe" }, workbook.Worksheets.Select(w => w.Name));
            }
            CarModelSheet read = new CarModelSheet(true, 2, "Coupe", "");
            Assert.Equal("Coupe", read.TabName);
            Assert.Equal(car.VinMask, read.VinMask);
            // Limits stay with the renamed sheet: age 30 still gives the left front UT of 7.5.
            Assert.Equal("7.5", read.LFDoorSet[1].UT);
        }

        [Fact]
        public void SavingFewerOrMoreAgesIntoASheetKeepsPlsTablesAndTheRowsTheWizardDoesNotHold()
        {
            ToleranceManager manager = new ToleranceManager();
            using (XLWorkbook workbook = new XLWorkbook())
            {
                workbook.AddWorksheet("ReadMe").Cell(1, 1).SetValue("Read me");
                IXLWorksheet sheet = workbook.AddWorksheet("Van");
                // A sheet laid out as PLS reads it: name rows, four limit tables with ages 0, 20
                // and 40 and only a left front column, then window and operation rows the wizard
                // does not hold.
                string[][] rows =
                {
                    new[] { "Display Name", "Van" },
                    new[] { "Vehicle Image", "" },
                    new[] { "Ais Window Pass Strings", "W1", "W2" },
                    new[] { "", "UT" }, new[] { "Age", "Left Front" }, new[] { "0", "9" }, new[] { "20", "10" }, new[] { "40", "11" },
                    new[] { "", "LT" }, new[] { "Age" }, new[] { "0", "1" }, new[] { "20", "2" }, new[] { "40", "3" },
                    new[] { "", "UW" }, new[] { "Age" }, new[] { "0", "8" }, new[] { "20", "9" }, new[] { "40", "10" },
                    new[] { "", "LW" }, new[] { "Age" }, new[] { "0", "2" }, new[] { "20", "3" }, new[] { "40", "4" },
                    new[] { "", "Operations" },
                    new[] { "Operation Sequence" },
                    new[] { "Operation Name", "Door Location" },
                    new[] { "Close", "LHFR" },
                };
                for (int r = 0; r < rows.Length; r++)
                    for (int c = 0; c < rows[r].Length; c++)
                        sheet.Cell(r + 1, c + 1).SetValue(rows[r][c]);
                workbook.SaveAs(spec);
            }

            // The loop below removes index 2, the age-40 set, from all six door lists, so each
            // list is expected to hold at least three sets after this read.
            CarModelSheet van = new CarModelSheet(true, 2, "Van", "");
            Assert.Equal(new[] { "9", "10", "11" }, van.LFDoorSet.Select(s => s.UT));
            manager.SelectedWorkbook.CarModelList.Add(van);

            foreach (List<NewToleranceSet> door in new[] { van.LFDoorSet, van.LRDoorSet, van.RFDoorSet, van.RRDoorSet, van.HoodSet, van.TrunkSet })
            {
                door.RemoveAt(2);
            }
            Assert.True(manager.Save());
            // With age 40 gone from every door, all four tables are expected to shrink to ages 0
            // and 20.
            AssertPlsAges(new[] { 0, 20 });

            // Adding ages to the left front door alone is enough for every table to list 0, 20, 40
            // and 60.
            van.LFDoorSet.Add(new NewToleranceSet("40", "12", "11", "5", "4"));
            van.LFDoorSet.Add(new NewToleranceSet("60", "13", "12", "6", "5"));
            Assert.True(manager.Save());
            AssertPlsAges(new[] { 0, 20, 40, 60 });

            using (XLWorkbook workbook = new XLWorkbook(spec))
            {
                IXLWorksheet sheet = workbook.Worksheet("Van");
                // NewToleranceSet takes age, UT, UW, LW, LT, as the age-60 set shows: 13 lands in
                // UT, 12 in UW, 6 in LW and 5 in LT.
                Assert.Equal(13, PlsTable(sheet, "UT")[60][0]);
                Assert.Equal(5, PlsTable(sheet, "LT")[60][0]);
                Assert.Equal(12, PlsTable(sheet, "UW")[60][0]);
                Assert.Equal(6, PlsTable(sheet, "LW")[60][0]);
                IXLRow window = sheet.Rows().First(r => r.Cell(1).RichText.ToString() == "Ais Window Pass Strings");
                // The window row keeps its second string in column 3, and the row two below
                // "Operation Sequence" keeps LHFR, so rows outside the tables survive the rewrite.
                Assert.Equal("W2", window.Cell(3).RichText.ToString());
                IXLRow operations = sheet.Rows().First(r => r.Cell(1).RichText.ToString() == "Operation Sequence");
                Assert.Equal("LHFR", sheet.Row(operations.RowNumber() + 2).Cell(2).RichText.ToString());
            }
        }

        /// <summary>
        /// Checks that the UT, LT, UW and LW tables of the Van sheet list exactly the given ages,
        /// in that order.
        /// </summary>
        private void AssertPlsAges(int[] ages)
        {
            using (XLWorkbook workbook = new XLWorkbook(spec))
            {
                IXLWorksheet sheet = workbook.Worksheet("Van");
                foreach (string type in new[] { "UT", "LT", "UW", "LW" })
                {
                    Assert.Equal(ages, PlsTable(sheet, type).Keys);
                }
            }
        }

        /// <summary>
        /// A model added through the manager, its limits collected as the tolerance tab does
        /// (lists of ages and limits per door and type) and made into door sets.
        /// </summary>
        private static CarModelSheet AddSedan(ToleranceManager manager)
        {
            manager.AddnewCarToWorkBook(false, "Sedan", "Sedan 4 door");
            CarModelSheet car = manager.SelectedWorkbook.SelectedCarModel;
            car.VinMask = "W-B-A-?-?-?-?-?-?-?-?-?-?-?-?-?-?-";
            // The lists are emptied before filling, so only the ages given here reach the door
            // sets.
            car.ClearLists();
            car.LFUTAge.AddRange(new[] { "0", "30" }); car.LFUTTol.AddRange(new[] { "6.5", "7.5" });
            car.LFUWAge.AddRange(new[] { "0", "30" }); car.LFUWTol.AddRange(new[] { "5.5", "6" });
            car.LFLWAge.AddRange(new[] { "0", "30" }); car.LFLWTol.AddRange(new[] { "1.5", "2" });
            car.LFLTAge.AddRange(new[] { "0", "30" }); car.LFLTTol.AddRange(new[] { "1", "1.5" });
            car.RFUTAge.AddRange(new[] { "0", "30" }); car.RFUTTol.AddRange(new[] { "0", "8.5" });
            // Builds the door sets from the age and limit lists just filled; the tests read
            // LFDoorSet and RFDoorSet after this.
            car.ParseNewWayOfReadingDoors();
            return car;
        }

        /// <summary>
        /// A table as PLS reads it (PLS's MainViewModel.SpecReading.cs, ReadInUTs..ReadInLWs): the table row is
        /// found by counting the sheet's rows up to the one with the type in column 2, the ages
        /// run to the first empty column 1, and cells 2,4,3,5,6,7 give LHFR, RHFR, LHRR, RHRR,
        /// Hood, Trunk.
        /// </summary>
        private static Dictionary<int, double[]> PlsTable(IXLWorksheet sheet, string type)
        {
            // Counts rows up to the one holding the type in column 2; for the Van sheet's UT table
            // that is row 4.
            int startingRow = 1;
            foreach (IXLRow row in sheet.Rows())
            {
                if (row.Cell(2).RichText.ToString() == type) break;
                startingRow++;
            }
            int rowCounter = 0;
            while (!sheet.Row(startingRow + 1 + rowCounter).Cell(1).IsEmpty()) rowCounter++;

            Dictionary<int, double[]> table = new Dictionary<int, double[]>();
            for (int i = startingRow; i < startingRow + rowCounter + 1; i++)
            {
                IXLRow r = sheet.Row(i);
                string age = r.Cell(1).RichText.ToString();
                // The type row and the Age row have no number in column 1 and are skipped; with i
                // running from 4 to 8, keys 0, 20 and 40 remain.
                if (age != "Age" & age != "")
                {
                    // Each age maps to six limits in slot order; an empty cell gives 0, and other
                    // cells parse with the invariant culture so that 7.5 reads the same on any
                    // locale.
                    table[Convert.ToInt32(age)] = new[] { 2, 4, 3, 5, 6, 7 }
                        .Select(c => r.Cell(c).RichText.ToString())
                        .Select(v => v == "" ? 0 : double.Parse(v, System.Globalization.CultureInfo.InvariantCulture))
                        .ToArray();
                }
            }
            return table;
        }
    }
}
