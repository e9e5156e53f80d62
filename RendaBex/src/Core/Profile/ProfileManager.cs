/*
 * Keeps named configuration profiles on disk and moves files between them and the shared live
 * locations the rest of the application reads. Each profile is a folder under the Profiles
 * directory in the common documents area, holding copies of the settings .data files, the spec and
 * shift-chart spreadsheets and the images, plus a zip of those files stored under a folder named
 * after the profile. Loading extracts that zip into a Temp folder, sorts the files back into the
 * shared settings, images and root folders, deletes Temp, and records the profile name in
 * CurrentProfile.txt. Creating or saving goes the other way: live files are copied into the
 * profile folder and its zip is rebuilt. CurrentProfile.txt is read at construction, and a
 * "123Modified-" prefix in it marks unsaved changes. Setters raise PropertyChanged so bound views
 * refresh.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Resources;
using Ionic.Zip;
using DevExpress.Xpf.Core;
using RendaBex.Core.Interface.UserControls;
using RendaBex.Properties;

namespace RendaBex.Core.Profile
{
    /// <summary>
    /// All associated file paths with a profile
    ///     Default Profile : C:\Users\Public\Documents\CalvoMex\PLS\Profiles\Default
    ///     Automation Profile : C:\Users\Public\Documents\CalvoMex\PLS\Profiles\Automation Default
    ///     Shared Default Settings File Path: C:\Users\Public\Documents\CalvoMex\PLS\Settings\Settings.data
    ///     Shared Default Visual Settings File Path : C:\Users\Public\Documents\CalvoMex\PLS\Settings\VisualSettings.data
    ///     Shared Default Specification File Path: : C:\Users\Public\Documents\CalvoMex\PLS\spec.xlsx
    ///     Shared Default Graph Setting File Path: : C:\Users\Public\Documents\CalvoMex\PLS\Settings\GraphSettings.data
    ///     Shared Default Pictures File Path : C:\Users\Public\Documents\CalvoMex\PLS\Images\
    ///     Shared Default Pictures File List:
    ///         -- C:\Users\Public\Documents\CalvoMex\PLS\Images\Logo.png
    ///         -- C:\Users\Public\Documents\CalvoMex\PLS\Images\DefaultVehicle.png
    ///         -- C:\Users\Public\Documents\CalvoMex\PLS\Images\RearLeftDoor.png
    ///         -- C:\Users\Public\Documents\CalvoMex\PLS\Images\RearLeftWindow.png
    ///         -- C:\Users\Public\Documents\CalvoMex\PLS\Images\RearRightDoor.png
    ///         -- C:\Users\Public\Documents\CalvoMex\PLS\Images\RearRightWindow.png
    ///         -- C:\Users\Public\Documents\CalvoMex\PLS\Images\Trunk.png
    ///         -- C:\Users\Public\Documents\CalvoMex\PLS\Images\Hood.png
    ///         -- C:\Users\Public\Documents\CalvoMex\PLS\Images\FrontLeftDoor.png
    ///         -- C:\Users\Public\Documents\CalvoMex\PLS\Images\FrontLeftWindow.png
    ///         -- C:\Users\Public\Documents\CalvoMex\PLS\Images\FrontRightDoor.png
    ///         -- C:\Users\Public\Documents\CalvoMex\PLS\Images\FrontRightWindow.png
    /// </summary>
    public class ProfileManager : INotifyPropertyChanged
    {
        /// <summary>
        /// public static Readonly List of all possible default profile names
        /// </summary>
        public static readonly ReadOnlyCollection<string> DefaultProfileNames = new List<string> { "Default", "Automation Default"}.AsReadOnly() ;
        /// <summary>
        /// is profile modified at startup
        /// </summary>
        public bool ProfileModifiedStartUp = false;
        /// <summary>
        /// Root of the application's shared data; LoadProfile copies unrecognised profile files
        /// here, so a profile's spec.xlsx lands at DefaultTolerancePath.
        /// </summary>
        public string PLSPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\CalvoMex\\PLS\\";
        /// <summary>
        /// Folder holding the live .data settings and the shift chart; LoadProfile copies matching
        /// profile files here, and create and save collect every .data file from it.
        /// </summary>
        public string PLSSettingsFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\CalvoMex\\PLS\\Settings\\";
        /// <summary>
        /// default profile path where all profiles are saved
        /// </summary>
        public string DefaultProfilePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\CalvoMex\\PLS\\Profiles\\";
        /// <summary>
        /// default path of settings path of PLS
        /// </summary>
        public string DefaultSettingsPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\CalvoMex\\PLS\\Settings\\Settings.data";
        /// <summary>
        /// default visual settings path of PLS
        /// </summary>
        public string DefaultVisualSettingsPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\CalvoMex\\PLS\\Settings\\VisualSettings.data";
        /// <summary>
        /// default spec path of PLS
        /// </summary>
        public string DefaultTolerancePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\CalvoMex\\PLS\\spec.xlsx";
        /// <summary>
        /// default Graph Settings Path Of PLS
        /// </summary>
        public string DefaultGraphPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\CalvoMex\\PLS\\Settings\\GraphSettings.data";
        /// <summary>
        /// default shift path of PLS
        /// </summary>
        public string DefaultShiftPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\CalvoMex\\PLS\\Settings\\ShiftChartSettings.xlsx";
        /// <summary>
        /// image file path for PLS main directory
        /// </summary>
        public string DefaultImagePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\CalvoMex\\PLS\\Images";
        /// <summary>
        /// all default Images of PLS
        /// </summary>
        public string defaultLFDoor = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + @"\CalvoMex\PLS\Images\FrontLeftDoor.png";
        public string defaultLRDoor = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + @"\CalvoMex\PLS\Images\RearLeftDoor.png";
        public string defaultRFDoor = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + @"\CalvoMex\PLS\Images\FrontRightDoor.png";
        public string defaultRRDoor = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + @"\CalvoMex\PLS\Images\RearRightDoor.png";
        public string defaultHood = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + @"\CalvoMex\PLS\Images\Hood.png";
        public string defaultTrunk = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + @"\CalvoMex\PLS\Images\Trunk.png";
        public string defaultLFWindow = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + @"\CalvoMex\PLS\Images\FrontLeftWindow.png";
        public string defaultLRWindow = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + @"\CalvoMex\PLS\Images\RearLeftWindow.png";
        public string defaultRFWindow = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + @"\CalvoMex\PLS\Images\FrontRightWindow.png";
        public string defaultRRWindow = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + @"\CalvoMex\PLS\Images\RearRightWindow.png";
        /// <summary>
        /// user's default directory for images 
        /// important due to some tiny differences when using the image dialog's locate function
        /// </summary>
        public string DefaultPicDirPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + @"\CalvoMex\PLS\Images\";
        /// <summary>
        /// name of the images folder inside a profile
        /// </summary>
        public string ProfilePicDirFolderName = "Images\\";
        /// <summary>
        /// <see cref="ProfileFileHolderClass.PictureExtensionList"/>
        /// </summary>
        public List<string> PictureExtensionList = new List<string>
        {
         ".png", ".tiff", ".jpeg", ".bmp", ".bat", ".jfif", "heif", ".bpg", ".gif",
         ".svg", ".hdr"
        };
        /// <summary>
        /// all profile names are stored in this list 
        /// </summary>
        private List<string> availableprofiles = new List<string>();
        /// <summary>
        /// Profile that LoadProfile, ExportProfile and DeleteSelectedProfile act on; it is separate
        /// from the one recorded as loaded.
        /// </summary>
        private string selectedprofilename;
        /// <summary>
        /// current loaded profile stored here
        /// </summary>
        private string currentloadedprofile = string.Empty;
        /// <summary>
        /// Backing value returned by NewProfileName when no profile is selected, and whatever that
        /// getter last computed otherwise.
        /// </summary>
        private string newprofilename;
        /// <summary>
        /// helper class for import and export profile
        /// </summary>
        private ProfileFileHolderClass selectedimport = new ProfileFileHolderClass();
        /// <summary>
        /// import successful boolean
        /// </summary>
        public bool ImportSuccess = false;
        /// <summary>
        /// Backing field for ProfileName.
        /// </summary>
        private string profilename = string.Empty;
        /// <summary>
        /// is it user cancelled
        /// </summary>
        public bool UserCancelledProfile = false;
        /// <summary>
        /// main constructor of profile manager class
        /// populates profiles list and checks current profile list at constructor
        /// </summary>
        public ProfileManager()
        {
            // Going through the property setter raises a change notification before any profile
            // data is read.
            ProfileName = string.Empty;
            // Order matters: the list is built from the profile folders first, which also creates
            // the Profiles root, and then the loaded name is read from CurrentProfile.txt.
            PopulateProfilesList();
            CheckCurrentLoadedProfile();
        }
        /// <summary>
        /// <see cref="profilename"/>
        /// </summary>
        public string ProfileName
        {
            set
            {
                profilename = value;
                OnPropertyChanged("ProfileName");
            }
            get
            {
                return profilename;
            }

        }
        /// <summary>
        /// Built fresh on every read; the setter discards its value, so assigning this property
        /// changes nothing.
        /// </summary>
        public string CurrentProfileTextPath
        {
            get
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\CalvoMex\\PLS\\Profiles\\CurrentProfile.txt";
            }
            set { }
        }
        /// <summary>
        /// temporary folder while extracting zip files
        /// </summary>
        public string tempFolder
        {
            get
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\CalvoMex\\PLS\\Temp";
            }
            set
            { }
        }

        /// <summary>
        /// These Temp paths sit inside the folder that LoadProfile extracts into and deletes when
        /// it finishes, so files there last only for the length of one load.
        /// </summary>
        public string tempTolPath
        {
            get
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\CalvoMex\\PLS\\Temp\\spec.xlsx";
            }
            set { }
        }
        public string tempVisPath
        {
            get
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\CalvoMex\\PLS\\Temp\\VisualSettings.data";
            }
            set { }
        }
        public string tempSettingPath
        {
            get
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\CalvoMex\\PLS\\Temp\\Settings.data";
            }
            set { }
        }
        public string tempGraphPath
        {
            get
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\CalvoMex\\PLS\\Temp\\GraphSettings.data";
            }
            set { }
        }
        public string tempShiftPath
        {
            get
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\CalvoMex\\PLS\\Temp\\ShiftChartSettings.xlsx";
            }
            set { }
        }
        /// <summary>
        /// Destination of BackUpSpec's timestamped copies of the live spec spreadsheet.
        /// </summary>
        public string SpecBackUpFolder
        {
            get
            {
                return Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\CalvoMex\\\\PLS\\\\SpecBackUp";
            }
            set { }
        }

        /// <summary>
        /// Only assigning a whole new list raises a change notification; the Add and Remove calls
        /// elsewhere in this class change the list in place and raise none.
        /// </summary>
        public List<string> AvailableProfiles
        {
            get
            {
                return availableprofiles;
            }
            set
            {
                availableprofiles = value;
                OnPropertyChanged("AvailableProfiles");
            }
        }

        /// <summary>
        /// Setting this does not load anything; LoadProfile reads it as the name of the zip to
        /// open.
        /// </summary>
        public string SelectedProfileName
        {
            get { return selectedprofilename; }
            set
            {
                selectedprofilename = value;
                OnPropertyChanged("SelectedProfileName");
            }
        }
        /// <summary>
        /// Name recorded as the active profile; it is used as a folder name by
        /// SaveCurrentLoadedProfile and as the base for NewProfileName.
        /// </summary>
        public string CurrentLoadedProfile
        {
            set
            {
                currentloadedprofile = value;
                OnPropertyChanged("CurrentLoadedProfile");
            }
            get
            {
                return currentloadedprofile;
            }
        }
        /// <summary>
        /// Replaced by CreateFileHolderFromSelectedProfile during an import preview.
        /// </summary>
        public ProfileFileHolderClass SelectedImport
        {
            get
            {
                return selectedimport;
            }
            set
            {
                selectedimport = value;
                OnPropertyChanged("SelectedImport");
            }
        }
        /// <summary>
        /// new profile created by LoadProfile function
        /// </summary>
        public string NewProfileName
        {
            // Derives a suggested name by bumping the trailing digit of CurrentLoadedProfile,
            // although the guard checks SelectedProfileName. Example: "Line4" ends in 4, i becomes
            // 5, one char is removed, giving "Line5". "Profile" has no digit and gives "Profile1".
            // CurrentLoadedProfile must not be empty, or the index below is out of range.
            get
            {
                if (SelectedProfileName != null)
                {
                    char lastdigit = '\0';
                    char digit = CurrentLoadedProfile[CurrentLoadedProfile.Length - 1];
                    if (Char.IsDigit(digit))
                    {
                        int i = (int)Char.GetNumericValue(digit);
                        // A trailing 9 carries into the character before it. "Line19": that char
                        // is '1', so it becomes '2' and i resets to -1, then 0, giving "Line20".
                        // For "Line9" the char 'e' is kept as is, i becomes 10, and the result is
                        // "Line10". A name ending in 9 needs at least two characters.
                        if (i == 9)
                        {
                            lastdigit = CurrentLoadedProfile[CurrentLoadedProfile.Length - 2];
                            if (Char.IsDigit(lastdigit))
                            {
                                lastdigit++;
                                i = -1;
                            }
                        }
                        i++;
                        // A nonzero lastdigit means the last two characters are being replaced:
                        // the kept or bumped character followed by the new number.
                        if (lastdigit != 0)
                        {
                            newprofilename = CurrentLoadedProfile.Remove(CurrentLoadedProfile.Length - 2, 2);
                            newprofilename = newprofilename + lastdigit + i;
                        }
                        else
                        {
                            newprofilename = CurrentLoadedProfile.Remove(CurrentLoadedProfile.Length - 1, 1);
                            newprofilename += i;
                        }
                    }
                    else
                    {
                        // Adding an int to a string concatenates its digits, so the number is
                        // appended as text.
                        newprofilename = CurrentLoadedProfile + 1;
                    }
                }
                return newprofilename;
            }
            set
            {
                newprofilename = value;
                OnPropertyChanged("NewProfileName");
            }
        }
        /// <summary>
        /// imports visual settings file
        /// </summary>
        /// <param name="path"></param>
        /// <returns> true if import is successful</returns>
        public bool ImportVisualSettingsFile(string path)
        {
            // Returns false when the source is missing or the copy throws, for example on a locked
            // file; otherwise the live visual settings file is overwritten in place.
            if(!File.Exists(path))
            {
                return false;
            }
            else
            {
                try
                {
                    File.Copy(path, DefaultVisualSettingsPath, true);
                }
                catch
                {
                    return false;
                }
                return true;
            }
        }

        /* PLS Original Profile */
        /// <summary>
        /// creates deafult profile
        /// </summary>
        public void CreateDefaultProfile()
        {
            // Any exception ends the remaining steps and is only logged, so a partial Default
            // folder can be left behind.
            try
            {
                #region default profile create
                Directory.CreateDirectory(DefaultProfilePath+"Default");
                // The embedded example spreadsheet is always written and replaces any spec already
                // in the Default folder.
                File.WriteAllBytes(DefaultProfilePath + "Default\\spec.xlsx", Resources.ExampleSpec);
                // Settings lines are appended, so each call adds another full set to
                // Default\Settings.data.
                CreateDefaultSettingsFile();
                Console.WriteLine("Default Profile Created");
                // The shared visual settings file is only checked here; the file that gets created
                // is the Default profile's own copy.
                if (!File.Exists(DefaultVisualSettingsPath))
                {
                CreateDefaultVisualSettingsFile();
                }
                // Only a first run, with no CurrentProfile.txt yet, makes Default the loaded
                // profile.
                if(!File.Exists(CurrentProfileTextPath))
                {
                    CurrentLoadedProfile = "Default";
                }
                using (ZipFile zip = new ZipFile())
                {
                    DirectoryInfo directorySelected = new DirectoryInfo(DefaultProfilePath + "Default");
                    // The file list is taken before the zip is saved into the same folder, so on a
                    // first run the new zip does not contain itself.
                    foreach (FileInfo fileToCompress in directorySelected.GetFiles())
                    {
                        // Files are stored under a "Default" folder inside the archive, which is
                        // the layout LoadProfile expects when it looks in Temp\Default.
                        zip.AddFile(fileToCompress.FullName, "Default");
                    }
                    zip.Save(DefaultProfilePath + "Default\\Default.zip");
                }
                if (!File.Exists(CurrentProfileTextPath))
                {
                    SelectedProfileName = "Default";
                    // LoadProfile extracts the zip just written and copies its files to the live
                    // locations; WriteUnmodifiedTextFile then rewrites CurrentProfile.txt without
                    // the modified marker.
                    LoadProfile();
                    WriteUnmodifiedTextFile();
                }
                AvailableProfiles.Add("Default");
                #endregion
            }
            catch (Exception e)
            {
                Console.WriteLine("Error Creating Default Profile");
                Console.WriteLine(e.ToString());
            }
        }

        /// <summary>
        /// creates image files
        /// </summary>
        public void CreateImageFiles()
        {
            // Paths of the images that the shared folder is expected to hold, each restored from
            // an embedded resource when missing.
            string logoimage = DefaultImagePath + @"\Logo.png";
            string vehicleimage = DefaultImagePath + @"\DefaultVehicle.png";
            string frontleftimage = DefaultImagePath + @"\FrontLeftDoor.png";
            string rearleftimage = DefaultImagePath + @"\RearLeftDoor.png";
            string frontrightimage = DefaultImagePath + @"\FrontRightDoor.png";
            string rearrightimage = DefaultImagePath + @"\RearRightDoor.png";
            string hoodimage = DefaultImagePath + @"\Hood.png";
            string trunkimage = DefaultImagePath + @"\Trunk.png";
            string frontleftwindow = DefaultImagePath + @"\FrontLeftWindow.png";
            string rearleftwindow = DefaultImagePath + @"\RearLeftWindow.png";
            string frontrightwindow = DefaultImagePath + @"\FrontRightWindow.png";
            string rearrightwindow = DefaultImagePath + @"\RearRightWindow.png";
            // A failure here is only logged, and the saves below then fail one by one and log
            // their own errors.
            if (!Directory.Exists(DefaultImagePath))
            {
                try
                {
                    Directory.CreateDirectory(DefaultImagePath);
                }catch (Exception)
                {
                    Console.WriteLine("Error Creating Image Folder");
                }
                
            }
            // Each image is written only when absent, so an image the user has replaced keeps its
            // content, and a failure with one image does not stop the next.
            if (!File.Exists(logoimage))
            {
                try
                {
                    Resources.defaultClientLogo.Save(logoimage);
                }
                catch (Exception)
                {
                    Console.WriteLine("Error Creating client logo Image");
                }
            }
            if (!File.Exists(vehicleimage))
            {
                try
                {
                    Resources.DefaultVehicle.Save(vehicleimage);
                }
                catch (Exception)
                {
                    Console.WriteLine("Error Creating Default Vehicle Image");
                }
            }
            if (!File.Exists(frontleftimage))
            {
                try
                {
                    Resources.FrontLeftDoor.Save(frontleftimage);
                }
                catch (Exception)
                {
                    Console.WriteLine("Error Creating Default FrontLeft Image");
                }
            }
            if (!File.Exists(rearleftimage))
            {
                try
                {
                    Resources.RearLeftDoor.Save(rearleftimage);
                }
                catch (Exception)
                {
                    Console.WriteLine("Error Creating Default RearLeft Image");
                }
            }
            if (!File.Exists(frontrightimage))
            {
                try
                {
                    Resources.FrontRightDoor.Save(frontrightimage);
                }
                catch (Exception)
                {
                    Console.WriteLine("Error Creating Default FrontRight Image");
                }
            }
            if (!File.Exists(rearrightimage))
            {
                try
                {
                    Resources.RearRightDoor.Save(rearrightimage);
                }
                catch (Exception)
                {
                    Console.WriteLine("Error Creating Default RearRight Image");
                }
            }
            if (!File.Exists(hoodimage))
            {
                try
                {
                    Resources.Hood.Save(hoodimage);
                }
                catch (Exception)
                {
                    Console.WriteLine("Error Creating Default Hood Image");
                }
            }
            if (!File.Exists(trunkimage))
            {
                try
                {
                    Resources.Trunk.Save(trunkimage);
                }
                catch (Exception)
                {
                    Console.WriteLine("Error Creating Default Trunk Image");
                }
            }
            // The window images follow the same rule as the door, hood and trunk images above.
            if(!File.Exists(frontleftwindow))
            {
                try
                {
                    Resources.FrontLeftWindow.Save(frontleftwindow);
                }
                catch (Exception)
                {
                    Console.WriteLine("Error created default lf window");
                }
            }
            if(!File.Exists(rearleftwindow))
            {
                try
                {
                    Resources.RearLeftWindow.Save(rearleftwindow);
                }
                catch (Exception)
                {
                    Console.WriteLine("Error created default lr window");
                }
            }
            if(!File.Exists(frontrightwindow))
            {
                try
                {
                    Resources.FrontRightWindow.Save(frontrightwindow);
                }
                catch (Exception)
                {
                    Console.WriteLine("Error created default rf window");
                }
            }
            if(!File.Exists(rearrightwindow))
            {
                try
                {
                    Resources.RearRightWindow.Save(rearrightwindow);
                }
                catch (Exception)
                {
                    Console.WriteLine("Error created default rr window");
                }
            }
        }

        /// <summary>
        /// creates file holder from selected profile when import profile 
        /// expands zip file that is the profile
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public bool CreateFileHolderFromSelectedProfile(string filename)
        {
            // The setter raises a change notification. GetAvailableFiles fills the new holder from
            // the given profile file, and the result mirrors its ProfileImported flag.
            SelectedImport = new ProfileFileHolderClass(filename);
            SelectedImport.GetAvailableFiles();
            if (SelectedImport.ProfileImported)
            {
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// clears current availableprofiles and
        /// populates the availableprofiles by reading the profiles path directory
        /// </summary>
        public void PopulateProfilesList()
        {
            // Creates the Profiles root on first use so the enumeration below cannot fail on a
            // missing folder.
            if (!Directory.Exists(DefaultProfilePath))
            {
                Directory.CreateDirectory(DefaultProfilePath);
            }
            List<string> tempList = new List<string>();
            // Only subfolders count as profiles, so CurrentProfile.txt in the same root is never
            // listed.
            foreach (string folder in Directory.GetDirectories(DefaultProfilePath))
            {
                // Keeps the text after the last backslash, for example "...\Profiles\Line4" gives
                // "Line4".
                string folderName = folder.Substring(folder.LastIndexOf("\\") + 1, folder.Length - folder.LastIndexOf("\\") - 1);
                tempList.Add(folderName);
            }
            // Assigning through the property replaces the list and notifies bindings, unlike the
            // in-place Add calls elsewhere.
            AvailableProfiles = tempList;
        }
        /// <summary>
        /// initial step at boot
        /// checks current profile when program starts from the current profile txt file
        /// </summary>
        public void CheckCurrentLoadedProfile()
        {
            // When the file is missing, CurrentLoadedProfile keeps its initial empty string.
            if (File.Exists(CurrentProfileTextPath))
            {
                string text = File.ReadAllText(CurrentProfileTextPath);
                if (text != string.Empty && text != null)
                {
                    // Text written by WriteModifiedTextFile has the form "123Modified-Line4".
                    // IndexOf('-') is 11, so the name starts at 12 and "Line4" is kept, and the
                    // modified flag is raised for startup.
                    if (text.Contains("123Modified"))
                    {
                        int startIndex = text.IndexOf('-') + 1;
                        int length = text.Length - startIndex;
                        CurrentLoadedProfile = text.Substring(startIndex, length);
                        ProfileModifiedStartUp = true;
                    }
                    else
                        CurrentLoadedProfile = text;
                }
                else
                {
                    // An empty file gives the placeholder "None Yet" instead of an empty name.
                    CurrentLoadedProfile = "None Yet";
                }
            }
            else
            {
                ProfileModifiedStartUp = false;
            }
        }
        /// <summary>
        /// loads selected profile
        /// </summary>
        /// <returns> true on successful </returns>
        public bool LoadProfile()
        {
            // The live spec is copied to a timestamped backup before it can be overwritten; a
            // failed backup does not stop the load.
            bool backedup = BackUpSpec();
            try
            {
                using ZipFile zip = ZipFile.Read(DefaultProfilePath + SelectedProfileName + "\\" + SelectedProfileName + ".zip");
                // Entries are stored under a folder named after the profile, so extraction yields
                // Temp\<profile>\..., which the paths below depend on.
                string extractFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\CalvoMex\\PLS\\Temp\\";
                foreach (ZipEntry entry in zip)
                {
                    // Entries whose resolved path would fall outside the Temp folder are skipped
                    // and not extracted.
                    if (!EntryStaysInside(extractFolder, entry))
                    {
                        continue;
                    }
                    entry.Extract(extractFolder, ExtractExistingFileAction.OverwriteSilently);
                }

                #region lf, rf, hood

                // Recorded before Temp is deleted so the live shift chart can be removed afterward
                // when this profile has none.
                bool hasShiftChart = false;
                if (File.Exists(PLSPath + @"Temp\"+ SelectedProfileName +"\\ShiftChartSettings.xlsx"))
                {
                    hasShiftChart = true;
                }
                if (!Directory.Exists(PLSPath + @"Images\"))
                {
                    Directory.CreateDirectory(PLSPath + @"Images\");
                }
                #endregion

                try
                {
                    // Zips written by this class store images flat beside the other files, so
                    // those images reach the extension branch below; this block handles archives
                    // that keep an Images subfolder. Failures here are swallowed.
                    if (Directory.Exists(PLSPath + @"Temp\" + SelectedProfileName + @"\Images\"))
                    {
                        Directory.GetFiles(PLSPath + @"Temp\" + SelectedProfileName + @"\Images\").ToList().ForEach(f => File.Copy(f
                        , PLSPath + @"Images\" + f.Substring(f.LastIndexOf('\\') + 1, f.Length - f.LastIndexOf('\\') - 1), true));
                    }
                }
                catch (Exception)
                {
                }
                DirectoryInfo profileDirectory = new DirectoryInfo(PLSPath + @"Temp\" + SelectedProfileName);
                foreach (FileInfo files in profileDirectory.GetFiles())
                {
                    // Because && binds tighter than ||, every file with a lowercase .data
                    // extension goes to the settings folder, VisualSettings.data included; the
                    // name test applies only to the ".Data" spelling.
                    if (files.Extension == ".data" || files.Extension == ".Data" && !files.Name.Contains("VisualSettings"))
                    {
                        try
                        {
                            File.Copy(files.FullName, PLSSettingsFolder + files.Name, true);
                        }catch (Exception)
                        {
                            continue;
                        }
                        
                    }
                    else
                    if (PictureExtensionList.Contains(files.Extension.ToLower()))
                    {
                        try
                        {
                            if (!Directory.Exists(DefaultImagePath))
                            {
                                Directory.CreateDirectory(DefaultImagePath);
                            }
                            File.Copy(files.FullName, DefaultImagePath + "\\" + files.Name, true);
                        }catch (Exception)
                        {
                            continue;
                        }

                    }
                    else
                    if (files.Name.Contains("Shift") || files.Name.Contains("shift"))
                    {
                        try
                        {
                            File.Copy(files.FullName, PLSSettingsFolder + files.Name, true);
                        }
                        catch (Exception)
                        {
                            continue;
                        }
                        
                    }
                    else
                        if (!files.Name.Contains("VisualSettings.data"))
                    {
                        try
                        {
                            File.Copy(files.FullName, PLSPath + files.Name, true);
                        }catch (Exception)
                        {
                            continue;
                        }
                        
                    }
                }
                // Removes the whole Temp tree, including the extracted profile, once the files
                // have been distributed.
                Directory.Delete(PLSPath + "Temp", true);
                if (!hasShiftChart)
                {
                    // Without this, the previous profile's shift chart would remain live;
                    // File.Delete does not throw when the file is already absent.
                    File.Delete(DefaultShiftPath);
                }
                // CurrentLoadedProfile changes only after CurrentProfile.txt has been rewritten,
                // so the two stay in step.
                bool currentprofilefilemodified = SetSelectedProfileAsCurrent();
                if (currentprofilefilemodified)
                {
                    CurrentLoadedProfile = SelectedProfileName;
                    return true;
                }
                else return false;

            }
            catch (Exception e)
            {
                // Any failure, such as a missing zip, returns false; an error before the Temp
                // deletion leaves Temp in place.
                Console.WriteLine(e.ToString());
                return false;
            }
        }

        /// <summary>
        /// creates a modified text file when loaded profile has been modified
        /// </summary>
        /// <returns></returns>
        public bool WriteModifiedTextFile()
        {
            // The built-in profiles are never marked modified, and the call still reports success.
            if (DefaultProfileNames.Contains(CurrentLoadedProfile))
            {
                return true;
            }
            try
            {
                // Without an existing CurrentProfile.txt nothing is written and false is returned.
                if (!File.Exists(CurrentProfileTextPath))
                {
                    return false;
                }
                if (File.Exists(CurrentProfileTextPath))
                {
                    File.Delete(CurrentProfileTextPath);
                }
                // The prefix and dash form the format that CheckCurrentLoadedProfile parses on the
                // next startup.
                File.WriteAllText(CurrentProfileTextPath, "123Modified-" + CurrentLoadedProfile);
                Console.WriteLine("Profile Is Modified From The Original");
                return true;
                
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                return false;
            }

        }
        /// <summary>
        /// Has no try block, so IO errors reach the caller; CreateProfileFromCurrent and
        /// SaveCurrentLoadedProfile catch them. Setting NewProfileName also raises its change
        /// notification.
        /// </summary>
        public void WriteUnmodifiedTextFile()
        {
            if (File.Exists(CurrentProfileTextPath))
            {
                File.Delete(CurrentProfileTextPath);
            }
            File.WriteAllText(CurrentProfileTextPath, CurrentLoadedProfile);
            NewProfileName = CurrentLoadedProfile;
            Console.WriteLine("Profile Is Unmodified");
        }
        /// <summary>
        /// Writes SelectedProfileName, not CurrentLoadedProfile; LoadProfile updates
        /// CurrentLoadedProfile only after this returns true.
        /// </summary>
        public bool SetSelectedProfileAsCurrent()
        {

            try
            {
                File.Delete(CurrentProfileTextPath);
                File.WriteAllText(CurrentProfileTextPath, SelectedProfileName);
                Console.WriteLine(SelectedProfileName + " Set As Current Profile");
                return true;
            }catch
            {
                Console.WriteLine("Error Writing Current Profile");
                return false;
            }
        }
        
        /// <summary>
        /// Notifies bindings first so the suggested name is recomputed. profileExisted keeps an
        /// existing name from being added to AvailableProfiles a second time.
        /// </summary>
        public bool CreateProfileFromCurrent(string name)
        {
            OnPropertyChanged("NewProfileName");
            bool profileExisted = true;
            try
            {
                if (!Directory.Exists(DefaultProfilePath + name))
                {
                    profileExisted = false;
                    Directory.CreateDirectory(DefaultProfilePath + name);
                }
                // Each live file is copied only if it exists, overwriting the profile's copy, so a
                // profile can lack a shift chart and LoadProfile then deletes the live one.
                if (File.Exists(DefaultSettingsPath))
                {
                    File.Copy(DefaultSettingsPath, DefaultProfilePath + name + "\\" + "Settings.data", true);
                    Console.WriteLine("Current Settings File Successuflly Copied Into Profile");
                }
                if (File.Exists(DefaultVisualSettingsPath))
                {
                    File.Copy(DefaultVisualSettingsPath, DefaultProfilePath + name + "\\" + "VisualSettings.data", true);
                    Console.WriteLine("Current Visual Settings File Successfuly Copied Into Profile");
                }

                if (File.Exists(DefaultTolerancePath))
                {
                    File.Copy(DefaultTolerancePath, DefaultProfilePath + name + "\\" + "spec.xlsx", true);
                    Console.WriteLine("Current Tolernace SpreadSheet Successfully Copied Into Profile");
                }
                if (File.Exists(DefaultGraphPath))
                {
                    File.Copy(DefaultGraphPath, DefaultProfilePath + name + "\\" + "GraphSettings.data", true);
                    Console.WriteLine("Current Graph Settings Successfully Copied Into Profile");
                }
                if (File.Exists(DefaultShiftPath))
                {
                    File.Copy(DefaultShiftPath, DefaultProfilePath + name + "\\" + "ShiftChartSettings.xlsx", true);
                    Console.WriteLine("Current Shift Graph Successfully Copied Into Profile");
                }
                if (File.Exists(DefaultTolerancePath))
                {
                    File.Copy(DefaultTolerancePath, DefaultProfilePath + name + "\\" + "spec.xlsx", true);
                    Console.WriteLine("Current Spec File Successfully Copied Into Profile");
                }
                // Copies every file of the shared image folder into the profile's Images
                // subfolder, creating that subfolder first.
                if (Directory.Exists(DefaultPicDirPath))
                {
                    if(!Directory.Exists(DefaultProfilePath+name+"\\Images\\"))
                    {
                        Directory.CreateDirectory(DefaultProfilePath + name + "\\Images\\");
                    }
                    Directory.GetFiles(DefaultPicDirPath).ToList().ForEach(f => File.Copy(f
                        , DefaultProfilePath + name+@"\Images\" + f.Substring(f.LastIndexOf('\\') + 1, f.Length - f.LastIndexOf('\\') - 1), true));
                    Console.WriteLine("Current User Pictures Successfully Copied Into Profile");
                }

                // Collects every file in the settings folder whose full path contains ".data" or
                // ".Data", including .data files that have no named field above.
                var directoryInfo = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + @"\CalvoMex\PLS\Settings\");
                foreach (var file in directoryInfo.GetFiles())
                {
                    if (file.FullName.Contains(".Data") || file.FullName.Contains(".data"))
                    {
                        File.Copy(file.DirectoryName + @"\" + file.Name, DefaultProfilePath + name + @"\" + file.Name, true);
                        Console.WriteLine(file.Name + "Successfully Copied Into Current Profile");
                    }
                }

                // The old zip is deleted before zipping so it is not enumerated and packed into
                // the new archive.
                if (File.Exists(DefaultProfilePath + name + @"\" + name + @".zip"))
                {
                    Console.WriteLine(name + "Profile Deleted");
                    File.Delete(DefaultProfilePath + name + @"\" + name + @".zip");
                }

                using (ZipFile zip = new ZipFile())
                {
                    DirectoryInfo directorySelected = new DirectoryInfo(DefaultProfilePath + name);
                    foreach (FileInfo fileToCompress in directorySelected.GetFiles())
                    {
                        // Top-level files and images are both stored under the profile-name
                        // folder, flattening Images into the same folder of the archive.
                        zip.AddFile(fileToCompress.FullName, name);
                    }

                    // If the shared image folder was missing, this subfolder was never created and
                    // GetFiles throws, so the method returns false without writing the zip.
                    DirectoryInfo imageDirectorySelected = new DirectoryInfo(DefaultProfilePath + name + @"\Images\");
                    foreach (FileInfo fileToCompress in imageDirectorySelected.GetFiles())
                    {
                        zip.AddFile(fileToCompress.FullName, name);
                    }
                    zip.Save(DefaultProfilePath + name + @"\" + name + @".zip");
                }
                if (!profileExisted)
                {
                    AvailableProfiles.Add(name);
                }
                // The new profile becomes the loaded one and is recorded as unmodified.
                CurrentLoadedProfile = name;
                WriteUnmodifiedTextFile();
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Same copy-and-zip sequence as CreateProfileFromCurrent, but into the existing
        /// CurrentLoadedProfile folder; nothing is created first, so a missing profile folder or
        /// Images subfolder makes a step throw and the method return false.
        /// </summary>
        public bool SaveCurrentLoadedProfile()
        {
            try
            {
                if (File.Exists(DefaultSettingsPath))
                {

                    File.Copy(DefaultSettingsPath, DefaultProfilePath + CurrentLoadedProfile + @"\" + "Settings.data", true);
                    Console.WriteLine("Settings File Successfully Loaded From Profile");
                }
                if (File.Exists(DefaultVisualSettingsPath))
                {
                    File.Copy(DefaultVisualSettingsPath, DefaultProfilePath + CurrentLoadedProfile + @"\" + "VisualSettings.data", true);
                }

                if (File.Exists(DefaultTolerancePath))
                {
                    File.Copy(DefaultTolerancePath, DefaultProfilePath + CurrentLoadedProfile + @"\" + "spec.xlsx", true);
                    Console.WriteLine("SpreadSheet Successfully loaded from profile");
                }
                if (File.Exists(DefaultGraphPath))
                {
                    File.Copy(DefaultGraphPath, DefaultProfilePath + CurrentLoadedProfile + @"\" + "GraphSettings.data", true);
                    Console.WriteLine("Graph File Successfully loaded From profile");
                }
                if (File.Exists(DefaultShiftPath))
                {
                    File.Copy(DefaultShiftPath, DefaultProfilePath + CurrentLoadedProfile + @"\" + "ShiftChartSettings.xlsx", true);
                    Console.WriteLine("Shift File Successfully Loaded From Profile");
                }

                if (Directory.Exists(DefaultPicDirPath))
                {
                    foreach (string file in Directory.GetFiles(DefaultPicDirPath))
                    {
                        File.Copy(file, DefaultProfilePath + CurrentLoadedProfile + "\\Images\\" + file.Substring(file.LastIndexOf('\\') + 1
                            , file.Length - file.LastIndexOf('\\') - 1), true);
                    }
                    Console.WriteLine("User Pictures Successfully Loaded From Profile");
                }

                var directoryInfo = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + @"\CalvoMex\PLS\Settings\");
                foreach (var file in directoryInfo.GetFiles())
                {
                    if (file.FullName.Contains(".Data") || file.FullName.Contains(".data"))
                    {
                        File.Copy(file.DirectoryName + @"\" + file.Name, DefaultProfilePath + CurrentLoadedProfile + @"\" + file.Name, true);
                        Console.WriteLine(file.Name + " Successfully loaded from profile");
                    }
                }

                // Removed first so the rebuild does not pack the previous archive into itself.
                if (File.Exists(DefaultProfilePath + CurrentLoadedProfile + @"\" + CurrentLoadedProfile + @".zip"))
                {
                    File.Delete(DefaultProfilePath + CurrentLoadedProfile + @"\" + CurrentLoadedProfile + @".zip");
                }
                using (ZipFile zipsave = new ZipFile())
                {

                    DirectoryInfo directorySelected = new DirectoryInfo(DefaultProfilePath + CurrentLoadedProfile);
                    foreach (FileInfo fileToCompress in directorySelected.GetFiles())
                    {
                        zipsave.AddFile(fileToCompress.FullName, CurrentLoadedProfile);
                    }
                    DirectoryInfo imagesDirectory = new DirectoryInfo(DefaultProfilePath + CurrentLoadedProfile + @"\Images\");
                    foreach (FileInfo imgFile in imagesDirectory.GetFiles())
                    {
                        zipsave.AddFile(imgFile.FullName, CurrentLoadedProfile);
                    }

                    zipsave.Save(DefaultProfilePath + CurrentLoadedProfile + @"\" + CurrentLoadedProfile + @".zip");
                }

                // Clears the modified marker now that the profile on disk matches the live files.
                WriteUnmodifiedTextFile();
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                return false;
            }

        }
        /// <summary>
        /// The backup folder is created outside the try, so a failure there reaches the caller.
        /// </summary>
        public bool BackUpSpec()
        {
            if(!Directory.Exists(SpecBackUpFolder))
            {
                Directory.CreateDirectory(SpecBackUpFolder);
            }
            try
            {
                // Names take the form Spec plus 14 digits of local time down to the second, so two
                // backups within the same second overwrite each other. A missing live spec makes
                // the copy throw, and false is returned.
                File.Copy(DefaultTolerancePath, SpecBackUpFolder + "\\Spec"+DateTime.Now.ToString("yyyyMMddHHmmss")+".xlsx",true);
                return true;
            }catch
            {
                return false;
            }
        }

        /// <summary>
        /// Deletes the whole profile folder, zip included, and removes the name from the list.
        /// CurrentLoadedProfile and CurrentProfile.txt are not touched; a null selection returns
        /// false.
        /// </summary>
        public bool DeleteSelectedProfile()
        {
            if (SelectedProfileName != null)
            {
                try
                {
                    Directory.Delete(DefaultProfilePath + SelectedProfileName, true);
                    AvailableProfiles.Remove(SelectedProfileName);
                    return true;
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.ToString());
                    return false;
                }
            }
            else
                return false;
        }

        public bool CreateNewProfile()
        {
            // ShowDialog blocks until the naming window closes, and its flags are read only after
            // that.
            ProfileNamerWindow profileNamingWindow = new ProfileNamerWindow();
            profileNamingWindow.ShowDialog();
            DevExpress.Xpf.Core.Theme customTheme = new DevExpress.Xpf.Core.Theme("CalvoMex2022", "DevExpress.Xpf.Themes.CalvoMex2022.v22.1", "Custom Themes", null, null, null);
            ThemeManager.SetTheme(profileNamingWindow, customTheme);
            // Three outcomes: success returns true and refreshes NewProfileName, a user cancel
            // sets UserCancelledProfile, and any other close returns false with the flag cleared.
            if (profileNamingWindow.SuccessfullyCreated)
            {
                OnPropertyChanged("NewProfileName");
                UserCancelledProfile = false;
                return true;
            }
            else if(profileNamingWindow.UserCancelled)
            {
                UserCancelledProfile = true;
                return false;
            }
            else
            {
                UserCancelledProfile = false;
                return false;
            }
        }
        /// <summary>
        /// The profile name is the file name without its extension, for example "...\Line4.zip"
        /// gives "Line4". A path with no '.' gives a negative length, the call throws, and the
        /// import fails.
        /// </summary>
        public bool ImportProfile(string filename)
        {
            bool profilebackup = BackUpSpec();
            try
            {
                using ZipFile zip = ZipFile.Read(filename);
                string newname = filename.Substring(filename.LastIndexOf("\\") + 1, filename.LastIndexOf(".") - filename.LastIndexOf("\\") - 1);
                Directory.CreateDirectory(DefaultProfilePath + newname);
                // Entries are copied into a list first because their FileName is changed inside
                // the loop. For "Old/spec.xlsx" the text from '/' on is kept, giving
                // "Line4/spec.xlsx"; an entry with no '/' makes Substring(-1) throw and the import
                // fail.
                foreach (ZipEntry entry in zip.Entries.ToList())
                {
                    // The entries' profile folder prefix becomes the new name, so a file exported
                    // under another name lands in this profile's folder and zip.
                    entry.FileName = newname + entry.FileName.Substring(entry.FileName.IndexOf('/'));
                    // Renamed entries that would resolve outside the Profiles root are skipped.
                    if (!EntryStaysInside(DefaultProfilePath, entry))
                    {
                        continue;
                    }
                    // Extraction goes to the Profiles root because the entries carry their
                    // profile folder prefix.
                    entry.Extract(DefaultProfilePath, ExtractExistingFileAction.OverwriteSilently);
                }
                // Saving the renamed archive into the new folder gives it the <name>/ prefix that
                // LoadProfile relies on when it reads Temp\<name>.
                zip.Save(DefaultProfilePath + newname + "\\" + newname + ".zip");
                AvailableProfiles.Add(newname);
                // Selects the imported profile but does not load it; the live files stay unchanged
                // until LoadProfile runs.
                SelectedProfileName = newname;
                return true;
            }catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                return false;
            }
        }
        /// <summary>
        /// Returns true only when the entry's resolved path lies under baseFolder. The trailing
        /// separator stops "...\Temp2\x" from matching a "...\Temp" prefix.
        /// </summary>
        private static bool EntryStaysInside(string baseFolder, ZipEntry entry)
        {
            string basePath = Path.GetFullPath(baseFolder);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                basePath += Path.DirectorySeparatorChar;
            }
            // GetFullPath resolves ".." segments, so "../x.txt" under "...\PLS\Temp\" becomes
            // "...\PLS\x.txt" and fails the check. A rooted entry name replaces the base in
            // Path.Combine and fails the check the same way.
            string target = Path.GetFullPath(Path.Combine(basePath, entry.FileName));
            // Compared without regard to case, matching how Windows treats paths.
            return target.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// Exports the stored zip as is, with its internal folder named after the profile, and
        /// overwrites any file at filepath; ImportProfile renames that folder on the way back in.
        /// </summary>
        public bool ExportProfile(string filepath)
        {
            try
            {
                File.Copy(DefaultProfilePath + SelectedProfileName + "\\" + SelectedProfileName + ".zip", filepath, true);
                Console.WriteLine(SelectedProfileName+" Successfully Exported to "+filepath);
                return true;
            }catch
            {
                Console.WriteLine("Error exporting profile to"+filepath);
                return false;
            }
        }
        public void CopyDefaultProfiles()
        {
            // Pack URIs address zips embedded as application resources under StartingProfiles.
            var baseUri = new Uri("pack://application:,,,/StartingProfiles/", UriKind.Absolute);
            var defaultUris = new List<Uri> { new(baseUri, "Default.zip"),
                new(baseUri, "Automation Default.zip")};
            foreach (var uri in defaultUris)
            {
                string filename = Path.GetFileName(uri.LocalPath);
                // The profile name comes from the resource file name, so "Automation Default.zip"
                // gives "Automation Default", one of DefaultProfileNames.
                string profileName = Path.GetFileNameWithoutExtension(filename);
                string profilePath = Path.Combine(DefaultProfilePath, profileName);
                string profileZipPath = Path.Combine(profilePath, filename);
                // Only a profile whose zip is missing is restored, so existing default profiles
                // are left as they are.
                if (!File.Exists(profileZipPath))
                {
                    Console.WriteLine($"CopyDefaultProfiles(): Missing starting profile zip at: " + profileZipPath);
                    StreamResourceInfo info = Application.GetResourceStream(uri);
                    using (var stream = info.Stream)
                    {
                        Console.WriteLine($"{nameof(CopyDefaultProfiles)}(): Reading starting profile zip file resource at uri: {uri}");
                        // The resource stream is read as an archive and saved unchanged into the
                        // profile folder; it is not extracted here, and LoadProfile extracts it
                        // later.
                        using var zip = ZipFile.Read(stream, new ReadOptions { StatusMessageWriter = Console.Out });
                        Console.WriteLine($"CopyDefaultProfiles(): Profile zip file resource read! Writing to Public Documents...");
                        Directory.CreateDirectory(profilePath);
                        zip.Save(profileZipPath);
                    }

                    AvailableProfiles.Add(profileName);
                }
            }
        }
        /// <summary>
        /// Settings are key=value lines appended to the Default profile's Settings.data;
        /// AppendAllLines creates the file when absent and adds to it otherwise.
        /// </summary>
        public void CreateDefaultSettingsFile()
        {
            if (!File.Exists(DefaultProfilePath+"Default"))
            {
                List<string> lines = new List<string>();
                lines.Add( "AisBoxSerialPort=" );
                lines.Add("Gap Tolerance=100.0");
                lines.Add("Device=Speed");
                lines.Add("SpeedUnits=0");
                lines.Add("ForceUnits=9");
                lines.Add("EnergyUnits=8");
                lines.Add("KeepOldData=Yes");
                lines.Add("Radius=1");
                lines.Add("MaxAngle=15.0");
                lines.Add("VinStart=12");
                lines.Add("Output1=CSV");
                lines.Add("AutoExport=True");
                lines.Add("ExportTime=6:00 PM/18:00");
                lines.Add("ExportPath=C:\\Users\\Public\\Documents\\CalvoMex\\PLS\\Export");
                lines.Add("DoorOrder=Left Front,Left Rear,Right Front,Right Rear,Hood,Trunk");
                try
                {
                    File.AppendAllLines(DefaultProfilePath+"Default//Settings.data",lines);
                    Console.WriteLine("Default Settings File Successfully Created");
                }
                catch(Exception e)
                {
                    Console.WriteLine("Error Created Default Settings File");
                    Console.WriteLine(e.ToString());
                }
            }
        }
        /// <summary>
        /// Writes the Default profile's layout lines. NumberOfControls must match the Control1 to
        /// Control13 lines, which are 13 here.
        /// </summary>
        public void CreateDefaultVisualSettingsFile()
        {
            if (!File.Exists(DefaultProfilePath + "Default"))
            {
                List<string> lines = new List<string>();
                lines.Add("Columns=1;1;1;1;1;1;");
                lines.Add("Rows=1;1;1;1;1;1;");
                lines.Add("NumberOfControls=13");
                lines.Add("Control1=RecentVehiclesControl,0,1,1,5");
                lines.Add("Control2=ActiveVinControl,0,0,1,1");
                lines.Add("Control3=ActiveModelControl,1,0,2,1");
                lines.Add("Control4=CurrentDateTimeControl,3,0,1,1");
                lines.Add("Control5=LHFRControl,1,1,2,2");
                lines.Add("Control6=LHRRControl,1,3,2,2");
                lines.Add("Control7=RHFRControl,4,1,2,2");
                lines.Add("Control8=RHRRControl,4,3,2,2");
                lines.Add("Control9=VehicleViewControl,3,1,1,3");
                lines.Add("Control10=TrunkControl,3,4,1,2");
                lines.Add("Control11=ConnectionIconControl,4,5,2,1");
                lines.Add("Control12=SettingsButtonControl,5,0,1,1");
                lines.Add("Control13=CustomerIconControl,4,0,1,1");
                lines.Add("Mode=Auto");
                try
                {
                    // Appended like the settings file, so repeated calls add duplicate lines.
                    File.AppendAllLines(DefaultProfilePath + "Default//VisualSettings.data", lines);
                    Console.WriteLine("Successfully Created Default Visual Settings File");
                }
                catch (Exception e)
                {
                    Console.WriteLine("Error creating Default Settings File");
                    Console.WriteLine(e.ToString());
                }
            }
        }

        #region ModelPropertyChanged
        /// <summary>
        /// Raised by the property setters above, and directly for NewProfileName, whose value is
        /// computed in its getter.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // The null-conditional call makes raising safe when nothing is subscribed.
            PropertyChanged?.Invoke(this, e);
        }
        protected void OnPropertyChanged(string propertyName)
        {
            // Wraps the name in event args so callers can pass just the property name as a string.
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }
        #endregion

    }
}
