/*
 * Acts as the application's main view model. On construction it detects an older folder layout,
 * creates the data folders and copies older settings files across, and makes sure a default
 * profile exists. It exposes one manager per data file as properties that raise change
 * notifications: settings, tolerance workbook, interface layout, graphs, shift chart, database and
 * profiles. UI handlers call the step methods to move string-held numbers up or down within the
 * checks of the Bool Checkers region. LoadProfile and SaveAll drive every manager in a fixed
 * order, and ProfileIsModified is cleared after a successful load, create, delete or overwrite.
 * The class can also start or focus an external PLS process and relays grid-change events from
 * controls to the main window.
 */
using System;
using System.IO;

using RendaBex.Core.DBSettings;
using RendaBex.Core.Interface;
using RendaBex.Core.Profile;
using RendaBex.Model;
using RendaBex.Views;

using System.Windows;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Media;
using System.Windows.Forms;
using System.Diagnostics;
using Process = System.Diagnostics.Process;
using System.Threading;
using System.Windows.Controls;
using RendaBex.Properties;

namespace RendaBex.ViewModel
{
    /// <summary>
    /// Holds the shared managers as instance state, so every window bound to one instance sees the
    /// same settings, workbook and layout objects.
    /// </summary>
    class ViewModel : CommonBase
    {

        // Used for Focusing on PLS Window
        const int SW_HIDE = 0;
        /// <summary>
        /// These are Win32 ShowWindow command values, kept here for the window-focusing calls in
        /// LaunchPLS.
        /// </summary>
        const int SW_SHOWNORMAL = 1;
        const int SW_SHOWMINIMIZED = 2;
        const int SW_SHOWMAXIMIZED = 3;
        const int SW_SHOWNOACTIVATE = 4;
        /// <summary>
        /// SW_RESTORE brings a minimized window back to its earlier size and position.
        /// </summary>
        const int SW_RESTORE = 9;
        const int SW_SHOWDEFAULT = 10;




        /// <summary>
        /// IsIconic reports whether a window is minimized. LaunchPLS restores such a window with
        /// ShowWindowAsync before calling SetForegroundWindow.
        /// </summary>
        [DllImport("user32.dll")]
        static extern bool SetForegroundWindow(IntPtr hWnd);
        [DllImport("User32.dll")]
        static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);
        [DllImport("user32.dll")]
        static extern bool IsIconic(IntPtr hWnd);

        //ProfileManager
        private ProfileManager profman = new ProfileManager();
        /// <summary>
        /// Holds the profile list, the selected profile and the default image paths used by
        /// ParseWindowImage and ParseDoorImage.
        /// </summary>
        public ProfileManager ProfMan
        {
            get { return profman; }
            set { profman = value; OnPropertyChanged("ProfMan"); }
        }

        private string curspos = "";
        public string CursPos
        {
            get { return curspos; }
            set { curspos = value; OnPropertyChanged("CursPos"); }
        }

        /// <summary>
        /// Set by CheckForFirstTimeStartUp from HasOldFileFormat before any folder is created. It
        /// stays true for the rest of the run once the old layout was seen.
        /// </summary>
        public bool FirstTimeStartUp = false;

        /// <summary>
        /// DefaultPLSPath and NewSettingsPath hold the same strings as plspath and settingspath.
        /// The migration uses the public pair as its copy source and target.
        /// </summary>
        public string DefaultPLSPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\CalvoMex\\PLS\\";
        public string NewSettingsPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\CalvoMex\\PLS\\Settings\\";

        //File Paths
        private string plspath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\CalvoMex\\PLS\\";
        private string settingspath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\CalvoMex\\PLS\\Settings\\";
        private string profilepath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\CalvoMex\\PLS\\Profiles\\";
        private string exportpath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\CalvoMex\\PLS\\Export\\";
        private string DBArchivePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\CalvoMex\\PLS\\DBArchive\\";
        private string LoggingPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\CalvoMex\\PLS\\Logging\\";
        private string ImagePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\CalvoMex\\PLS\\Images\\";
        /// <summary>
        /// The tolerance workbook sits in the root of the data folder, not in Settings. LoadProfile
        /// tests this path before it rereads the workbook.
        /// </summary>
        public string ToleranceDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\CalvoMex\\PLS\\spec.xlsx";
        public string InterfaceDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\CalvoMex\\PLS\\Settings\\VisualSettings.data";
        public string SettingdataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\CalvoMex\\PLS\\Settings\\Settings.data";
        public string GraphSettingsPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\CalvoMex\\PLS\\Settings\\GraphSettings.data";
        public string ShiftChartPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\CalvoMex\\PLS\\Settings\\ShiftChartSettings.xlsx";

        //older file paths for First time StartUp
        public string oldsettingpath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\CalvoMex\\PLS\\Settings.data";
        public string oldInterfaceDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\CalvoMex\\PLS\\VisualSettings.data";
        public string PLSPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\CalvoMex\\PLS\\";


        //File Managers
        //SettingsManager
        private SettingsManager settingmanager = new SettingsManager();
        /// <summary>
        /// The getter returns the live instance. Replacing it through the setter raises a change
        /// notification so bindings move to the new object.
        /// </summary>
        public SettingsManager SettingManager
        {
            get { return settingmanager; }
            set { settingmanager = value; OnPropertyChanged("SettingManager"); }
        }

