/*
 * Runs a five-page setup wizard inside one window, moving between a start page, three import pages
 * (settings, visual settings, spreadsheet) and a serial-port page. Each page method shows and
 * hides a fixed set of blocks, turns the matching navigation button off and records its page
 * number in _stateIndicator, which Next and Previous step through. Imports copy the chosen file to
 * a fixed folder, set a per-page flag that later decides which block that page shows, and record
 * "label,path" in Filepaths. Pressing Next on the last page writes the selected port into
 * Settings.data and then saves Filepaths to a CSV before closing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DevExpress.Xpf.Core;
using CalvoMex.Data;
using CalvoMex.UI.Windows;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Input;
using System.Management;
using System.Threading;


namespace RendaBex
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : DXWindow
    {
        /// <summary>
        /// Set only by the import handlers; once true, revisiting that page shows the "imported"
        /// block instead of the import prompt, and they never go back to false.
        /// </summary>
        private bool _importedConfig = false, _importedVisual = false, _importedData = false;
        /// <summary>
        /// Current page: 0 start, 1 settings, 2 visual, 3 data, 4 serial port. NextButton and
        /// PrevButton step it by one and dispatch on the new value; the direct navigation handlers
        /// overwrite it, so Next/Previous continue from whichever page was last shown.
        /// </summary>
        private int _stateIndicator = 0;
        /// <summary>
        /// Slot 0 holds the settings import, slot 1 the visual import and slot 2 the spreadsheet
        /// import, each as "label,sourcePath"; a slot stays null until its file is imported and is
        /// written out by Close.
        /// </summary>
        public string[] Filepaths = new string[3];

        public MainWindow()
        {
            this.InitializeComponent();
            // Blocks the constructing thread for three seconds before any page setup runs.
            Thread.Sleep(3000); //3000 milliseconds
            // Puts the window on the start page and sets _stateIndicator to 0, so the first Next
            // goes to page 1.
            MainWindowOpen();
            ToMain.IsEnabled = false;
            // Fills the port list now, so it is already loaded when the serial-port page is
            // reached.
            PrepareDropDownList();
            // Opens a second window with Show, so this constructor does not wait for it to close.
            new MainWizardWindow().Show();
        }

        #region Main Window
        /// <summary>
        /// Shows only the start page: every import and port control is hidden, Previous is disabled
        /// so the page number cannot drop below 0 through that button, and Next is relabelled in
        /// case the user came back from the "Finish" page.
        /// </summary>
        private void MainWindowOpen()
        {
            ToMain.IsEnabled = false;
            ToConfigButton.IsEnabled = true;
            ToVisualWindow.IsEnabled = true;
            ToData.IsEnabled = true;
            ToSerialPortButton.IsEnabled = true;
            Previous.IsEnabled = false;


            MainBlock.Visibility = Visibility.Visible;
            SoftwareAdminButton.Visibility = Visibility.Visible;
            ConfigBlock.Visibility = Visibility.Hidden;
            ImportConfig.Visibility = Visibility.Hidden;
            ConfigImportedBlock.Visibility = Visibility.Hidden;
            ConfigImportedBox.Visibility = Visibility.Hidden;
            VisualSettingBlock.Visibility = Visibility.Hidden;
            ImportVisual.Visibility = Visibility.Hidden;
            VisualImportedBlock.Visibility = Visibility.Hidden;
            VisualImportedBox.Visibility = Visibility.Hidden;
            DataBlock.Visibility = Visibility.Hidden;
            ImportData.Visibility = Visibility.Hidden;
            DataImportedBlock.Visibility = Visibility.Hidden;
            DataImportedBox.Visibility = Visibility.Hidden;
            SerialPortBlock.Visibility = Visibility.Hidden;
            SerialPortComboBox.Visibility = Visibility.Hidden;
            CloseBlock.Visibility = Visibility.Hidden;

            _stateIndicator = 0;
            Next.Content = "Next";
        }
        #endregion

        #region Main Window > Config Window
        private void BackToMainWindow(Object sender, RoutedEventArgs e)
        {
            MainWindowOpen();
        }
        /// <summary>
        /// Settings import page. Only the imported notice depends on _importedConfig here;
        /// ConfigBlock stays visible in both cases.
        /// </summary>
        private void ToConfigWindow(Object sender, RoutedEventArgs e)
        {
            ToMain.IsEnabled = true;
            ToConfigButton.IsEnabled = false;
            ToVisualWindow.IsEnabled = true;
            ToData.IsEnabled = true;
            ToSerialPortButton.IsEnabled = true;
            Previous.IsEnabled = true;
            MainBlock.Visibility = Visibility.Hidden;
            SoftwareAdminButton.Visibility = Visibility.Hidden;
            ConfigBlock.Visibility = Visibility.Visible;
            ImportConfig.Visibility = Visibility.Visible;
            ConfigImportedBlock.Visibility = Visibility.Visible;
            ConfigImportedBox.Visibility = Visibility.Visible;
            // Shows the "imported" notice only after ImportConfig_Click has succeeded in this
            // session.
            if (!_importedConfig)
            {
                ConfigImportedBlock.Visibility = Visibility.Hidden;
            }
            else
            {
                ConfigImportedBlock.Visibility = Visibility.Visible;
            }
            VisualSettingBlock.Visibility = Visibility.Hidden;
            ImportVisual.Visibility = Visibility.Hidden;
            VisualImportedBlock.Visibility = Visibility.Hidden;
            VisualImportedBox.Visibility = Visibility.Hidden;
            DataBlock.Visibility = Visibility.Hidden;
            ImportData.Visibility = Visibility.Hidden;
            DataImportedBlock.Visibility = Visibility.Hidden;
            DataImportedBox.Visibility = Visibility.Hidden;
            SerialPortBlock.Visibility = Visibility.Hidden;
            SerialPortComboBox.Visibility = Visibility.Hidden;
            CloseBlock.Visibility = Visibility.Hidden;
            _stateIndicator = 1;
            Next.Content = "Next";
        }
        #endregion

        #region Main Window > Visual Window
        /// <summary>
        /// Visual settings page; its layout matches the other pages except for which block is
        /// visible and which button is disabled.
        /// </summary>
        private void ToVisual(Object sender, RoutedEventArgs e)
        {
            ToMain.IsEnabled = true;
            ToConfigButton.IsEnabled = true;
            ToVisualWindow.IsEnabled = false;
            ToData.IsEnabled = true;
            ToSerialPortButton.IsEnabled = true;
            Previous.IsEnabled = true;
            MainBlock.Visibility = Visibility.Hidden;
            SoftwareAdminButton.Visibility = Visibility.Hidden;
            ConfigBlock.Visibility = Visibility.Hidden;
            ImportConfig.Visibility = Visibility.Hidden;
            ConfigImportedBlock.Visibility = Visibility.Hidden;
            ConfigImportedBox.Visibility = Visibility.Hidden;
            VisualSettingBlock.Visibility = Visibility.Visible;
            ImportVisual.Visibility = Visibility.Visible;
            VisualImportedBlock.Visibility = Visibility.Visible;
            VisualImportedBox.Visibility = Visibility.Visible;
            // Exactly one of the prompt and the imported notice is visible: before an import the
            // prompt, afterwards the notice.
            if (!_importedVisual)
            {
                VisualSettingBlock.Visibility = Visibility.Visible;
                VisualImportedBlock.Visibility = Visibility.Hidden;
            }
            else
            {
                VisualSettingBlock.Visibility = Visibility.Hidden;
                VisualImportedBlock.Visibility = Visibility.Visible;
            }
            DataBlock.Visibility = Visibility.Hidden;
            ImportData.Visibility = Visibility.Hidden;
            DataImportedBlock.Visibility = Visibility.Hidden;
            DataImportedBox.Visibility = Visibility.Hidden;
            SerialPortBlock.Visibility = Visibility.Hidden;
            SerialPortComboBox.Visibility = Visibility.Hidden;
            CloseBlock.Visibility = Visibility.Hidden;
            _stateIndicator = 2;
            Next.Content = "Next";
        }

        #endregion

        #region Main Window > Data Window
        /// <summary>
        /// Spreadsheet page; DataBlock and DataImportedBlock swap on _importedData the same way the
        /// visual page does.
        /// </summary>
        private void ToDataWindow(Object sender, RoutedEventArgs e)
        {
            ToMain.IsEnabled = true;
            ToConfigButton.IsEnabled = true;
            ToVisualWindow.IsEnabled = true;
            ToData.IsEnabled = false;
            ToSerialPortButton.IsEnabled = true;
            Previous.IsEnabled = true;
            MainBlock.Visibility = Visibility.Hidden;
            SoftwareAdminButton.Visibility = Visibility.Hidden;
            ConfigBlock.Visibility = Visibility.Hidden;
            ImportConfig.Visibility = Visibility.Hidden;
            ConfigImportedBlock.Visibility = Visibility.Hidden;
            ConfigImportedBox.Visibility = Visibility.Hidden;
            VisualSettingBlock.Visibility = Visibility.Hidden;
            ImportVisual.Visibility = Visibility.Hidden;
            VisualImportedBlock.Visibility = Visibility.Hidden;
            VisualImportedBox.Visibility = Visibility.Hidden;
            DataBlock.Visibility = Visibility.Visible;
            ImportData.Visibility = Visibility.Visible;
            DataImportedBlock.Visibility = Visibility.Visible;
            DataImportedBox.Visibility = Visibility.Visible;
            if (!_importedData)
            {
                DataBlock.Visibility = Visibility.Visible;
                DataImportedBlock.Visibility = Visibility.Hidden;
            }
            else
            {
                DataBlock.Visibility = Visibility.Hidden;
                DataImportedBlock.Visibility = Visibility.Visible;
            }
            SerialPortBlock.Visibility = Visibility.Hidden;
            SerialPortComboBox.Visibility = Visibility.Hidden;
            CloseBlock.Visibility = Visibility.Hidden;
            _stateIndicator = 3;
            Next.Content = "Next";
        }
        #endregion

        #region Main Window > Serial Port Window
        /// <summary>
        /// Last wizard page; Next reads "Finish" here, so the next press takes NextButton into its
        /// save-and-close branch.
        /// </summary>
        private void ToSerialPortWindow(Object sender, RoutedEventArgs e)
        {
            ToMain.IsEnabled = true;
            ToConfigButton.IsEnabled = true;
            ToVisualWindow.IsEnabled = true;
            ToData.IsEnabled = true;
            ToSerialPortButton.IsEnabled = false;
            Previous.IsEnabled = true;
            MainBlock.Visibility = Visibility.Hidden;
            SoftwareAdminButton.Visibility = Visibility.Hidden;
            ConfigBlock.Visibility = Visibility.Hidden;
            ImportConfig.Visibility = Visibility.Hidden;
            ConfigImportedBlock.Visibility = Visibility.Hidden;
            ConfigImportedBox.Visibility = Visibility.Hidden;
            VisualSettingBlock.Visibility = Visibility.Hidden;
            ImportVisual.Visibility = Visibility.Hidden;
            VisualImportedBlock.Visibility = Visibility.Hidden;
            VisualImportedBox.Visibility = Visibility.Hidden;
            DataBlock.Visibility = Visibility.Hidden;
            ImportData.Visibility = Visibility.Hidden;
            DataImportedBlock.Visibility = Visibility.Hidden;
            DataImportedBox.Visibility = Visibility.Hidden;
            SerialPortBlock.Visibility = Visibility.Visible;
            SerialPortComboBox.Visibility = Visibility.Visible;
            CloseBlock.Visibility = Visibility.Hidden;
            _stateIndicator = 4;
            Next.Content = "Finish";
        }
        #endregion

        #region Close Button
        /// <summary>
        /// Writes Filepaths to a CSV, one entry per line, then closes the window; called by
        /// NextButton once the port has been saved.
        /// </summary>
        private void Close(Object sender, RoutedEventArgs e)
        {
            string path = @"C:\Users\Public\Documents\CalvoMex\DRANERO\filepaths.csv";
            // Deleting and recreating the file leaves it empty, so the appends below replace the
            // previous run's contents rather than adding to them.
            File.Delete(path);
            File.Create(path).Close();
            // A null slot concatenates to an empty string, so it still produces an empty line.
            // Example: with only the settings file imported the CSV holds
            // "settings.data,C:\a\s.data" followed by two blank lines.
            for (int i = 0; i < Filepaths.Length; i++)
            {
                try
                {
                    File.AppendAllText(path, Filepaths[i] + Environment.NewLine);
                }
                catch 
                {
                    // A failed append skips only that entry; the remaining entries are still
                    // written.
                    continue;
                }
            }

            // The call without arguments resolves to Window.Close rather than this two-argument
            // handler.
            this.Close();
        }
        #endregion

        #region Software admin button
        private void SoftwareAdminWindow(Object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens the admin window modally, handing it the update callback and
                // App.MyProductChecker. Any exception is printed to the console instead of ending
                // the application.
                new SoftwareAdminWindow(CheckForUpdates, App.MyProductChecker, null).ShowDialog();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
        }

        private static void CheckForUpdates()
        { 
            try
            {
                //Not able to check for updates
            }
            catch
            {
            }
        }
        #endregion
        #region Import files
        /// <summary>
        /// Copies the chosen settings file over the fixed Settings.data location and records it in
        /// Filepaths[0]. Nothing changes if the dialog is cancelled.
        /// </summary>
        private void ImportConfig_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new OpenFileDialog
            {
                FileName = "settings.data",
                DefaultExt = ".data",
                Filter = "(*.data)|*.data",
            };
            bool? result = dlg.ShowDialog();
            // ShowDialog returns a nullable bool, so a cancelled or dismissed dialog (false or
            // null) fails this test.
            if (result == true) //if operation complete and window closed
            {
                string filepath = dlg.FileName;
                var savedFilename = @"C:\Users\Public\Documents\CalvoMex\DRANERO\Settings\Settings.data"; //where we want to paste our file
                // Both paths are lower-cased and then compared ordinally, so picking the
                // destination file itself in any letter case is refused with a message; the import
                // is not marked as done in that case.
                if (System.String.Equals(savedFilename.ToLower(), filepath.ToLower(), System.StringComparison.Ordinal))
                {
                    string message = "Please choose a different file.";
                    string title = "Attention";
                    MessageBoxButton buttons = MessageBoxButton.OK;
                    MessageBoxImage image = MessageBoxImage.Exclamation;
                    DXMessageBox.Show(message, title, buttons, image);
                }
                else
                {
                    // The existing copy is removed first because File.Copy without the overwrite
                    // flag throws when the target exists.
                    if (File.Exists(savedFilename))
                    {
                        File.Delete(savedFilename);
                    }
                    File.Copy(filepath, savedFilename);
                    // Marked as imported only after the copy, so an exception from File.Copy
                    // leaves the flag and slot unchanged.
                    Filepaths[0] = "settings.data," + filepath;
                    ConfigBlock.Visibility = Visibility.Hidden;
                    ConfigImportedBlock.Visibility = Visibility.Visible;
                    _importedConfig = true;
                }
            }
        }

        //Gets the serial port value from Settings.data file. Returns empty value if the file is missing
        private string GetSavedAisBoxSerialPort()
        {
            // Each line is split at its first '=' into name and value; for "AisBoxSerialPort=COM3"
            // the name is "AisBoxSerialPort" and the value "COM3", and a value with further '='
            // signs keeps them.
            var savedSettings = new List<Setting>();
            var settingsPath = @"C:\Users\Public\Documents\CalvoMex\DRANERO\Settings\Settings.data";
            if (File.Exists(settingsPath))
            {
                var settingLines = File.ReadAllLines(settingsPath).ToList();
                settingLines.ForEach(line =>
                {
                    try
                    {
                        // With no '=' IndexOf returns -1 and Substring(0, -1) throws
                        // ArgumentOutOfRangeException, so such lines are logged and left out.
                        var key = line.Substring(0, line.IndexOf("=", StringComparison.Ordinal));
                        var value = line.Substring(line.IndexOf("=", StringComparison.Ordinal) + 1);
                        savedSettings.Add(new Setting(key, value));
                    }
                    catch
                    {
                        Console.WriteLine("Line '" + line + "' is not valid");
                    }
                });
                // First throws InvalidOperationException when no line is named AisBoxSerialPort;
                // with several such lines the earliest wins.
                return savedSettings.First(s => s.Name=="AisBoxSerialPort").Value;
            }
            else
                return "";
        }

        /// <summary>
        /// Rewrites Settings.data with the port chosen in the combo box. It parses the file the
        /// same way as GetSavedAisBoxSerialPort, and does nothing if the file does not exist.
        /// </summary>
        private void SetAisBoxSerialPort() //this saves the selected serial port to Settings.data
        {
            var savedSettings = new List<Setting>();

            var settingsPath = @"C:\Users\Public\Documents\CalvoMex\DRANERO\Settings\Settings.data";
            // Each item in the combo box is a ComboBoxPairs, and its Key is the port name, which
            // is empty for the placeholder entry.
            var newReaderKey = (ComboBoxPairs)SerialPortComboBox.SelectedItem; 

            if (File.Exists(settingsPath))
            {
                var settingLines = File.ReadAllLines(settingsPath).ToList();
                settingLines.ForEach(line =>
                {
                    try
                    {
                        var key = line.Substring(0, line.IndexOf("=", StringComparison.Ordinal));
                        var value = line.Substring(line.IndexOf("=", StringComparison.Ordinal) + 1);
                        savedSettings.Add(new Setting(key, value));
                    }
                    catch
                    {
                        Console.WriteLine("Line '" + line + "' is not valid");
                    }
                });

                // The rewrite writes back only the parsed pairs, so lines dropped by the parser do
                // not survive it.
                try
                {
                    //We found the saved port name
                    var settingToEdit = savedSettings.First(s => s.Name == "AisBoxSerialPort");
                    // Changes the Setting object held in the list, so the rewrite below picks up
                    // the new value.
                    settingToEdit.Value = newReaderKey.Key;

                    //Delete setting if "Select a serial port" is chosen
                    if (newReaderKey.Key == "")
                    {
                        savedSettings.Remove(settingToEdit);
                    }

                    //Now write the file with serial port name
                    File.Delete(settingsPath);
                    // File.Delete followed by AppendAllLines leaves a file containing exactly the
                    // pairs still in the list, written back as name=value.
                    File.AppendAllLines(settingsPath, savedSettings.Select(s => s.Name + "=" + s.Value));
                }
                catch (InvalidOperationException ex)
                {
                    //No AIS was set in settings
                    Console.WriteLine(ex.ToString());
                    // Reached when the file has no AisBoxSerialPort line; a real port is appended
                    // as a new line, while the placeholder leaves the file unchanged.
                    if (newReaderKey.Key != "")
                    {
                        File.AppendAllText(settingsPath,
                        "AisBoxSerialPort=" + newReaderKey.Key + Environment.NewLine);
                    }
                }
            }
        }

        /// <summary>
        /// Same flow as ImportConfig_Click for VisualSettings.data, except that choosing the
        /// destination file itself skips the copy but still records the path and marks the page
        /// imported.
        /// </summary>
        private void ImportVisual_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new OpenFileDialog
            {
                DefaultExt = ".Visual",
                FileName = "VisualSettings.data",
                Filter = "(*.data) | *.data"
            };
            bool? result = dlg.ShowDialog();
            if (result == true) //if operation complete and window closed
            {
                string filepath = dlg.FileName;
                var savedFilename = @"C:\Users\Public\Documents\CalvoMex\DRANERO\Settings\VisualSettings.data"; //where we want to paste our file
                // Case-insensitive ordinal comparison, so choosing the destination under a
                // different letter case also counts as the same file.
                if (!System.String.Equals(savedFilename, filepath, System.StringComparison.OrdinalIgnoreCase))
                {
                    if (File.Exists(savedFilename))
                    {
                        File.Delete(savedFilename);
                    }
                    File.Copy(filepath, savedFilename);
                }
                // Set whether or not a copy happened, so re-selecting the file already in place
                // still counts as an import.
                Filepaths[1] = "VisualSettings.DATA," + filepath;
                VisualSettingBlock.Visibility = Visibility.Hidden;
                VisualImportedBlock.Visibility = Visibility.Visible;
                _importedVisual = true;
            }
        }

        /// <summary>
        /// Imports the spreadsheet into the fixed spec.xlsx location using the visual importer's
        /// rules; its Filepaths entry has a space after the comma.
        /// </summary>
        private void ImportData_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new OpenFileDialog
            {
                DefaultExt = ".xlsx",
                FileName = "spec.xlsx",
                Filter = "(*.xlsx) | *.xlsx",
            };
            bool? result = dlg.ShowDialog();
            if (result == true) //if operation complete and window closed
            {
                string filepath = dlg.FileName;
                var savedFilename = @"C:\Users\Public\Documents\CalvoMex\DRANERO\spec.xlsx"; //where we want to paste our file

                if (!System.String.Equals(savedFilename, filepath, System.StringComparison.OrdinalIgnoreCase))
                {
                    if (File.Exists(savedFilename))
                    {
                        File.Delete(savedFilename);
                    }
                    File.Copy(filepath, savedFilename);
                }
                Filepaths[2] = "spec.xlsx, " + filepath;
                DataBlock.Visibility = Visibility.Hidden;
                DataImportedBlock.Visibility = Visibility.Visible;
                _importedData = true;
            }
        }

        #endregion
        /// <summary>
        /// Shows only the closing block. It leaves _stateIndicator, the navigation buttons and the
        /// three "imported" boxes as they were.
        /// </summary>
        private void ToFinishWindow(Object sender, RoutedEventArgs e)
        {
            MainBlock.Visibility = Visibility.Hidden;
            SoftwareAdminButton.Visibility = Visibility.Hidden;
            ConfigBlock.Visibility = Visibility.Hidden;
            ImportConfig.Visibility = Visibility.Hidden;
            ConfigImportedBlock.Visibility = Visibility.Hidden;
            SerialPortComboBox.Visibility = Visibility.Hidden;
            VisualSettingBlock.Visibility = Visibility.Hidden;
            ImportVisual.Visibility = Visibility.Hidden;
            VisualImportedBlock.Visibility = Visibility.Hidden;
            DataBlock.Visibility = Visibility.Hidden;
            ImportData.Visibility = Visibility.Hidden;
            DataImportedBlock.Visibility = Visibility.Hidden;
            CloseBlock.Visibility = Visibility.Visible;

        }
        #region COMBO BOX FOR SERIAL PORT

        /// <summary>
        /// Binds the port list to the combo box, which displays ScreenName and takes Key as its
        /// selected value. Index 0 selects the placeholder, so an untouched box saves no port.
        /// </summary>
        private void PrepareDropDownList()
        {
            var portPrinter = GetSerialPorts();
            SerialPortComboBox.ItemsSource = GetSerialPorts();
            SerialPortComboBox.DisplayMemberPath = "ScreenName";
            SerialPortComboBox.SelectedValuePath = "Key";
            SerialPortComboBox.SelectedIndex = 0;
        }
        /// <summary>
        /// Asks WMI for Plug and Play devices whose ClassGuid matches the given value and builds
        /// one entry per device after a leading placeholder. Each device's Caption is expected to
        /// be its Description followed by " (NAME)".
        /// </summary>
        public static List<ComboBoxPairs> GetSerialPorts()
        // actively acquires serial ports and adds it to the dropdown box.  
        {
            var myDevList = new List<ComboBoxPairs>();
            // The empty key marks "no port chosen"; SetAisBoxSerialPort removes or skips the
            // setting when it sees it.
            myDevList.Add(new ComboBoxPairs("", "Select a serial port"));
            var searcher = new ManagementObjectSearcher(@"root\CIMV2",
                "SELECT * FROM Win32_PnPEntity WHERE ClassGuid=\"{4d36e978-e325-11ce-bfc1-08002be10318}\"");
            var devList = searcher.Get();
            foreach (var obj in devList)
            {
                var strDevName = (string)obj.GetPropertyValue("Caption");
                var strDescription = (string)obj.GetPropertyValue("Description");

                //substring gets rid of everything but the serial port name randomly in parenthesis
                var serialPortIfDescriptionIsOnlySerialPort =
                    strDevName.Substring(strDescription.Length + 2, strDevName.Length - strDescription.Length - 3);

                // Key holds the bare port name that gets saved, and the display text puts the
                // description back in parentheses, e.g. "COM3 (USB Serial Port)".
                myDevList.Add(new ComboBoxPairs(
                    serialPortIfDescriptionIsOnlySerialPort,
                    serialPortIfDescriptionIsOnlySerialPort + " (" + strDescription + ")"
                ));
            }
            devList.Dispose();
            return myDevList;

        }


        #endregion
        /// <summary>
        /// Steps back one page. Previous is disabled on the start page, so in normal use the value
        /// reaches 0 at the lowest and never goes below it.
        /// </summary>
        private void PrevButton(object sender, RoutedEventArgs e)
        {
            _stateIndicator--;
            if (_stateIndicator == 3)
            {
                ToDataWindow(sender, e);
            }
            else if (_stateIndicator == 2)
            {
                ToVisual(sender, e);
            }
            else if(_stateIndicator == 1)
            {
                ToConfigWindow(sender, e);
            }
            else if (_stateIndicator == 0)
            {
                BackToMainWindow(sender, e);
            }
        }
        /// <summary>
        /// Steps forward one page; from page 4 the value becomes 5, which saves the port and then
        /// closes.
        /// </summary>
        private void NextButton(object sender, RoutedEventArgs e)
        {
            _stateIndicator++;
            if (_stateIndicator == 1)
            {
                ToConfigWindow(sender, e);
            }
            else if (_stateIndicator == 2)
            {
                ToVisual(sender, e);
            }
            else if (_stateIndicator == 3)
            {
                ToDataWindow(sender, e);
            }
            else if(_stateIndicator == 4)
            {
                ToSerialPortWindow(sender, e);
            }
            else if (_stateIndicator == 5)
            {
                // The port saved to Settings.data is whatever is selected in the combo box when
                // Finish is pressed.
                SetAisBoxSerialPort();
                // Runs after SetAisBoxSerialPort, so the port is saved before the CSV is written
                // and the window closes.
                Close(sender, e);
            }
        }

    }

    /// <summary>
    /// One combo box entry: Key is the value that gets stored, ScreenName the text the list shows.
    /// </summary>
    public class ComboBoxPairs
    {
        public string Key { get; set; } //port name
        public string ScreenName { get; set; }

        public ComboBoxPairs(string key, string value)
        {
            Key = key;
            ScreenName = value;
        }
    }


}
