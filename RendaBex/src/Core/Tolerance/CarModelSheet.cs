using ClosedXML.Excel;
using RendaBex.Model;
using RendaBex.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace RendaBex.Core.Tolerance
{
    /// <summary>
    /// One car model: a worksheet of spec.xlsx in the layout PLS reads it (006 MainViewModel.6/.7).
    /// Row 1 and row 2 hold the display name and the vehicle image in column 2. A row labelled in
    /// column 1 holds one value per door in columns 2-7, in the order of Doors. Each limit table
    /// (UT, LT, UW, LW) starts at a row with its type in column 2 and column 1 empty, then an
    /// "Age" heading row, then one row per age, and ends at the next row whose column 1 is empty.
    /// PLS counts the used rows to find a table, so the rows above the tables have no gaps.
    /// </summary>
    public class CarModelSheet : INotifyPropertyChanged
    {
        /// <summary>
        /// Door codes in the column order of the sheet: columns 2 to 7.
        /// </summary>
        public static readonly string[] Doors = { "LF", "LR", "RF", "RR", "HD", "TK" };
        private static readonly string[] DefaultDoorNames = { "Left Front", "Left Rear", "Right Front", "Right Rear", "Hood", "Trunk" };
        private static readonly string[] Types = { "UT", "LT", "UW", "LW" };

        // Row labels: the first one is written, the others are the spellings PLS also reads.
        private static readonly string[] VinMaskLabels = { "Vin Mask" };
        private static readonly string[] DoorNameLabels = { "Door Disp. Name:", "Door Disp.Name:" };
        private static readonly string[] DoorEnabledLabels = { "Door Enabled:", "Door Enabled" };
        private static readonly string[] DoorRadiusLabels = { "Door Radius:", "Door Radius" };
        private static readonly string[] DoorModeLabels = { "Door Mode:", "Door Mode", "Door Mode/Unit:", "Door Mode/Unit" };
        private static readonly string[] DoorImageLabels = { "Door Image Path:", "Door Image Path" };
        private static readonly string[] WindowImageLabels = { "Window Image Path:", "Window Image Path" };
        private static readonly string[] OrderLabels = { "CustomMessages1:", "CustomMessages1" };
        private static readonly string[] PartLabels = { "CustomMessages2:", "CustomMessages2" };
        private static readonly string[] AisPassLabels = { "Ais Pass Strings" };
        private static readonly string[] AisFailLabels = { "Ais Fail Strings" };
        private static readonly string[] FrontDifLabels = { "FrontDif", "frontdif" };
        private static readonly string[] RearDifLabels = { "RearDif", "reardif" };
        /// <summary>
        /// A row of window tolerance points: door code, age, then x and y pairs. PLS reads no
        /// such row.
        /// </summary>
        private const string WindowTolLabel = "Window Tolerance";
        private const string OperationSequenceLabel = "Operation Sequence";

        public string ToleranceDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + @"\CalvoMex\PLS\spec.xlsx";
        public string DefaultCarImagePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + @"\CalvoMex\PLS\Images\DefaultVehicle.png";

        private string tabname;
        private string displayname;
        private string carimage = "";
        private string vinmask = "";
        private bool isspeedmode;
        private string frontdif = "";
        private string reardif = "";
        private readonly string[] radii = { "", "", "", "", "", "" };
        private readonly bool[] radiusset = new bool[6];
        private readonly List<NewToleranceSet>[] doorsets = Doors.Select(d => new List<NewToleranceSet>()).ToArray();
        private readonly ObservableCollection<WindowTolHolderVM>[] windowsets = Doors.Select(d => new ObservableCollection<WindowTolHolderVM>()).ToArray();
        /// <summary>
        /// The age and limit of each door and limit type, as the editor collects them:
        /// "LFUTAge", "LFUTTol", ... ParseNewWayOfReadingDoors makes the door sets from them.
        /// </summary>
        private readonly Dictionary<string, List<string>> lists = Doors
            .SelectMany(d => Types.SelectMany(t => new[] { d + t + "Age", d + t + "Tol" }))
            .ToDictionary(k => k, k => new List<string>());

        /// <summary>
        /// Reads sheet number <paramref name="sheetIndex"/> (1-based, the ReadMe sheet counted) of
        /// the spec when <paramref name="existing"/>; otherwise a new model that has no sheet yet.
        /// </summary>
        public CarModelSheet(bool existing, int sheetIndex, string name, string tab)
        {
            CarName = name;
            if (existing)
            {
                using (XLWorkbook workbook = new XLWorkbook(ToleranceDataPath))
                {
                    Read(workbook.Worksheet(sheetIndex));
                }
            }
            else
            {
                TabName = tab;
                DisplayName = name;
            }
        }

        #region Properties

        public string CarName { get; set; }

        /// <summary>
        /// The worksheet name; PLS takes it as the model id.
        /// </summary>
        public string TabName
        {
            get { return tabname; }
            set { tabname = value; OnPropertyChanged("TabName"); }
        }

        public string DisplayName
        {
            get { return displayname; }
            set { displayname = value; OnPropertyChanged("DisplayName"); }
        }

        public string CarImage
        {
            get { return carimage; }
            set { carimage = value; OnPropertyChanged("CarImage"); }
        }

        /// <summary>
        /// One part per VIN position, each followed by '-' ("?" for any character), as PLS reads
        /// it; a mask without '-' has one character per position.
        /// </summary>
        public string VinMask
        {
            get { return vinmask; }
            set { vinmask = value; OnPropertyChanged("VinMask"); }
        }

        public bool IsSpeedMode
        {
            get { return isspeedmode; }
            set { isspeedmode = value; OnPropertyChanged("IsSpeedMode"); }
        }

        public string FrontDif
        {
            get { return frontdif; }
            set { frontdif = value; OnPropertyChanged("FrontDif"); }
        }

        public string RearDif
        {
            get { return reardif; }
            set { reardif = value; OnPropertyChanged("RearDif"); }
        }

        // One value per door, in the order of Doors.
        public ObservableCollection<string> DoorNames { get; } = new ObservableCollection<string>(DefaultDoorNames);
        public ObservableCollection<bool> DoorEnabled { get; } = new ObservableCollection<bool> { true, true, true, true, false, false };
        public ObservableCollection<string> DoorModes { get; } = new ObservableCollection<string>(Doors.Select(d => ""));
        public ObservableCollection<string> DoorImages { get; } = new ObservableCollection<string>(Doors.Select(d => ""));
        public ObservableCollection<string> WindowImages { get; } = new ObservableCollection<string>(Doors.Select(d => ""));
        /// <summary>
        /// Order number of each door (the CustomMessages1 row).
        /// </summary>
        public ObservableCollection<string> Orders { get; } = new ObservableCollection<string>(Doors.Select(d => ""));
        /// <summary>
        /// Part number of each door (the CustomMessages2 row).
        /// </summary>
        public ObservableCollection<string> Parts { get; } = new ObservableCollection<string>(Doors.Select(d => ""));
        public ObservableCollection<string> AisPass { get; } = new ObservableCollection<string>(Doors.Select(d => ""));
        public ObservableCollection<string> AisFail { get; } = new ObservableCollection<string>(Doors.Select(d => ""));

        /// <summary>
        /// PLS takes the left front order and part numbers as the model's Custom1 and Custom2.
        /// </summary>
        public string Custom1 => Orders[0];
        public string Custom2 => Parts[0];

        public string LFRadius { get { return radii[0]; } set { SetRadius(0, value); } }
        public string LRRadius { get { return radii[1]; } set { SetRadius(1, value); } }
        public string RFRadius { get { return radii[2]; } set { SetRadius(2, value); } }
        public string RRRadius { get { return radii[3]; } set { SetRadius(3, value); } }
        public string HDRadius { get { return radii[4]; } set { SetRadius(4, value); } }
        public string TKRadius { get { return radii[5]; } set { SetRadius(5, value); } }

        // Whether a radius was read or set; an unset one takes the default radius of the settings.
        public bool lfradiusset => radiusset[0];
        public bool lrradiusset => radiusset[1];
        public bool rfradiusset => radiusset[2];
        public bool rrradiusset => radiusset[3];
        public bool hoodradiusset => radiusset[4];
        public bool trunkradiusset => radiusset[5];

        public List<NewToleranceSet> LFDoorSet => doorsets[0];
        public List<NewToleranceSet> LRDoorSet => doorsets[1];
        public List<NewToleranceSet> RFDoorSet => doorsets[2];
        public List<NewToleranceSet> RRDoorSet => doorsets[3];
        public List<NewToleranceSet> HoodSet => doorsets[4];
        public List<NewToleranceSet> TrunkSet => doorsets[5];

        /// <summary>
        /// The sets of a door, by its code (Doors).
        /// </summary>
        public List<NewToleranceSet> DoorSet(string door) => doorsets[Array.IndexOf(Doors, door)];

        public ObservableCollection<WindowTolHolderVM> LFWindowSet => windowsets[0];
        public ObservableCollection<WindowTolHolderVM> LRWindowSet => windowsets[1];
        public ObservableCollection<WindowTolHolderVM> RFWindowSet => windowsets[2];
        public ObservableCollection<WindowTolHolderVM> RRWindowSet => windowsets[3];
        public ObservableCollection<WindowTolHolderVM> HoodWindowSet => windowsets[4];
        public ObservableCollection<WindowTolHolderVM> TrunkWindowSet => windowsets[5];

        /// <summary>
        /// The rows of the UT table as last read or written.
        /// </summary>
        public List<ToleranceSet> UTSetList { get; private set; } = new List<ToleranceSet>();

        public List<string> LFUTAge => lists["LFUTAge"]; public List<string> LFUTTol => lists["LFUTTol"];
        public List<string> LFLTAge => lists["LFLTAge"]; public List<string> LFLTTol => lists["LFLTTol"];
        public List<string> LFUWAge => lists["LFUWAge"]; public List<string> LFUWTol => lists["LFUWTol"];
        public List<string> LFLWAge => lists["LFLWAge"]; public List<string> LFLWTol => lists["LFLWTol"];
        public List<string> LRUTAge => lists["LRUTAge"]; public List<string> LRUTTol => lists["LRUTTol"];
        public List<string> LRLTAge => lists["LRLTAge"]; public List<string> LRLTTol => lists["LRLTTol"];
        public List<string> LRUWAge => lists["LRUWAge"]; public List<string> LRUWTol => lists["LRUWTol"];
        public List<string> LRLWAge => lists["LRLWAge"]; public List<string> LRLWTol => lists["LRLWTol"];
        public List<string> RFUTAge => lists["RFUTAge"]; public List<string> RFUTTol => lists["RFUTTol"];
        public List<string> RFLTAge => lists["RFLTAge"]; public List<string> RFLTTol => lists["RFLTTol"];
        public List<string> RFUWAge => lists["RFUWAge"]; public List<string> RFUWTol => lists["RFUWTol"];
        public List<string> RFLWAge => lists["RFLWAge"]; public List<string> RFLWTol => lists["RFLWTol"];
        public List<string> RRUTAge => lists["RRUTAge"]; public List<string> RRUTTol => lists["RRUTTol"];
        public List<string> RRLTAge => lists["RRLTAge"]; public List<string> RRLTTol => lists["RRLTTol"];
        public List<string> RRUWAge => lists["RRUWAge"]; public List<string> RRUWTol => lists["RRUWTol"];
        public List<string> RRLWAge => lists["RRLWAge"]; public List<string> RRLWTol => lists["RRLWTol"];
        public List<string> HDUTAge => lists["HDUTAge"]; public List<string> HDUTTol => lists["HDUTTol"];
        public List<string> HDLTAge => lists["HDLTAge"]; public List<string> HDLTTol => lists["HDLTTol"];
        public List<string> HDUWAge => lists["HDUWAge"]; public List<string> HDUWTol => lists["HDUWTol"];
        public List<string> HDLWAge => lists["HDLWAge"]; public List<string> HDLWTol => lists["HDLWTol"];
        public List<string> TKUTAge => lists["TKUTAge"]; public List<string> TKUTTol => lists["TKUTTol"];
        public List<string> TKLTAge => lists["TKLTAge"]; public List<string> TKLTTol => lists["TKLTTol"];
        public List<string> TKUWAge => lists["TKUWAge"]; public List<string> TKUWTol => lists["TKUWTol"];
        public List<string> TKLWAge => lists["TKLWAge"]; public List<string> TKLWTol => lists["TKLWTol"];

        #endregion

        #region Methods

        /// <summary>
        /// The worksheet name, by which WorkBook finds the sheet to delete.
        /// </summary>
        public override string ToString()
        {
            return TabName;
        }

        /// <summary>
        /// Renames the worksheet in the spec file, if it is there yet, and the model.
        /// </summary>
        public bool RenameTab(string newName)
        {
            try
            {
                using (XLWorkbook workbook = new XLWorkbook(ToleranceDataPath))
                {
                    if (workbook.TryGetWorksheet(TabName, out IXLWorksheet sheet))
                    {
                        sheet.Name = newName;
                        workbook.Save();
                    }
                }
                TabName = newName;
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Sets the four doors and the trunk to "Speed" or to "Energy"; the hood too when
        /// <paramref name="includeHood"/>.
        /// </summary>
        public void SetDoorMode(bool speedMode, bool includeHood)
        {
            for (int door = 0; door < Doors.Length; door++)
            {
                if (Doors[door] != "HD" || includeHood)
                {
                    DoorModes[door] = speedMode ? "Speed" : "Energy";
                }
            }
        }

        public void SetCarImage(string path)
        {
            CarImage = path;
        }

        public void SetDefaultCarImage()
        {
            CarImage = DefaultCarImagePath;
        }

        public void SetDoorImage(string location, string path)
        {
            DoorImages[Array.IndexOf(Doors, location)] = path;
        }

        public void SetWindowImage(string location, string path)
        {
            WindowImages[Array.IndexOf(Doors, location)] = path;
        }

        public void ClearLists()
        {
            foreach (List<string> list in lists.Values)
            {
                list.Clear();
            }
        }

        /// <summary>
        /// Adds the door sets of <paramref name="from"/> to those of <paramref name="to"/>. Either
        /// is a door code or a door name; false when one is neither.
        /// </summary>
        public bool CopyToFrom(string to, string from)
        {
            int target = DoorIndex(to);
            int source = DoorIndex(from);
            if (target < 0 || source < 0)
            {
                return false;
            }
            doorsets[target].AddRange(doorsets[source].Select(s => new NewToleranceSet(s.Age, s.UT, s.UW, s.LW, s.LT)).ToList());
            return true;
        }

        /// <summary>
        /// Makes each door's sets from the collected lists: set i takes age i and limit i of each
        /// type (the first type that has an age i gives the age; a missing limit is "0").
        /// </summary>
        public void ParseNewWayOfReadingDoors()
        {
            foreach (string door in Doors)
            {
                List<NewToleranceSet> set = DoorSet(door);
                set.Clear();
                int count = Types.Max(t => lists[door + t + "Age"].Count);
                for (int i = 0; i < count; i++)
                {
                    string age = Types.Select(t => lists[door + t + "Age"]).First(l => l.Count > i)[i];
                    set.Add(new NewToleranceSet(age, Tol(door, "UT", i), Tol(door, "UW", i), Tol(door, "LW", i), Tol(door, "LT", i)));
                }
            }
        }

        /// <summary>
        /// Writes this model into its worksheet of <paramref name="workbook"/>, adding the sheet
        /// if it is not there. Rows the model does not hold stay as they are.
        /// </summary>
        public void Save(XLWorkbook workbook)
        {
            if (!workbook.TryGetWorksheet(TabName, out IXLWorksheet sheet))
            {
                sheet = workbook.AddWorksheet(TabName);
            }
            SetLabelledCell(sheet, 1, "Display Name", DisplayName);
            SetLabelledCell(sheet, 2, "Vehicle Image", CarImage);
            SetRow(sheet, VinMaskLabels, new[] { VinMask });
            SetRow(sheet, DoorNameLabels, DoorNames);
            SetRow(sheet, DoorEnabledLabels, DoorEnabled.Select(e => e ? "1" : "0"));
            SetRow(sheet, DoorRadiusLabels, radii);
            SetRow(sheet, DoorModeLabels, DoorModes);
            SetRow(sheet, DoorImageLabels, DoorImages);
            SetRow(sheet, WindowImageLabels, WindowImages);
            SetRow(sheet, OrderLabels, Orders);
            SetRow(sheet, PartLabels, Parts);
            SetRow(sheet, AisPassLabels, AisPass);
            SetRow(sheet, AisFailLabels, AisFail);
            SetRow(sheet, FrontDifLabels, new[] { FrontDif });
            SetRow(sheet, RearDifLabels, new[] { RearDif });
            SetWindowTolerances(sheet);

            int count = doorsets.Max(s => s.Count);
            foreach (string type in Types)
            {
                List<ToleranceSet> rows = new List<ToleranceSet>();
                for (int i = 0; i < count; i++)
                {
                    string age = doorsets.First(s => s.Count > i)[i].Age;
                    rows.Add(new ToleranceSet(age, doorsets.Select(s => s.Count > i ? Limit(s[i], type) : "0").ToList()));
                }
                SetTable(sheet, type, rows);
                if (type == "UT")
                {
                    UTSetList = rows;
                }
            }
        }

        private void Read(IXLWorksheet sheet)
        {
            TabName = sheet.Name;
            DisplayName = sheet.Cell(1, 2).GetString();
            CarImage = sheet.Cell(2, 2).GetString();
            VinMask = ReadRow(sheet, VinMaskLabels)?[0] ?? "";

            string[] names = ReadRow(sheet, DoorNameLabels);
            string[] enabled = ReadRow(sheet, DoorEnabledLabels);
            string[] radius = ReadRow(sheet, DoorRadiusLabels);
            // As PLS does, a row whose left front cell is blank leaves the defaults.
            for (int door = 0; door < Doors.Length; door++)
            {
                if (names != null && names[0] != "") DoorNames[door] = names[door];
                if (enabled != null && enabled[0] != "") DoorEnabled[door] = int.TryParse(enabled[door], out int on) && on != 0;
                if (radius != null && radius[door] != "") SetRadius(door, radius[door]);
            }
            Fill(DoorModes, ReadRow(sheet, DoorModeLabels));
            Fill(DoorImages, ReadRow(sheet, DoorImageLabels));
            Fill(WindowImages, ReadRow(sheet, WindowImageLabels));
            Fill(Orders, ReadRow(sheet, OrderLabels));
            Fill(Parts, ReadRow(sheet, PartLabels));
            Fill(AisPass, ReadRow(sheet, AisPassLabels));
            Fill(AisFail, ReadRow(sheet, AisFailLabels));
            FrontDif = ReadRow(sheet, FrontDifLabels)?[0] ?? "";
            RearDif = ReadRow(sheet, RearDifLabels)?[0] ?? "";

            foreach (IXLRow row in sheet.RowsUsed().Where(r => r.Cell(1).GetString() == WindowTolLabel))
            {
                WindowTolHolder holder = new WindowTolHolder(row.Cell(3).GetString());
                for (int column = 4; !row.Cell(column).IsEmpty(); column += 2)
                {
                    holder.AddTolItem(new WindowTolItem(row.Cell(column).GetString(), row.Cell(column + 1).GetString()));
                }
                windowsets[Array.IndexOf(Doors, row.Cell(2).GetString())].Add(new WindowTolHolderVM(holder));
            }

            ClearLists();
            foreach (string type in Types)
            {
                List<ToleranceSet> rows = ReadTable(sheet, type);
                foreach (ToleranceSet row in rows)
                {
                    for (int door = 0; door < Doors.Length; door++)
                    {
                        lists[Doors[door] + type + "Age"].Add(row.Age);
                        lists[Doors[door] + type + "Tol"].Add(row.Tols[door]);
                    }
                }
                if (type == "UT")
                {
                    UTSetList = rows;
                }
            }
            ParseNewWayOfReadingDoors();
        }

        private void SetRadius(int door, string value)
        {
            radii[door] = value;
            radiusset[door] = true;
            OnPropertyChanged(Doors[door] + "Radius");
        }

        private string Tol(string door, string type, int index)
        {
            List<string> tols = lists[door + type + "Tol"];
            return index < tols.Count ? tols[index] : "0";
        }

        private static string Limit(NewToleranceSet set, string type)
        {
            switch (type)
            {
                case "UT": return set.UT;
                case "LT": return set.LT;
                case "UW": return set.UW;
                default: return set.LW;
            }
        }

        private int DoorIndex(string door)
        {
            int index = Array.FindIndex(Doors, d => string.Equals(d, door, StringComparison.OrdinalIgnoreCase));
            if (index < 0) index = Array.IndexOf(DefaultDoorNames, door);
            if (index < 0) index = DoorNames.IndexOf(door);
            return index;
        }

        private static void Fill(ObservableCollection<string> values, string[] cells)
        {
            if (cells == null) return;
            for (int door = 0; door < Doors.Length; door++)
            {
                values[door] = cells[door];
            }
        }

        private static string[] Cells(IXLRow row)
        {
            return Enumerable.Range(2, Doors.Length).Select(c => row.Cell(c).GetString()).ToArray();
        }

        /// <summary>
        /// The door cells of the first row carrying one of the labels, or null.
        /// </summary>
        private static string[] ReadRow(IXLWorksheet sheet, string[] labels)
        {
            IXLRow row = sheet.RowsUsed().FirstOrDefault(r => labels.Contains(r.Cell(1).GetString()));
            return row == null ? null : Cells(row);
        }

        /// <summary>
        /// As PLS reads a table: it starts at the first row with the type in column 2; the rows
        /// below, up to the first one whose column 1 is empty, are the ages ("Age" rows skipped).
        /// </summary>
        private static List<ToleranceSet> ReadTable(IXLWorksheet sheet, string type)
        {
            List<ToleranceSet> rows = new List<ToleranceSet>();
            IXLRow title = sheet.RowsUsed().FirstOrDefault(r => r.Cell(2).GetString() == type);
            if (title == null) return rows;
            for (int number = title.RowNumber() + 1; !sheet.Row(number).Cell(1).IsEmpty(); number++)
            {
                IXLRow row = sheet.Row(number);
                if (row.Cell(1).GetString() != "Age")
                {
                    rows.Add(new ToleranceSet(row.Cell(1).GetString(), Cells(row).ToList()));
                }
            }
            return rows;
        }

        private static void SetLabelledCell(IXLWorksheet sheet, int row, string label, string value)
        {
            if (sheet.Cell(row, 1).IsEmpty()) sheet.Cell(row, 1).SetValue(label);
            sheet.Cell(row, 2).SetValue(value ?? "");
        }

        private static void SetRow(IXLWorksheet sheet, string[] labels, IEnumerable<string> values)
        {
            IXLRow row = sheet.RowsUsed().FirstOrDefault(r => labels.Contains(r.Cell(1).GetString())) ?? NewRowAboveTables(sheet, labels[0]);
            int column = 2;
            foreach (string value in values)
            {
                row.Cell(column++).SetValue(value ?? "");
            }
        }

        /// <summary>
        /// A new row under the labelled rows: above the first table (or the operation sequence),
        /// else below the last used row.
        /// </summary>
        private static IXLRow NewRowAboveTables(IXLWorksheet sheet, string label)
        {
            IXLRow first = sheet.RowsUsed().FirstOrDefault(r => (r.Cell(1).IsEmpty() && Types.Contains(r.Cell(2).GetString()))
                                                                || r.Cell(1).GetString() == OperationSequenceLabel);
            IXLRow row;
            if (first != null)
            {
                int number = first.RowNumber();
                first.InsertRowsAbove(1);
                row = sheet.Row(number);
            }
            else
            {
                row = sheet.Row((sheet.LastRowUsed()?.RowNumber() ?? 0) + 1);
            }
            row.Cell(1).SetValue(label);
            return row;
        }

        private void SetWindowTolerances(IXLWorksheet sheet)
        {
            foreach (IXLRow old in sheet.RowsUsed().Where(r => r.Cell(1).GetString() == WindowTolLabel).Reverse().ToList())
            {
                old.Delete();
            }
            for (int door = 0; door < Doors.Length; door++)
            {
                foreach (WindowTolHolderVM holder in windowsets[door])
                {
                    IXLRow row = NewRowAboveTables(sheet, WindowTolLabel);
                    row.Cell(2).SetValue(Doors[door]);
                    row.Cell(3).SetValue(holder.Age ?? "");
                    int column = 4;
                    foreach (WindowTolItem item in holder.TolItemList)
                    {
                        row.Cell(column++).SetValue(item.X ?? "");
                        row.Cell(column++).SetValue(item.Y ?? "");
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the rows of a table (the heading row and one row per age), adding the table
        /// below the others (above the operation sequence) when the sheet has none of this type.
        /// </summary>
        private static void SetTable(IXLWorksheet sheet, string type, List<ToleranceSet> rows)
        {
            IXLRow title = sheet.RowsUsed().FirstOrDefault(r => r.Cell(2).GetString() == type);
            if (title == null)
            {
                IXLRow next = sheet.RowsUsed().FirstOrDefault(r => r.Cell(1).GetString() == OperationSequenceLabel);
                int number = next?.RowNumber() ?? (sheet.LastRowUsed()?.RowNumber() ?? 0) + 1;
                next?.InsertRowsAbove(1);
                title = sheet.Row(number);
                title.Cell(2).SetValue(type);
            }
            int start = title.RowNumber();
            int existing = 0;
            while (!sheet.Row(start + existing + 1).Cell(1).IsEmpty())
            {
                existing++;
            }
            int needed = rows.Count + 1;
            if (needed > existing)
            {
                sheet.Row(start + existing).InsertRowsBelow(needed - existing);
            }
            else if (needed < existing)
            {
                sheet.Rows(start + needed + 1, start + existing).Delete();
            }

            IXLRow heading = sheet.Row(start + 1);
            heading.Cell(1).SetValue("Age");
            for (int door = 0; door < Doors.Length; door++)
            {
                heading.Cell(door + 2).SetValue(DefaultDoorNames[door]);
            }
            for (int i = 0; i < rows.Count; i++)
            {
                IXLRow row = sheet.Row(start + 2 + i);
                row.Cell(1).SetValue(rows[i].Age ?? "");
                for (int door = 0; door < Doors.Length; door++)
                {
                    row.Cell(door + 2).SetValue(rows[i].Tols[door] ?? "");
                }
            }
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
