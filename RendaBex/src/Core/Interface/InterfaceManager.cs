/*
 * Reads the main-window and chart-window layout files into two Layout objects, which hold all the
 * state the bindable properties read and write. The two PlsControls catalogues are built only when
 * first asked for; Use marks the controls listed in a layout as used and copies their cells.
 * SaveAllFiles turns the used catalogue entries back into Control lines and writes both files,
 * keeping any lines it does not manage. ReReadInterfaceData can run again at any time: it reloads
 * both files and re-applies them to the catalogues already built.
 */
using RendaBex.Core.Interface.PLSControls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;

namespace RendaBex.Core.Interface
{
    /// <summary>
    /// The screen layout of PLS: VisualSettings.data for the main window and
    /// PopupWindowChartsSettings.data for the chart window, as PLS reads them (006 MainWindow
    /// LoadVisualSettings, DemoControls): "Mode", "Columns" and "Rows" (a weight per column or
    /// row, each followed by ';'), "NumberOfControls", and "Control1".. lines of the form
    /// type,column,row,columnSpan,rowSpan[,extra1[,extra2]]. The catalogue lists one entry per
    /// PlsControls type (the type name is the PLS control's); the used ones are written.
    /// </summary>
    public class InterfaceManager : INotifyPropertyChanged
    {
        public string InterfaceDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\CalvoMex\\PLS\\Settings\\VisualSettings.data";
        public string GraphsDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\CalvoMex\\PLS\\Settings\\PopupWindowChartsSettings.data";

        /// <summary>
        /// Names that Layout.Read handles itself; any other name, apart from numbered Control
        /// lines, goes to OtherLines unchanged.
        /// </summary>
        private static readonly string[] LayoutNames = { "Mode", "Columns", "Rows", "NumberOfControls" };

        private readonly Layout main = new Layout();
        private readonly Layout graphs = new Layout();

        // The catalogue entries hold WPF pictures; they are made when first asked for.
        private List<PlsControls> availablecontrols;
        private List<PlsControls> availablegraphscontrols;
        private PlsControls selectedcontrol;
        private PlsControls selectedgraph;

        public InterfaceManager()
        {
            // A missing file makes Layout.Read return early, so that layout keeps its defaults of
            // four columns and four rows of weight 1.
            ReReadInterfaceData();
        }

        #region Properties

        /// <summary>
        /// The first access builds the list through reflection and applies the current layout to
        /// it; later rereads update these same instances through Use.
        /// </summary>
        public List<PlsControls> AvailableControls => availablecontrols ?? (availablecontrols = Catalogue(main));
        public List<PlsControls> AvailableGraphsControls => availablegraphscontrols ?? (availablegraphscontrols = Catalogue(graphs));

        public PlsControls SelectedControl
        {
            get { return selectedcontrol; }
            set { selectedcontrol = value; OnPropertyChanged("SelectedControl"); }
        }

        public PlsControls SelectedGraph
        {
            get { return selectedgraph; }
            set { selectedgraph = value; OnPropertyChanged("SelectedGraph"); }
        }

        /// <summary>
        /// The counts are strings because they bind to text boxes; the setters go through Resize,
        /// which ignores text that is not a number of at least 1.
        /// </summary>
        public string RowCount { get { return main.Rows.Count.ToString(); } set { Resize(main.Rows, value, "RowCount"); } }
        public string ColCount { get { return main.Columns.Count.ToString(); } set { Resize(main.Columns, value, "ColCount"); } }
        public string GraphsRowCount { get { return graphs.Rows.Count.ToString(); } set { Resize(graphs.Rows, value, "GraphsRowCount"); } }
        public string GraphsColCount { get { return graphs.Columns.Count.ToString(); } set { Resize(graphs.Columns, value, "GraphsColCount"); } }

        // The keywords of the Mode setting that PLS acts on.
        public bool TestMode { get { return main.HasMode("Test"); } set { SetMode(main, "Test", value, "TestMode"); } }
        /// <summary>
        /// Each mode flag is one keyword in the layout's Modes list, matched without regard to case
        /// through HasMode and SetMode.
        /// </summary>
        public bool AutoMode { get { return main.HasMode("Auto"); } set { SetMode(main, "Auto", value, "AutoMode"); } }
        public bool ShowGrid { get { return main.HasMode("Grid"); } set { SetMode(main, "Grid", value, "ShowGrid"); } }
        public bool Borderless { get { return main.HasMode("Borderless"); } set { SetMode(main, "Borderless", value, "Borderless"); } }
        public bool HideTaskBar { get { return main.HasMode("HideTask"); } set { SetMode(main, "HideTask", value, "HideTaskBar"); } }
        public bool DisableWindows { get { return main.HasMode("WinCut"); } set { SetMode(main, "WinCut", value, "DisableWindows"); } }
        public bool Maximize { get { return main.HasMode("Max"); } set { SetMode(main, "Max", value, "Maximize"); } }
        public bool GraphsShowGrid { get { return graphs.HasMode("Grid"); } set { SetMode(graphs, "Grid", value, "GraphsShowGrid"); } }