        //Tolerance Manager
        private ToleranceManager tolmanager = new ToleranceManager();
        public ToleranceManager TolManager
        {
            get { return tolmanager; }
            set { tolmanager = value; OnPropertyChanged("TolManager"); }
        }

        //InterfaceManager
        private InterfaceManager intmanager = new InterfaceManager();
        public InterfaceManager IntManager
        {
            get { return intmanager; }
            set { intmanager = value; OnPropertyChanged("IntManager"); }
        }

        private GraphFileManager graphmanager = new GraphFileManager();
        public GraphFileManager GraphManager
        {
            get { return graphmanager; }
            set { graphmanager = value; OnPropertyChanged("GraphManager"); }
        }

        //Shift Chart Manager
        private ShiftChartManager shiftmanager = new ShiftChartManager();
        public ShiftChartManager ShiftManager
        {
            get { return shiftmanager; }
            set { shiftmanager = value; OnPropertyChanged("ShiftManager"); }
        }



        // DataBaseManagement
        private DBManager dbmanager = new DBManager();
        public DBManager DBManager
        {
            get { return dbmanager; }
            set { dbmanager = value; OnPropertyChanged("DBManager"); }
        }

        //Profile //Multiple Windows
        private bool custrowinput = false;
        private bool custcolinput = false;
        private bool dragdroponscreen = false;
        public bool CustRowInput
        {
            get { return custrowinput; }
            set { custrowinput = value; OnPropertyChanged("CustRowInput"); }
        }

        public bool CustColInput
        {
            get { return custcolinput; }
            set { custcolinput = value; OnPropertyChanged("CustColInput"); }
        }

        public bool DragDropOnScreen
        {
            get { return dragdroponscreen; }
            set { dragdroponscreen = value; OnPropertyChanged("DragDropOnScreen"); }
        }
        /// <summary>
        /// The view assigns these controls from outside, and no code here assigns them. They stay
        /// null until then, which is why lstProfile is checked for null before Refresh.
        /// </summary>
        internal System.Windows.Controls.ListBox lstProfile;
        internal System.Windows.Controls.Grid griddragdrop;
        internal System.Windows.Controls.Grid GridShiftData;

        private bool allthesame = false;

        public bool AllTheSame
        {
            get { return allthesame; }
            set { allthesame = value; OnPropertyChanged("AllTheSame"); }
        }

        private bool profileismodified = false;
        public bool ProfileIsModified
        {
            get { return profileismodified; }
            set { profileismodified = value; OnPropertyChanged("ProfileIsModified"); }
        }

        private bool selectedProfileExists = false;
        /// <summary>
        /// The getter recomputes the value from ProfMan.SelectedProfileName on every read, so a
        /// value stored through the setter lasts only until the next get. The setter mainly serves
        /// to raise the notification.
        /// </summary>
        public bool SelectedProfileExists
        {
            get
            {

                // A null name means no profile is selected. An empty string still counts as a
                // selected profile.
                if (ProfMan.SelectedProfileName == null)
                {
                    selectedProfileExists = false;
                }
                else
                {

                    selectedProfileExists = true;
                }
                return selectedProfileExists;
            }
            set
            {
                selectedProfileExists = value;
                OnPropertyChanged("SelectedProfileExists");
            }
        }

        /// <summary>
        /// The order matters: CheckForFirstTimeStartUp checks for the old layout and then creates the
        /// folders, which must exist before profile copying, and the default profile must exist
        /// before images and the modified flag are read.
        /// </summary>
        public ViewModel()
        {
            CheckForFirstTimeStartUp();
            ProfMan.CopyDefaultProfiles();
            CheckForDefaultProfile();
            ProfMan.CreateImageFiles();
            OnPropertyChanged("SettingManager");
            CheckProfileModified();
        }












        //Public Functions




        // Checks to see if we are starting up with the new file path format
        public void CheckForFirstTimeStartUp()
        {
            // A missing Settings folder counts as the old layout. The check is made before the
            // default folders are created, since the copy below needs the Settings folder.
            FirstTimeStartUp = HasOldFileFormat();
            // Runs on every start. Directory.CreateDirectory does nothing for folders that already
            // exist, so only missing folders are created.
            CreateDefaultFolders();
            if (FirstTimeStartUp)
            {
                try
                {
                    DirectoryInfo dir = new DirectoryInfo(DefaultPLSPath);
                    // Walks the whole data tree, including Profiles and the other subfolders.
                    // Files with the same name in different folders overwrite one another in the
                    // Settings folder, and the last one enumerated wins.
                    foreach (var file in dir.GetFiles("*.*", SearchOption.AllDirectories))
                    {
                        // The extension test is case-sensitive, so only ".data" and ".Data" match.
                        // A file ending in ".DATA" is not copied.
                        if (file.Extension == ".data" || file.Extension == ".Data")
                        {
                            // Skips files already in Settings, so the loop never copies a file
                            // onto itself.
                            if (!file.FullName.Contains("\\PLS\\Settings\\"))
                            {
                                File.Copy(file.FullName, NewSettingsPath + file.Name, true);
                            }
                        }
                    }

                    // The default profile is created only after the settings files are in place.
                    // The managers then reread from the new Settings location.
                    ProfMan.CreateDefaultProfile();

                    SettingManager.ReReadSettingsFile();
                    IntManager.ReReadInterfaceData();
                    TolManager.ReReadWorkBook();

                    ProfMan.PopulateProfilesList();
                    // During the constructor this field has not been assigned yet, so the refresh
                    // only happens when the method is called again later.
                    if (lstProfile != null)
                    {
                        lstProfile.Items.Refresh();
                    }

                }
                catch (Exception e)
                {
                    Console.WriteLine(e.ToString());
                }

            }
        }


