/*
 * Reads a zipped profile archive, extracts its entries into a temporary folder, lists the
 * extracted files in a modal selection window, and copies the chosen ones into the settings, PLS
 * and image folders. GetAvailableFiles fills AvailableFiles and shows the window. The window's
 * Closing handler turns the ClosedBySubmit and ClosedByCancel flags into ProfileImported, so
 * whatever closes the window must set those flags first. CheckAll and UncheckAll set the Copy flag
 * that CopySelectedFiles reads. ProfileName and AvailableFiles raise PropertyChanged so bound
 * views refresh.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using DevExpress.Xpf.Core;
using Ionic.Zip;
using RendaBex.Core.Interface.UserControls;

namespace RendaBex.Core.Profile
{
    public class ProfileFileHolderClass : INotifyPropertyChanged
    {
        private string profilename;
        /// <summary>
        /// Set by the closing code before the window closes; SelectorClosing reads these flags
        /// together with ClosedByCancel.
        /// </summary>
        public bool ClosedBySubmit = false;
        public bool ClosedByCancel = false;
        public bool ProfileImported = false;
        public string ProfilePath = "";
        public string DefaultPlsPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\CalvoMex\\PLS\\";
        public string DefaultProfilePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\CalvoMex\\PLS\\Profiles\\";
        public string TempProfilePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\CalvoMex\\PLS\\Profiles\\Temp\\";
        public string DefaultSettingsPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments) + "\\CalvoMex\\PLS\\Settings\\";

        /// <summary>
        /// One HeldFile per extracted file; GetAvailableFiles appends to this list and this class
        /// never clears it.
        /// </summary>
        private List<HeldFile> availablefiles = new List<HeldFile>();

        public ProfileFileHolderClass()
        {

        }
        /// <summary>
        /// If the path does not exist, ProfilePath stays empty and ProfileName stays null.
        /// </summary>
        public ProfileFileHolderClass(string profilepath)
        {
            if (File.Exists(profilepath))
            {
                this.ProfilePath = profilepath;
                int LastSlash = ProfilePath.LastIndexOf("\\");
                int LastDot = ProfilePath.LastIndexOf(".");
                // Takes the text between the last backslash and the last dot, so "C:\P\Shop.zip"
                // gives LastSlash = 4, LastDot = 9 and Substring(5, 4) = "Shop".
                ProfileName = ProfilePath.Substring(LastSlash + 1, (LastDot - LastSlash) - 1);
            }
        }
        public string ProfileName
        {
            get { return this.profilename; }
            set
            {
                this.profilename = value;
                OnPropertyChanged("ProfileName");          
            }
        }
        public List<HeldFile> AvailableFiles
        {
            get { return this.availablefiles; }
            set
            {
                this.availablefiles = value;
                OnPropertyChanged("AvailableFiles");
            }
        }
        public void GetAvailableFiles()
        {
             
            // Any failure while reading, extracting or showing the window is written to the
            // console and not rethrown.
            try
            {
                ZipFile zipfile = ZipFile.Read(this.ProfilePath);
                string foldername = this.ProfilePath.Substring(this.ProfilePath.LastIndexOf("\\") + 1, (this.ProfilePath.LastIndexOf(".") - this.ProfilePath.LastIndexOf("\\")) - 1);
                Directory.CreateDirectory(this.TempProfilePath);
                // The full path ends with a separator so the prefix check below cannot match a
                // sibling folder such as "Temp2".
                string tempBasePath = Path.GetFullPath(TempProfilePath);
                if (!tempBasePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    tempBasePath += Path.DirectorySeparatorChar;
                }
                foreach (var entry in zipfile)
                {
                    // An entry name such as "..\x" resolves outside the temp folder, fails the
                    // prefix check and is skipped rather than extracted.
                    string targetPath = Path.GetFullPath(Path.Combine(tempBasePath, entry.FileName));
                    if (!targetPath.StartsWith(tempBasePath, StringComparison.OrdinalIgnoreCase))
                    {
                        Console.WriteLine("Skipping entry outside profile folder " + entry.FileName);
                        continue;
                    }
                    entry.Extract(TempProfilePath, ExtractExistingFileAction.OverwriteSilently);
                }
                var dir = new DirectoryInfo(TempProfilePath);
                // Subfolders are searched too, but only the file name is kept for copying, so
                // equal names from different subfolders go to the same target.
                foreach (var info in dir.GetFiles("*.*", SearchOption.AllDirectories))
                {
                    AvailableFiles.Add(new HeldFile(info.Name, info.FullName, info.Extension));
                }


                DXWindow window = new DXWindow { Title = "Select Files To Import", Content = new FileSelector(), Width = 400, Height = 400 };
                window.Closing += SelectorClosing;
                DevExpress.Xpf.Core.Theme theme = new DevExpress.Xpf.Core.Theme("CalvoMex2022", "DevExpress.Xpf.Themes.CalvoMex2022.v22.1", "Custom Themes");
                ThemeManager.SetTheme(window, theme);
                window.Owner = Application.Current.MainWindow;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;

                // ShowDialog blocks until the window closes, and SelectorClosing runs as part of
                // that close.
                window.ShowDialog();
                if (Directory.Exists(TempProfilePath))
                {
                    Directory.Delete(TempProfilePath, true);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }

        }
        /// <summary>
        /// ProfileImported is true only when ClosedBySubmit is set and ClosedByCancel is not;
        /// neither flag set or both set give false. The temp folder is then deleted, so the
        /// extracted files are gone once the window has closed.
        /// </summary>
        public void SelectorClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!this.ClosedByCancel && !this.ClosedBySubmit)
            {
                ProfileImported = false;

            }
            else if (this.ClosedBySubmit && !this.ClosedByCancel)
            {
                ProfileImported = true;
            }
            else
            {
                ProfileImported = false;
            }
            if (Directory.Exists(TempProfilePath))
            {
                Directory.Delete(TempProfilePath, true);
            }
        }
        /// <summary>
        /// Copies from each HeldFile's FilePath, which lies under TempProfilePath, so it has to run
        /// before the selection window closes and the temp folder is deleted. Returns true when
        /// every checked file was handled.
        /// </summary>
        public bool CopySelectedFiles()
        {
            foreach (HeldFile f in this.AvailableFiles)
            {
                if (f.Copy)
                {
                    try
                    {
                        // The three checks are independent, so "Settings.xlsx" is copied both to
                        // the settings folder and to the PLS folder. The settings match only
                        // accepts ".data" or ".Data" exactly, while the image check lowercases the
                        // extension.
                        if (f.Extension == ".data" || f.Extension == ".Data" || f.FileName.Contains("Settings") || f.FileName.Contains("settings"))
                        {
                            Console.WriteLine("Copying " + f.FileName);
                            File.Copy(f.FilePath, this.DefaultSettingsPath + f.FileName, true);
                        }
                        if (f.Extension == ".xlsx")
                        {
                            Console.WriteLine("Copying " + f.FileName);
                            File.Copy(f.FilePath, this.DefaultPlsPath + f.FileName, true);
                        }
                        if (f.Extension.ToLower() == ".jpg" || f.Extension.ToLower() == ".bmp" || f.Extension.ToLower() == ".png" || f.Extension.ToLower() == ".ico" || f.Extension.ToLower() == ".tiff")
                        {
                            // The images subfolder is created on first use.
                            if (!Directory.Exists(DefaultPlsPath + "Images\\"))
                            {
                                
                                Directory.CreateDirectory(DefaultPlsPath + "Images\\");
                            }
                            // Unlike settings and spreadsheet files, an image that already exists
                            // is left in place and not overwritten.
                            if (!File.Exists(DefaultPlsPath + "Images\\" + f.FileName))
                            {
                                File.Copy(f.FilePath, this.DefaultPlsPath + "Images\\" + f.FileName, true);
                                Console.WriteLine("Copying Pictures");
                            }
                            else
                            {
                                Console.WriteLine("Duplicate file found, not overwriting " + f.FileName);
                            }
                            
                        }
                    }
                    catch(Exception e)
                    {
                        // The first failure ends the loop and returns false; files copied before
                        // it stay in their target folders.
                        Console.WriteLine("Error Copying File");
                        Console.Write(e.ToString());
                        return false;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Marks every listed file for copying; UncheckAll clears the same flag.
        /// </summary>
        public void CheckAll()
        {
            foreach (HeldFile f in this.AvailableFiles)
            {
                f.Copy = true;
            }
        }
        public void UncheckAll()
        {
            foreach (HeldFile f in this.AvailableFiles)
            {
                f.Copy = false;
            }
        }
        protected void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // The null-conditional call skips raising the event when nothing is subscribed.
            this.PropertyChanged?.Invoke(this, e);
        }


        protected void OnPropertyChanged(string propertyName)
        {
            this.OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    }
}