        #endregion

        #region Methods

        public bool ReReadInterfaceData()
        {
            try
            {
                main.Read(InterfaceDataPath);
                // If the graphs file fails to read, the main layout has already been replaced by
                // then.
                graphs.Read(GraphsDataPath);
                // A catalogue that is already built is re-applied, so its IsUsed flags and
                // positions follow the files just read; one not built yet picks up the layout when
                // first asked for.
                if (availablecontrols != null) Use(availablecontrols, main);
                if (availablegraphscontrols != null) Use(availablegraphscontrols, graphs);
                // An empty property name tells WPF bindings that every property may have changed.
                OnPropertyChanged("");
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                return false;
            }
        }

        public bool SaveAllFiles()
        {
            try
            {
                // Only a built catalogue replaces the Control lines, so saving before the
                // catalogue is opened writes back the lines that were read.
                if (availablecontrols != null) main.Controls = Entries(availablecontrols);
                if (availablegraphscontrols != null) graphs.Controls = Entries(availablegraphscontrols);
                main.Write(InterfaceDataPath);
                graphs.Write(GraphsDataPath);
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                return false;
            }
        }

        public void RemoveFromUsed(PlsControls control)
        {
            // Only the flag changes; Entries leaves the control out at the next SaveAllFiles.
            control.IsUsed = false;
        }

        public void RemovedFromUsedGraphs(PlsControls control)
        {
            control.IsUsed = false;
        }

        /// <summary>
        /// Tells the views that the choice of controls changed.
        /// </summary>
        public void FireDynamicCheck()
        {
            OnPropertyChanged("AvailableControls");
            OnPropertyChanged("SelectedControl");
        }

        /// <summary>
        /// One entry of each PlsControls type, marked used and placed as the layout lists it.
        /// </summary>
        private static List<PlsControls> Catalogue(Layout layout)
        {
            // Takes each concrete subclass of PlsControls in its assembly, creates it through its
            // parameterless constructor and sorts the list by Name.
            List<PlsControls> controls = typeof(PlsControls).Assembly.GetTypes()
                .Where(t => t.IsSubclassOf(typeof(PlsControls)) && !t.IsAbstract)
                .Select(t => (PlsControls)Activator.CreateInstance(t))
                .OrderBy(c => c.Name)
                .ToList();
            Use(controls, layout);
            return controls;
        }

        private static void Use(List<PlsControls> controls, Layout layout)
        {
            // Clearing first makes a control that the layout does not list end up unused.
            controls.ForEach(c => c.IsUsed = false);
            // Example: "Clock, 2, 0, 1, 1" splits into five trimmed fields. The entry whose type
            // name is Clock gets Column "2", Row "0" and both spans "1". If a type appears twice,
            // the later line wins.
            foreach (string[] entry in layout.Controls.Select(c => c.Split(',').Select(f => f.Trim()).ToArray()))
            {
                PlsControls control = controls.FirstOrDefault(c => c.GetType().Name == entry[0]);
                // A line with an unknown type name, or with fewer than five fields, is skipped and
                // lost at the next save.
                if (control == null || entry.Length < 5) continue;
                control.IsUsed = true;
                control.Column = entry[1];
                control.Row = entry[2];
                control.ColumnSpan = entry[3];
                control.RowSpan = entry[4];
                if (entry.Length > 5) control.Additional1 = entry[5];
                if (entry.Length > 6) control.Additional2 = entry[6];
            }
        }

        /// <summary>
        /// The lines of the used controls; a position not set yet is the first cell.
        /// </summary>
        private static List<string> Entries(List<PlsControls> catalogue)
        {
            List<string> entries = new List<string>();
            foreach (PlsControls control in catalogue.Where(c => c.IsUsed))
            {
                List<string> fields = new List<string> { control.GetType().Name, control.Column ?? "0", control.Row ?? "0", control.ColumnSpan ?? "1", control.RowSpan ?? "1" };
                if (control.HasAdditional1) fields.Add(control.Additional1);
                if (control.HasAdditional2) fields.Add(control.Additional2);
                entries.Add(string.Join(",", fields));
            }
            return entries;
        }