        //Checks to see if we have an Default Profile in stock
        public void CheckForDefaultProfile()
        {
            // A default profile is recognised only by a folder named Default under Profiles. An
            // empty folder still counts as present.
            if (Directory.Exists(profilepath + "Default\\") != true)
            {
                ProfMan.CreateDefaultProfile();
            }
        }

        //bool Functions
        #region "Bool Checkers"


        


        public bool CheckAngleValiditiy(double num)
        {
            // Zero is allowed, so an angle can be stepped down to 0 but not below it.
            bool certified = false;
            if (num >= 0)
            {
                certified = true;
            }
            return certified;
        }

        /// <summary>
        /// This uses the same rule as the angle check: zero and positive radii pass and negatives
        /// fail.
        /// </summary>
        public bool CheckRadiusValiditiy(double num)
        {
            bool certified = false;
            if (num >= 0)
            {
                certified = true;
            }
            return certified;
        }
        /// <summary>
        /// This check is strict, so rows, columns and spans must be at least 1 once stepped. For
        /// example, 1 - 1 = 0 fails and the old value stays.
        /// </summary>
        public bool CheckRowColumnValidity(double num)
        {
            bool certified = false;
            if (num > 0)
            {
                certified = true;
            }
            return certified;
        }

        #endregion

        #region "Profile Specifics"

        public void AngleTxtChanged(int direction)
        {
            try
            {
                double num = Convert.ToDouble(SettingManager.Setting.SelectedAngleTxt);
                num = num + direction;
                if (CheckAngleValiditiy(num))
                {
                    SettingManager.Setting.SelectedAngleTxt = num.ToString();
                }
            }
            catch { }
        }

        /// <summary>
        /// Picks the radius by a case-insensitive substring match, tested in the order lf, lr, rf,
        /// rr, hd, tk, and the first match wins. For example, "btnRFUp" lowers to "btnrfup" and
        /// steps RFRadius. A name with none of these parts changes nothing. The name must not be
        /// null, because ToLower runs outside the try blocks.
        /// </summary>
        public void ChangeDoorRadius(string name, int direction)
        {
            if (name.ToLower().Contains("lf"))
            {
                try
                {
                    // A missing workbook or car model, or a non-numeric radius, throws here and is
                    // swallowed. Nothing is written in that case.
                    double num = Convert.ToDouble(TolManager.SelectedWorkbook.SelectedCarModel.LFRadius);
                    num = num + direction;
                    if (CheckRadiusValiditiy(num))
                    {
                        TolManager.SelectedWorkbook.SelectedCarModel.LFRadius = num.ToString();
                    }
                }
                catch { }
            }
            else if (name.ToLower().Contains("lr"))
            {
                try
                {
                    double num = Convert.ToDouble(TolManager.SelectedWorkbook.SelectedCarModel.LRRadius);
                    num = num + direction;
                    if (CheckRadiusValiditiy(num))
                    {
                        TolManager.SelectedWorkbook.SelectedCarModel.LRRadius = num.ToString();
                    }
                }
                catch { }
            }
            else if (name.ToLower().Contains("rf"))
            {
                try
                {
                    double num = Convert.ToDouble(TolManager.SelectedWorkbook.SelectedCarModel.RFRadius);
                    num = num + direction;
                    if (CheckRadiusValiditiy(num))
                    {
                        TolManager.SelectedWorkbook.SelectedCarModel.RFRadius = num.ToString();
                    }
                }
                catch { }
            }
            else if (name.ToLower().Contains("rr"))
            {
                try
                {
                    double num = Convert.ToDouble(TolManager.SelectedWorkbook.SelectedCarModel.RRRadius);
                    num = num + direction;
                    if (CheckRadiusValiditiy(num))
                    {
                        TolManager.SelectedWorkbook.SelectedCarModel.RRRadius = num.ToString();
                    }
                }
                catch { }
            }
            else if (name.ToLower().Contains("hd"))
            {
                try
                {
                    double num = Convert.ToDouble(TolManager.SelectedWorkbook.SelectedCarModel.HDRadius);
                    num = num + direction;
                    if (CheckRadiusValiditiy(num))
                    {
                        TolManager.SelectedWorkbook.SelectedCarModel.HDRadius = num.ToString();
                    }
                }
                catch { }
            }
            else if (name.ToLower().Contains("tk"))
            {
                try
                {
                    double num = Convert.ToDouble(TolManager.SelectedWorkbook.SelectedCarModel.TKRadius);
                    num = num + direction;
                    if (CheckRadiusValiditiy(num))
                    {
                        TolManager.SelectedWorkbook.SelectedCarModel.TKRadius = num.ToString();
                    }
                }
                catch { }
            }

        }