        /// <summary>
        /// Keeps the weights of the rows or columns that stay; new ones get 1.
        /// </summary>
        private void Resize(List<string> weights, string count, string property)
        {
            // Example: with weights 1;2;1;1, "3" gives 1;2;1 and "6" gives 1;2;1;1;1;1. "2.7"
            // parses as 2.7 and is truncated to 2.
            if (!double.TryParse(count, out double wanted) || wanted < 1) return;
            while (weights.Count < (int)wanted) weights.Add("1");
            weights.RemoveRange((int)wanted, weights.Count - (int)wanted);
            OnPropertyChanged(property);
        }

        private void SetMode(Layout layout, string keyword, bool on, string property)
        {
            // All case variants are removed first, so a keyword is never listed twice. A keyword
            // that is switched on again moves to the end of the list.
            layout.Modes.RemoveAll(m => string.Equals(m, keyword, StringComparison.OrdinalIgnoreCase));
            if (on) layout.Modes.Add(keyword);
            OnPropertyChanged(property);
        }

        #endregion

        /// <summary>
        /// One layout file: its own settings, and the other lines it holds, which stay.
        /// </summary>
        private class Layout
        {
            public List<string> Modes = new List<string>();
            public List<string> Columns = new List<string> { "1", "1", "1", "1" };
            public List<string> Rows = new List<string> { "1", "1", "1", "1" };
            public List<string> Controls = new List<string>();
            public List<string> OtherLines = new List<string>();

            public bool HasMode(string keyword)
            {
                return Modes.Any(m => string.Equals(m, keyword, StringComparison.OrdinalIgnoreCase));
            }

            public void Read(string path)
            {
                if (!File.Exists(path)) return;
                CalvoMex.Data.Settings file = new CalvoMex.Data.Settings(new List<string> { Path.GetDirectoryName(path) }, Path.GetFileNameWithoutExtension(path));
                Func<string, string> value = name => file.AllSettings.FirstOrDefault(s => s.Name == name)?.Value;
                // Example: "Mode=Test Grid" gives [Test, Grid]. "Production" is dropped here, and
                // Write puts it back when no other keyword is set, so an empty list stands for
                // Production.
                Modes = (value("Mode") ?? "").Split(' ').Where(m => m != "" && m != "Production").ToList();
                Columns = Weights(value("Columns"));
                Rows = Weights(value("Rows"));
                // A missing or unreadable NumberOfControls leaves the count at 0, so no Control
                // lines are read.
                int.TryParse(value("NumberOfControls"), out int count);
                // Missing ControlN lines are skipped, and Write numbers the lines again. Example:
                // Control1 and Control3 become Control1 and Control2.
                Controls = Enumerable.Range(1, count).Select(n => value("Control" + n)).Where(c => c != null).ToList();
                // A numbered Control line above the count lands in neither Controls nor
                // OtherLines, so Write leaves it out. Substring(7) is the text after "Control", so
                // a name such as "ControlColor" stays among the other lines.
                OtherLines = file.AllSettings
                    .Where(s => !LayoutNames.Contains(s.Name) && !(s.Name.StartsWith("Control") && int.TryParse(s.Name.Substring(7), out int n)))
                    .Select(s => s.Name + "=" + s.Value)
                    .ToList();
            }

            public void Write(string path)
            {
                // The lines this class manages are written first and all other lines after them,
                // in the order they were read.
                List<string> lines = new List<string>
                {
                    "Mode=" + (Modes.Any() ? string.Join(" ", Modes) : "Production"),
                    "Columns=" + string.Concat(Columns.Select(c => c + ";")),
                    "Rows=" + string.Concat(Rows.Select(r => r + ";")),
                    "NumberOfControls=" + Controls.Count,
                };
                lines.AddRange(Controls.Select((c, i) => "Control" + (i + 1) + "=" + c));
                lines.AddRange(OtherLines);
                File.WriteAllLines(path, lines);
            }

            private static List<string> Weights(string setting)
            {
                // The weights round-trip. Example: "1;2;1;" trims to "1;2;1", splits into three
                // weights, and Write gives "1;2;1;" again. A missing setting gives four weights of
                // 1; an empty one gives a single empty weight.
                return setting == null ? new List<string> { "1", "1", "1", "1" } : setting.Trim(';').Split(';').ToList();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