        /// <summary>
        /// A count of zero or less is raised to 1 before stepping. For example, "0" with +1 gives
        /// "2", and "0" with -1 gives 0, which fails the check, so the value stays "0". This method
        /// has no try block, so a non-numeric count throws to the caller.
        /// </summary>
        public void ChangeMainGraphRow(int direction)
        {
            double num = Convert.ToDouble(IntManager.RowCount);
            if (num <= 0)
            {
                num = 1;
            }
            num = num + direction;
            if (CheckRowColumnValidity(num))
            {
                IntManager.RowCount = num.ToString();
            }
        }
        public void ChangeMainGraphCol(int direction)
        {
            double num = Convert.ToDouble(IntManager.ColCount);
            if (num <= 0)
            {
                num = 1;
            }
            num = num + direction;
            if (CheckRowColumnValidity(num))
                IntManager.ColCount = num.ToString();
        }

        /// <summary>
        /// Same rule as ChangeMainGraphRow, applied to the grid of the graphs view instead of the
        /// main window.
        /// </summary>
        public void ChangeGraphGraphRow(int direction)
        {
            double num = Convert.ToDouble(IntManager.GraphsRowCount);
            if (num <= 0)
            {
                num = 1;
            }
            num = num + direction;
            if (CheckRowColumnValidity(num))
                IntManager.GraphsRowCount = num.ToString();
        }
        public void ChangeGraphGraphCol(int direction)
        {
            double num = Convert.ToDouble(IntManager.GraphsColCount);
            if (num <= 0)
            {
                num = 1;
            }
            num = num + direction;
            if (CheckRowColumnValidity(num))
                IntManager.GraphsColCount = num.ToString();
        }



        /// <summary>
        /// These step methods work on the layout of the selected control. Convert.ToInt32 rejects
        /// decimals such as "2.5", and a null SelectedControl throws. Both cases are swallowed, so
        /// the call has no effect.
        /// </summary>
        public void ChangeMainDetRow(int direction)
        {
            try
            {
                int num = Convert.ToInt32(IntManager.SelectedControl.Row);
                if (num <= 0)
                {
                    num = 1;
                }
                num = num + direction;
                if (CheckRowColumnValidity(num))
                    IntManager.SelectedControl.Row = num.ToString();
            }
            catch { }

        }
        public void ChangeMainDetCol(int direction)
        {
            try
            {
                int num = Convert.ToInt32(IntManager.SelectedControl.Column);
                if (num <= 0)
                {
                    num = 1;
                }
                num = num + direction;
                if (CheckRowColumnValidity(num))
                    IntManager.SelectedControl.Column = num.ToString();

            }
            catch { }

        }
        /// <summary>
        /// The height is the control's RowSpan. For example, a span of "1" with -1 gives 0, which
        /// is rejected, so a control always spans at least one row.
        /// </summary>
        public void ChangeMainDetHeight(int direction)
        {
            try
            {
                int num = Convert.ToInt32(IntManager.SelectedControl.RowSpan);
                if (num <= 0)
                {
                    num = 1;
                }
                num = num + direction;
                if (CheckRowColumnValidity(num))
                    IntManager.SelectedControl.RowSpan = num.ToString();

            }
            catch { }

        }
        public void ChangeMainDetWidth(int direction)
        {
            try
            {
                int num = Convert.ToInt32(IntManager.SelectedControl.ColumnSpan);
                if (num <= 0)
                {
                    num = 1;
                }
                num = num + direction;
                if (CheckRowColumnValidity(num))
                    IntManager.SelectedControl.ColumnSpan = num.ToString();
            }
            catch { }

        }


        /// <summary>
        /// These mirror the ChangeMainDet methods but act on IntManager.SelectedGraph, the graph
        /// picked in the graphs layout.
        /// </summary>
        public void ChangeGraphDetRow(int direction)
        {
            try
            {
                int num = Convert.ToInt32(IntManager.SelectedGraph.Row);
                if (num <= 0)
                {
                    num = 1;
                }
                num = num + direction;
                if (CheckRowColumnValidity(num))
                    IntManager.SelectedGraph.Row = num.ToString();
            }
            catch { }

        }
        public void ChangeGraphDetCol(int direction)
        {
            try
            {
                int num = Convert.ToInt32(IntManager.SelectedGraph.Column);
                if (num <= 0)
                {
                    num = 1;
                }
                num = num + direction;
                if (CheckRowColumnValidity(num))
                    IntManager.SelectedGraph.Column = num.ToString();
            }
            catch { }

        }
        public void ChangeGraphDetHeight(int direction)
        {
            try
            {
                int num = Convert.ToInt32(IntManager.SelectedGraph.RowSpan);
                if (num <= 0)
                {
                    num = 1;
                }
                num = num + direction;
                if (CheckRowColumnValidity(num))
                    IntManager.SelectedGraph.RowSpan = num.ToString();
            }
            catch { }

        }
        public void ChangeGraphDetWidth(int direction)
        {
            try
            {
                int num = Convert.ToInt32(IntManager.SelectedGraph.ColumnSpan);
                if (num <= 0)
                {
                    num = 1;
                }
                num = num + direction;
                if (CheckRowColumnValidity(num))
                    IntManager.SelectedGraph.ColumnSpan = num.ToString();
            }
            catch { }

        }

        /// <summary>
        /// The whole test is whether the Settings subfolder exists. A fresh install with no data
        /// folder at all is also treated as the old format, which triggers the migration pass.
        /// </summary>
        public bool HasOldFileFormat()
        {

            if (!Directory.Exists(settingspath) )
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Creates the folders in parent-first order, although CreateDirectory would also build
        /// missing parents. DBArchivePath is not in this list.
        /// </summary>
        public void CreateDefaultFolders()
        {
            try
            {
                Directory.CreateDirectory(plspath);
                Directory.CreateDirectory(settingspath);
                Directory.CreateDirectory(profilepath);
                Directory.CreateDirectory(exportpath);
                Directory.CreateDirectory(LoggingPath);
                Directory.CreateDirectory(ImagePath);

            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }


        }



        //Loads the currently selected profile and applies the appropriate settings/spec/visualsettings
        // to the application.
        public void UpdateProfile()
        {
            // Raising this notification makes bindings read the getter again, which recomputes the
            // flag from the current selection.
            OnPropertyChanged("SelectedProfileExists");
        }

        /// <summary>
        /// ProfMan.LoadProfile runs first. After that each data file is reread only if it exists on
        /// disk, in the order settings, tolerance, visual, graph, shift chart. The first reread
        /// that fails shows a message and returns false. Managers later in the order keep their old
        /// data, and ProfileIsModified is left as it was.
        /// </summary>
        public bool LoadProfile()
        {
            bool ProfileLoaded = false;
            if (ProfMan.LoadProfile())
            {
                Console.WriteLine("Succesfully Loaded Profile");
                ProfileLoaded = true;

            }
            else
            {
                Console.WriteLine("Error Loading Profile");
                ProfileLoaded = false;
            }

            if (ProfileLoaded)
            {
                if (File.Exists(SettingdataPath))
                {
                    bool sucess = SettingManager.ReReadSettingsFile();
                    if (sucess)
                    {
                        Console.WriteLine("Settings File Successfully Loaded");
                        OnPropertyChanged("SettingManager");
                    }
                    else
                    {
                        DevExpress.Xpf.Core.DXMessageBox.Show("There Was A Problem With Your Settings File");
                        return false;
                    }

                }
                if (File.Exists(ToleranceDataPath))
                {
                    bool sucess = TolManager.ReReadWorkBook();
                    if (sucess)
                    {
                        Console.WriteLine("SpreadSheet Successfully Loaded");
                        // The car model's speed mode follows the device type from the settings
                        // file that was just reread. This is why settings must be loaded before
                        // the workbook.
                        if (SettingManager.DeviceIsEZSpeed)
                            TolManager.SelectedWorkbook.SelectedCarModel.IsSpeedMode = true;
                        else
                            TolManager.SelectedWorkbook.SelectedCarModel.IsSpeedMode = false;



                        OnPropertyChanged("TolManager");
                    }
                    else
                    {
                        DevExpress.Xpf.Core.DXMessageBox.Show("There Was A Problem WIth Your Tolerance SpreadSheet");
                        return false;
                    }

                }
                if (File.Exists(InterfaceDataPath))
                {


                    bool sucess = IntManager.ReReadInterfaceData();
                    if (sucess)
                    {
                        Console.WriteLine("Visual Settings File Successfully Loaded");
                        OnPropertyChanged("IntManager");
                    }
                    else
                    {
                        DevExpress.Xpf.Core.DXMessageBox.Show("There Was An Error WIth Your VisualSettings");
                        return false;
                    }
                }

                if (File.Exists(GraphManager.SettingsGraphData))
                {
                    bool sucess = GraphManager.ReadInGraphFile();
                    if (sucess)
                    {
                        Console.WriteLine("Graph Settings Succesfully Loaded");
                        OnPropertyChanged("GraphManager");
                    }
                    else
                    {
                        DevExpress.Xpf.Core.DXMessageBox.Show("There Was An Error With Your Graph Settings");
                        return false;
                    }
                }

                if (File.Exists(ShiftChartPath))
                {
                    bool sucess = ShiftManager.GetChartData();
                    if (sucess)
                    {
                        Console.WriteLine("Shift Settings Succesfully Loaded");
                        OnPropertyChanged("ShiftManager");
                    }
                    else
                    {
                        DevExpress.Xpf.Core.DXMessageBox.Show("There was an Error With Your ShiftChart");
                        return false;
                    }
                }
                else
                {
                    //Revert back to the base/not customized shiftchart.
                    ShiftManager.ClearAndDefault();
                    GridShiftData.Children.Clear();
                    GridShiftData.RowDefinitions.Clear();
                    GridShiftData.ColumnDefinitions.Clear();

                }


            }
            else
            {
                DevExpress.Xpf.Core.DXMessageBox.Show("There was a problem loading your files");
                return false;
            }

           
            // This is reached only when every existing file reread successfully. The flag is
            // cleared and the profile's modified-state file is written.
            ProfileIsModified = false;
            ProfMan.WriteModifiedTextFile();
            return true;
        }

        public void CheckProfileModified()
        {
            // Reads the state that ProfMan loaded at start-up, so a profile left unsaved in an
            // earlier session opens already marked as modified. The flag is only ever raised here,
            // never cleared.
            if (ProfMan.ProfileModifiedStartUp)
            {
                ProfileIsModified = true;
            }
        }

        /// <summary>
        /// These reset methods write a fixed path to the shared Export folder under the public
        /// documents folder. The path is a literal rather than exportpath, so it does not follow
        /// the Common Documents lookup.
        /// </summary>
        public void SetExportPathToDefault()
        {
            SettingManager.Setting.ExportPath = "C:\\Users\\Public\\Documents\\CalvoMex\\PLS\\Export";
        }
        public void SetTxtExportPathToDefault()
        {
            SettingManager.Setting.TxtExportPath = "C:\\Users\\Public\\Documents\\CalvoMex\\PLS\\Export";
        }

        public void SetTxtExportLastMeasPathToDefault()
        {
            SettingManager.Setting.TxtExportLastMeasPath = "C:\\Users\\Public\\Documents\\CalvoMex\\PLS\\Export";
        }

        public void SetExportPathToDefaultIns()
        {
            SettingManager.Setting.ExportInspPath = "C:\\Users\\Public\\Documents\\CalvoMex\\PLS\\Export";
        }

        public void SetLogoPathToDefault()
        {
            // An empty string clears the client logo setting.
            SettingManager.Setting.ClientImage = "";
        }

        /// <summary>
        /// After ProfMan creates the profile from the current state, the new profile counts as
        /// saved, so the modified flag is cleared and ProfMan's bindings are refreshed.
        /// </summary>
        public bool CreateProfileFromCurrent(string name)
        {
            if (ProfMan.CreateProfileFromCurrent(name))
            {
                OnPropertyChanged("ProfMan");
                ProfileIsModified = false;
                OnPropertyChanged("ProfileIsModified");
                return true;
            }
            return false;
        }

        /// <summary>
        /// The spec file is backed up before the profile is saved. If the backup fails, the profile
        /// is not written at all. Each failure shows its own message and returns false, and the
        /// modified flag is cleared only on full success.
        /// </summary>
        public bool OverwriteCurrentProfile()
        {
            if (ProfMan.BackUpSpec())
            {
                if (ProfMan.SaveCurrentLoadedProfile())
                {
                    ProfileIsModified = false;
                    return true;
                }
                else
                {
                    DevExpress.Xpf.Core.DXMessageBox.Show("Error Saving Current Profile");
                    return false;
                }
            }
            else
            {
                DevExpress.Xpf.Core.DXMessageBox.Show("Error saving current Spec File.");
                return false;
            }
        }

        public bool DeleteSelectedProfile()
        {
            if (ProfMan.DeleteSelectedProfile())
            {
                ProfileIsModified = false;
                OnPropertyChanged("ProfileIsModified");
                OnPropertyChanged("ProfMan");
                return true;
            }
            return false;
        }

        public bool ImportProfile(string filename)
        {
            if (ProfMan.ImportProfile(filename))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A newly created profile is recorded as unmodified on disk through
        /// WriteUnmodifiedTextFile, and the in-memory flag is cleared to match.
        /// </summary>
        public bool CreateNewProfile()
        {
            if (ProfMan != null)
            {
                if (ProfMan.CreateNewProfile())
                {

                    ProfMan.WriteUnmodifiedTextFile();
                    ProfileIsModified = false;
                    OnPropertyChanged("ProfMan");
                    return true;
                }
            }
            return false;
        }

       /// <summary>
       /// Passes the file to ProfMan, which builds a file holder for the selected profile. The
       /// result is returned as is.
       /// </summary>
       public bool ImportFilesToProfile(string filename)
        {
            bool success = ProfMan.CreateFileHolderFromSelectedProfile(filename);
            if (success)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public bool ExportProfile(string filepath)
        {
            if (ProfMan.ExportProfile(filepath))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        #endregion

        #region "Tolerance Specifics"

        public void DeleteSelectedCar()
        {
            TolManager.SelectedWorkbook.DeleteCar("");
            OnPropertyChanged("CarModelList");
        }

        public void SetCarImage(string path)
        {
            TolManager.SelectedWorkbook.SelectedCarModel.SetCarImage(path);
        }

        public void SetDefaultCarImage()
        {
            TolManager.SelectedWorkbook.SelectedCarModel.SetDefaultCarImage();
        }


        /// <summary>
        /// The import runs through a separate SettingsManager instance, not the bound
        /// SettingManager. The result is only reported in a message box and is not returned.
        /// </summary>
        public void ImportSettingsFile(string path)
        {
            SettingsManager mgr = new SettingsManager();
            bool sucess = mgr.Import(path);
            if (sucess)
            {
                DevExpress.Xpf.Core.DXMessageBox.Show("Import Successfull");
            }
            else
            {
                DevExpress.Xpf.Core.DXMessageBox.Show("Import Failed Try Again");
            }
        }

        /// <summary>
        /// A null or whitespace path is replaced by the ProfMan default window image for the given
        /// location. For an unknown location the switch leaves the blank path unchanged, and that
        /// blank path is then passed on.
        /// </summary>
        public void ParseWindowImage(string location,string path)
        {

        
            if (String.IsNullOrWhiteSpace(path))
            {
                switch (location)
                {
                    case "LF": path = ProfMan.defaultLFWindow;
                        break;
                    case "LR": path = ProfMan.defaultLRWindow;
                        break;
                    case "RF": path = ProfMan.defaultRFWindow;
                        break;
                    case "RR": path = ProfMan.defaultRRWindow;
                        break;
                    case "HD": path = ProfMan.defaultLFWindow;
                        break;
                    case "TK": path = ProfMan.defaultLFWindow;
                        break;
                }
              
                
            }
            TolManager.SelectedWorkbook.SelectedCarModel.SetWindowImage(location, path);

        }

        public void ParseDoorImage(string location, string path)
        {
            // Only the exact string "Default" selects the built-in image, and the match is
            // case-sensitive. For an unknown location, "Default" itself is passed through as the
            // path. Any other path is set as given.
            if (path == "Default")
            {
                //we want the default profile.
                switch (location)
                {
                    case "LF":
                        path = ProfMan.defaultLFDoor;
                        break;
                    case "LR":
                        path = ProfMan.defaultLRDoor;
                        break;
                    case "RF":
                        path = ProfMan.defaultRFDoor;
                        break;
                    case "RR":
                        path = ProfMan.defaultRRDoor;
                        break;
                    case "HD":
                        path = ProfMan.defaultHood;
                        break;
                    case "TK":
                        path = ProfMan.defaultTrunk;
                        break;

                }
                TolManager.SelectedWorkbook.SelectedCarModel.SetDoorImage(location, path);
            }
            else
            {
                TolManager.SelectedWorkbook.SelectedCarModel.SetDoorImage(location, path);
            }
        }

        #endregion

        public void NewInterface()
        {
            InterfaceManager man = new InterfaceManager();
        }

        public void FireTolChanged()
        {
            OnPropertyChanged("TolManager");
        }

        /// <summary>
        /// The updater's ini file takes priority over the install under Program Files. If the ini
        /// exists, the release path is never tried, even when the executable the ini points to is
        /// missing.
        /// </summary>
        public void LaunchPLS()
        {
            string ezupdateiniPath = "C:\\Users\\Public\\Documents\\CalvoMex\\Updater\\PLS\\pls.ini";
            string releasePath = "C:\\Program Files (x86)\\CalvoMex\\PLS\\PLS.exe";
            string devPath = "";

            if (File.Exists(ezupdateiniPath))
            {
                string[] lines = File.ReadAllLines(ezupdateiniPath);

                // The second line of the ini is expected to look like key=folder\. The text after
                // the first '=' plus "PLS.exe" gives, for example, "folder\PLS.exe". With no '=',
                // IndexOf returns -1 and the whole line is used as the folder.
                if (lines.Length >= 2)
                {
                    devPath = lines[1].Substring(lines[1].IndexOf('=') + 1);
                    devPath += "PLS.exe";
                }

          

                if (File.Exists(devPath))
                {
                    // A new process is started only when no process named PLS is running.
                    // Otherwise the running instance is brought to the front instead of starting a
                    // second one.
                    if (!CheckIfPLSRunning())
                    {

                        ProcessStartInfo startInfo = new ProcessStartInfo();
                        startInfo.FileName = devPath;
                        startInfo.Arguments = "WizardOKRunPLS";
                        Process.Start(startInfo);

                    }
                    else
                    {

                        // This ensures that we switch to the PLS html interface if we already have it open
                        var curProcName = Process.GetCurrentProcess().ProcessName;
                        Process[] pName = Process.GetProcessesByName("PLS");
                        if (pName.Length != 0)
                        {
                            Process proc = Process.GetCurrentProcess();
                            var index = 0;
                            // If the first process found is this process itself, the second entry
                            // is used. The foreground window must belong to the other PLS
                            // instance.
                            if (pName[0].Id == proc.Id)
                            {
                                index = 1;
                            }

                            var hWnd = pName[index].MainWindowHandle;
                            // A minimized window is restored first. SetForegroundWindow alone does
                            // not bring a minimized window back on screen.
                            if (IsIconic(hWnd))
                            {
                                ShowWindowAsync(hWnd, SW_RESTORE);
                            }
                            SetForegroundWindow(hWnd);
                        }

                    }

                }
                else
                {
                    DevExpress.Xpf.Core.DXMessageBox.Show("We could not detect an installed version of PLS");
                }
            }
            else if (File.Exists(releasePath))
            {
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.FileName = releasePath;
                Process.Start(startInfo);
            }
            else
            {
                DevExpress.Xpf.Core.DXMessageBox.Show("We could not detect an installed version of PLS");
            }
        }

        /// <summary>
        /// Restarts every process named PLS in turn. The executable path is read from MainModule
        /// before Kill, while the process is still running, and the same file is started again
        /// after a 100 ms pause. Thread.Sleep blocks the calling thread during that pause.
        /// </summary>
        public async void CloseAndRestartPLS()
        {
            var curProcName = Process.GetCurrentProcess().ProcessName;
            Process[] pName = Process.GetProcessesByName("PLS");
            if(pName.Length != 0)
            {
                foreach(Process proc in pName)
                {
                    var filePath = proc.MainModule.FileName;
                    proc.Kill();
                    Thread.Sleep(100);

                    Process.Start(filePath);
                }
              
            }
        }

        /// <summary>
        /// Matches by process name only. Any process called PLS counts as running, including this
        /// one if it carries that name.
        /// </summary>
        public bool CheckIfPLSRunning()
        {
            bool pls;
            Process[] pName = Process.GetProcessesByName("PLS");
            if(pName.Length == 0)
            {
                pls = false;
            }
            else
            {
                pls = true;
            }

            return pls;
        }



        #region "DataBaseSpecific"

        public bool IndividualizeCurrentDatabase()
        {
            bool success = DBManager.IndividualizeCurrentDatabase();
            if (success)
            {
                return true;
            }
            return false;
        }

        #endregion


        //String builder for inspect strings

        public void EditInspectString( )
        {


            string Istring = settingmanager.Setting.InspectString;
            string Ipass = settingmanager.Setting.InspectPass;
            string Iwarning = settingmanager.Setting.InspectWarning;
            string Ifail = settingmanager.Setting.InspectFail;
            string Inull = settingmanager.Setting.InspectNull;
            InspectStringBuilderViewModel vm = new InspectStringBuilderViewModel(Istring, Ipass, Iwarning, Ifail,Inull);
            InspectStringBuilder editString = new InspectStringBuilder(vm);
            editString.ShowDialog();

            settingmanager.Setting.InspectString = vm.FinalInspectString;
            settingmanager.Setting.InspectFail = vm.FailString;
            settingmanager.Setting.InspectPass = vm.PassString;
            settingmanager.Setting.InspectNull = vm.NullString;
            settingmanager.Setting.InspectWarning = vm.WarningString;


        }

        //Saving



        //Saves all settings spec, and visual settings to the appropriate profile. 
        //This is the saving to profile save.
        public bool SaveAll()
        {
            // The spec is backed up before any file is written. Its result is kept in specBackup
            // and is not tested in the final condition.
            bool specBackup = ProfMan.BackUpSpec();
            bool foundVisual = false;
            bool foundSettings = false;
            bool foundGraphs = false;
            bool foundShift = false;
            // Each save step runs whether or not the earlier ones succeeded, so one failure does
            // not stop the other files from being written.
            if (IntManager.SaveAllFiles())
            {
                Console.WriteLine("Visual Settings Saved");
                foundVisual = true;
            }

            // Settings are written to a temporary file first, and CopyOver runs only after that
            // succeeds. The settings count as saved only when both steps pass.
            if (SettingManager.CreateTempFile())
            {
                bool succsess = SettingManager.CopyOver();
                if (succsess)
                {
                    Console.WriteLine("Settings Saved");
                    foundSettings = true;
                }
            }
            // The startup-folder step is logged only. It has no effect on the return value.
            if (SettingManager.SetStartupFiles())
            {
                Console.WriteLine("Startup Files Applied");
            }
            else
            {
                Console.WriteLine("There was an error adding icon to startup folder");
            }

            if (GraphManager.Save())
            {
                Console.WriteLine("Graph's Saved");
                foundGraphs = true;
            }

            if (ShiftManager.WriteChart())
            {
                Console.WriteLine("Shift Graph Saved");
                foundShift = true;
            }

            // True only when visual, settings, graph and shift chart all saved. Only then is the
            // modified-state file written. The in-memory ProfileIsModified flag is left as it is
            // here.
            if (foundSettings && foundGraphs != false && foundShift != false && foundVisual)
            {
                Console.WriteLine("Profile Is Now UnModified");
                ProfMan.WriteModifiedTextFile();

                return true;
            }
            return false;
        }

        /// <summary>
        /// Forwards one shift definition, made of a start, an end and three parallel lists, to the
        /// shift chart manager. It is written to disk later by WriteChart in SaveAll.
        /// </summary>
        public void SaveShiftData(string start, string end, List<string> name,List<string> inList,List<string> outList)
        {
            ShiftManager.SaveShiftData(start, end, name,inList,outList);
        }



        //So that we can perform stuff on all controls that inherit the usercontrol base class
        public static IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj) where T : DependencyObject
        {
            if (depObj != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                    if (child != null && child is T)
                    {
                        yield return (T)child;
                    }

                    foreach (T childOfChild in FindVisualChildren<T>(child))
                    {
                        yield return childOfChild;
                    }
                }
            }
        }


        //Event for removing controls from the main grid
        public event EventHandler<EventArgs> RemoveControlFromGrid;

        public void OnRemoveControlFromGrid(object sender, EventArgs e)
        {
            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the call cannot leave a null delegate to invoke.
            EventHandler<EventArgs> handler = RemoveControlFromGrid;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        /// <summary>
        /// Raises the remove event before the IntManager notification, so the window has removed
        /// the control by the time bindings re-read the layout.
        /// </summary>
        public void RemoveControl(object sender, EventArgs e)
        {
            OnRemoveControlFromGrid(sender, e);
            OnPropertyChanged("IntManager");
        }

        //Event For updating the main winodows grid when a new control is dragged from the toolbox.
        public event EventHandler<EventArgs> UpdateGridMainWindow;

        public void OnUpdateGridMainWindow(object sender, EventArgs e)
        {
            EventHandler<EventArgs> handler = UpdateGridMainWindow;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        public void UpdateGrid(object sender, EventArgs e)
        {
            OnUpdateGridMainWindow(sender, e);
        }



    }//eop
}
