/*
 * Builds the shift rows of ShiftDataGrid in code, handles importing and converting a database, and
 * runs the wizard's save and exit paths. Each shift row is a StackPanel whose child names embed
 * the row index. Selection, deletion, button visibility and data gathering all find controls by
 * matching those names, and they assume a panel's position in the grid's Children and
 * RowDefinitions equals that index. GetShiftData walks the grid to build position-matched lists of
 * names and From/To times for the view model. btnSaveAll_Click chains the shift save, sample
 * check, tolerance save, SaveAll and profile save, and records the outcome in saveAllSucceeded.
 * btnSaveClose_Click reads that flag before deciding whether to exit.
 */
using ClosedXML.Excel;
using System;
using System.CodeDom.Compiler;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting.Contexts;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Xml.Serialization;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using Microsoft.Win32;
using RendaBex.Core;
using RendaBex.Core.Interface;
using RendaBex.Core.Profile;
using RendaBex.Core.Tolerance;
using static System.Collections.Specialized.BitVector32;

namespace RendaBex
{
    /// <summary>
    /// Interaction logic for MainWizardWindow.xaml
    /// </summary>
    public partial class MainWizardWindow : DXWindow
    {
        /// <summary>
        /// Builds one horizontal shift row: a name TextBox, a "From" label, two time ComboBoxes, a
        /// "To" label, and + and - buttons wired to AddShift_Click and DeleteShift1_Click. Each
        /// child name embeds count so that other methods can find this row's controls by substring.
        /// AddExistingShift selects the saved times once the row exists.
        /// </summary>
        private StackPanel ExistingStackPanel(string name, string intime, string outtime, int count)
        {
            StackPanel newStack = new StackPanel();
            // String concatenation runs left to right, so the 1 is appended as text rather than
            // added: count 2 gives "Shift21SP".
            newStack.Name = "Shift" + count.ToString() + 1 + "SP";
            newStack.Orientation = Orientation.Horizontal;
            newStack.Margin = new Thickness(0, 4, 0, 0);

            var timelist = new List<string>();
            timelist.Add("AM");
            timelist.Add("PM");

            TextBox textbox = new TextBox();
            // The "Shift{count}" prefix is what AddExistingShift and DeleteShift1_Click match on
            // to tell this row's controls from those of other rows.
            textbox.Name = "Shift" + count.ToString() + "NameTB";
            textbox.Text = name;
            textbox.Width = 90;
            textbox.Height = 35;
            textbox.FontSize = 18;
            textbox.VerticalContentAlignment = VerticalAlignment.Center;
            textbox.Padding = new Thickness(0);

            Label label = new Label();
            label.Margin = new Thickness(5, 5, 5, 5);
            label.FontSize = 18;
            textbox.Height = 35;
            label.VerticalAlignment = VerticalAlignment.Center;
            label.Content = "From";

            ComboBox combobox1 = new ComboBox();
            combobox1.Name = "Shift" + count.ToString() + "FromCB";
            combobox1.Width = 120;
            combobox1.Height = 35;
            combobox1.FontSize = 18;
            combobox1.VerticalContentAlignment = VerticalAlignment.Center;
            combobox1.Padding = new Thickness(0);
            // Each combo gets a fresh list from PopulateShiftTime, so the two boxes never share
            // one collection and each can hold its own selection.
            combobox1.ItemsSource = PopulateShiftTime();

            Label label2 = new Label();
            label2.Margin = new Thickness(5, 0, 5, 0);
            label2.FontSize = 18;
            textbox.Height = 35;
            label2.VerticalAlignment = VerticalAlignment.Center;
            label2.Content = "To";

            ComboBox combobox2 = new ComboBox();
            combobox2.Name = "Shift" + count.ToString() + "ToCB";
            combobox2.Width = 120;
            combobox2.Height = 35;
            combobox2.FontSize = 18;
            combobox2.VerticalContentAlignment = VerticalAlignment.Center;
            combobox2.Padding = new Thickness(0);
            combobox2.ItemsSource = PopulateShiftTime();

            Button addBtn = new Button();
            addBtn.Name = "Shift" + count.ToString() + "AddBtn";
            addBtn.Margin = new Thickness(5, 0, 0, 0);
            addBtn.Width = 35;
            addBtn.Height = 35;
            addBtn.Content = "+";
            addBtn.FontSize = 18;
            // Every row's + button uses the same handler, and the handler must read the row from
            // the button's name.
            addBtn.Click += AddShift_Click;

            Button deleteBtn = new Button();
            deleteBtn.Name = "Shift" + count.ToString() + "DeleteBtn";
            deleteBtn.Margin = new Thickness(5, 0, 0, 0);
            deleteBtn.Width = 35;
            deleteBtn.Height = 35;
            deleteBtn.Content = "-";
            deleteBtn.FontSize = 18;
            // DeleteShift1_Click recovers the row index from this button's name, so the digits in
            // the name must stay the only digits before "DeleteBtn".
            deleteBtn.Click += DeleteShift1_Click;

            // Child order sets the left-to-right layout of the row: name, From, start time, To,
            // end time, +, -.
            newStack.Children.Add(textbox);
            newStack.Children.Add(label);
            newStack.Children.Add(combobox1);
            newStack.Children.Add(label2);
            newStack.Children.Add(combobox2);
            newStack.Children.Add(addBtn);
            newStack.Children.Add(deleteBtn);

            return newStack;
        }
        /// <summary>
        /// Appends a star-height row to ShiftDataGrid, adds a newly built panel, selects the saved
        /// From/To times and places the panel in grid row count. Callers pass count as 0, 1, 2 and
        /// so on in order, so count equals the number of rows already present and the panel's child
        /// index.
        /// </summary>
        private void AddExistingShift(string name, string intime, string outtime, int count)
        {

            RowDefinition rd = new RowDefinition();
            rd.Height = new GridLength(1, GridUnitType.Star);
            ShiftDataGrid.RowDefinitions.Add(rd);

            StackPanel stack = ExistingStackPanel(name, intime, outtime, count);
            ShiftDataGrid.Children.Add(stack);

            // intime is compared with the combo's "HH:mm" strings, so a stored value such as
            // "08:15" selects that entry, while a value that matches none of them selects nothing.
            foreach (ComboBox cb in FindVisualChildren<ComboBox>(stack))
            {
                if (cb.Name.Contains(count.ToString()) && cb.Name.Contains("From"))
                {
                    cb.SelectedItem = intime.ToString();
                }
            }
            // The same match as above, for the end time. Names like "Shift2ToCB" contain "To", but
            // "FromCB" names do not, so the two loops never set the same box.
            foreach (ComboBox cb in FindVisualChildren<ComboBox>(stack))
            {
                if (cb.Name.Contains(count.ToString()) && cb.Name.Contains("To"))
                {
                    cb.SelectedItem = outtime.ToString();
                }
            }

            // Without this call the panel would sit in grid row 0, on top of the first shift.
            Grid.SetRow(stack, count);

            // Collapses the + and - buttons of every other row, so only the row just added shows
            // them. The match is by substring, so with count 1 the buttons named for rows 10 to 19
            // also stay visible.
            foreach (var item in FindVisualChildren<Button>(ShiftDataGrid))
            {
                if (!item.Name.Contains(count.ToString()))
                {
                    item.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// After a Yes confirmation, reads the first digit run in the clicked button's name as the
        /// row index and removes both the child and the row definition at that index. It then shows
        /// only the buttons whose names contain the previous index, so the row above becomes the
        /// one with + and -.
        /// </summary>
        private void DeleteShift1_Click(object sender, RoutedEventArgs e)
        {

            MessageBoxResult res = DXMessageBox.Show("Are you sure you want to delete this shift?", "Delete", MessageBoxButton.YesNo);
            if (res == MessageBoxResult.Yes)
            {
                Button mybtn = (Button)sender;
                string btnactivename = mybtn.Name;
                // Example: "Shift3DeleteBtn" yields "3", so i is 3 and nextnumber is 2.
                string number = Regex.Match(btnactivename, @"\d+").Value;
                int i = Convert.ToInt32(number);

                int nextnumber = Convert.ToInt32(number) - 1;

                // RemoveAt works by position in Children, not by Grid.Row, so the panel for row i
                // has to be the i-th child. Only the last row's buttons are visible, so deletion
                // normally targets the last child, which keeps that alignment. Deleting row 0
                // makes nextnumber -1, and "-1" matches no button name, so every button is hidden.
                ShiftDataGrid.Children.RemoveAt(i);

                ShiftDataGrid.RowDefinitions.RemoveAt(i);

                foreach (var item in FindVisualChildren<Button>(ShiftDataGrid))
                {
                    string n = nextnumber.ToString();
                    if (!item.Name.Contains(n))
                    {
                        // Hidden keeps the buttons' layout space, whereas AddExistingShift uses
                        // Collapsed, which frees it.
                        item.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        item.Visibility = Visibility.Visible;
                    }
                }
            }
        }
        /// <summary>
        /// Loaded can fire again when a control re-enters the visual tree, so the non-empty check
        /// keeps the 96 times from being appended a second time.
        /// </summary>
        private void ShiftTimeCB_Loaded(object sender, RoutedEventArgs e)
        {
            var comboBox = sender as ComboBox;
            if (comboBox.Items.Count > 0)
            {
                // Assume it's already been loaded...
                return;
            }

            // Parses to midnight of the current date. Stepping 15 minutes for 24 hours gives 96
            // entries, "00:00" through "23:45".
            var currentTime = Convert.ToDateTime("12:00 AM");
            for (var time = currentTime; time < currentTime.AddHours(24); time = time.AddMinutes(15))
            {
                // HH is the 24-hour hour, so 1:30 PM is listed as "13:30". These are the strings
                // that saved shift times must match.
                comboBox.Items.Add(time.ToString("HH:mm"));
            }
        }
        /// <summary>
        /// Returns a new list with the same 96 "HH:mm" entries that ShiftTimeCB_Loaded produces. A
        /// new list is made for each call, so each combo's ItemsSource is independent.
        /// </summary>
        private List<string> PopulateShiftTime()
        {
            var list = new List<string>();
            var currentTime = Convert.ToDateTime("12:00 AM");
            for (var time = currentTime; time < currentTime.AddHours(24); time = time.AddMinutes(15))
            {
                list.Add(time.ToString("HH:mm"));
            }
            return list;
        }

        /// <summary>
        /// Replaces the grid's initial row with one row per saved shift in ShiftManager.ChartData,
        /// numbered from 0 in list order. When the view model or the data is null or empty, nothing
        /// changes and the default Shift0SP row stays.
        /// </summary>
        private void PopulateExistingShift()
        {
            if (TheViewModel != null)
            {
                if (TheViewModel.ShiftManager.ChartData != null)
                {
                    if (TheViewModel.ShiftManager.ChartData.Count != 0)
                    {
                        // Clearing the rows and removing Shift0SP lets the rebuilt rows start at
                        // index 0. That keeps the counts passed to AddExistingShift in line with
                        // the indices DeleteShift1_Click removes.
                        ShiftDataGrid.RowDefinitions.Clear();
                        ShiftDataGrid.Children.Remove(Shift0SP);
                        int i = 0;
                        foreach (var s in TheViewModel.ShiftManager.ChartData)
                        {
                            // ShiftNumber becomes the row's name text, and i is both the index
                            // embedded in the control names and the grid row.
                            AddExistingShift(s.ShiftNumber, s.FromTime, s.ToTime, i);
                            i++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only fills txtDBPath; nothing is loaded until btnLoadDB_Click runs. The dialog is the
        /// WinForms one, so the result is a DialogResult compared against OK.
        /// </summary>
        private void btnBrowseInitDB_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new System.Windows.Forms.OpenFileDialog();
            dialog.Title = "Select DB to import";
            // The text after the bar is the pattern list, which limits the listing to .mdf files.
            dialog.Filter = "Database Files *.mdf | *.mdf;";

            System.Windows.Forms.DialogResult result = dialog.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                txtDBPath.Text = dialog.FileName;
            }
        }

        private void btnLoadDB_Click(object sender, RoutedEventArgs e)
        {
            // An empty path does nothing and leaves the warning, convert button and border as they
            // were.
            if (txtDBPath.Text != "")
            {
                // On success btnConvert appears and the warning hides; on failure it is the
                // reverse. The message border is shown in both cases, so it appears after the
                // first load attempt.
                bool loadedSuccessful = TheViewModel.DBManager.SetInitialDB(txtDBPath.Text);
                if (loadedSuccessful)
                {
                    lblWarning.Visibility = Visibility.Collapsed;
                    btnConvert.Visibility = Visibility.Visible;
                    bordermessage.Visibility = Visibility.Visible;
                }
                else
                {
                    btnConvert.Visibility = Visibility.Collapsed;
                    lblWarning.Visibility = Visibility.Visible;
                    bordermessage.Visibility = Visibility.Visible;
                }

            }
        }

        /// <summary>
        /// Shows the splash over the dimmed import grid, then runs IndividualizeCurrentDatabase on
        /// a background task so the window stays responsive. The task's UI changes go through the
        /// dispatcher because WPF controls may only be changed on the thread that owns them.
        /// </summary>
        private void btnConvertDB_Click(object sender, RoutedEventArgs e)
        {
            // The click handler already runs on the UI thread, so this Invoke runs synchronously
            // and the splash is set before the task starts.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                GridDBSplash.Visibility = Visibility.Visible;
                gridimportdb.Opacity = 0.1;

            }));

            Task.Factory.StartNew(new Action(() =>
            {
                // Either result hides the splash and restores full opacity, so the import grid
                // becomes usable again whether or not conversion succeeded.
                bool successfulConvert = TheViewModel.IndividualizeCurrentDatabase();
                if (successfulConvert)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        GridDBSplash.Visibility = Visibility.Collapsed;
                        gridimportdb.Opacity = 1;
                    }));
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        GridDBSplash.Visibility = Visibility.Collapsed;
                        gridimportdb.Opacity = 1;
                    }));
                }
            }));

        }
        /// <summary>
        /// Reads the shift rows back from the grid and passes them, with the chosen start and end
        /// dates, to SaveShiftData. The three lists are matched by position: the nth name, nth From
        /// time and nth To time together form one shift.
        /// </summary>
        private void GetShiftData()
        {
            DateTime start = startDateTime.DateTime;
            DateTime end = endDateTime.DateTime;

            List<string> ShiftNumbers = new List<string>();
            List<string> IntervalFrom = new List<string>();
            List<string> IntervalTo = new List<string>();

            // Every TextBox found under ShiftDataGrid is taken as a shift name, so any other
            // TextBox placed in the grid would add an entry.
            foreach (var item in FindVisualChildren<TextBox>(ShiftDataGrid))
            {
                ShiftNumbers.Add(item.Text);
            }

            foreach (var item in FindVisualChildren<ComboBox>(ShiftDataGrid))
            {
                if (item.Name.Contains("From"))
                {
                    // An unselected combo falls back to its first item, "00:00" for the time lists
                    // built here. A combo with no items would throw on Items[0].
                    if (item.SelectedItem == null)
                    {
                        IntervalFrom.Add(item.Items[0].ToString());
                    }
                    else
                    {
                        IntervalFrom.Add(item.SelectedItem.ToString());
                    }
                }
                if (item.Name.Contains("To"))
                {
                    if (item.SelectedItem == null)
                    {
                        IntervalTo.Add(item.Items[0].ToString());
                    }
                    else
                    {
                        IntervalTo.Add(item.SelectedItem.ToString());
                    }
                }
            }
            // In a custom format "/" is replaced by the current culture's date separator, so the
            // strings are day-first with two-digit day and month, but the separator depends on the
            // culture.
            TheViewModel.SaveShiftData(start.ToString("dd/MM/yyyy"), end.ToString("dd/MM/yyyy"), ShiftNumbers, IntervalFrom, IntervalTo);
            Console.WriteLine("Shift data successfully saved");
        }

        /// <summary>
        /// Set to false at the start of every btnSaveAll_Click and to true only after SaveAll and
        /// the profile save both succeed. btnSaveClose_Click reads it right after calling that
        /// handler synchronously.
        /// </summary>
        private bool saveAllSucceeded;

        /// <summary>
        /// Runs the saves in a fixed order: shift data, then, if CheckSamples passes, SaveValues,
        /// the tolerance workbook, SaveAll and the profile. A failure after the sample check plays
        /// sbFailure and stops the chain.
        /// </summary>
        private void btnSaveAll_Click(object sender, RoutedEventArgs e)
        {
            saveAllSucceeded = false;
            // Runs before the prerequisite check, so shift data reaches the view model even when
            // the rest of the save is refused.
            GetShiftData();
            bool prerequisite = CheckSamples();
            // A failed check does nothing more here and plays no animation; saveAllSucceeded stays
            // false.
            if (prerequisite == false)
            {
            }
            else
            {
                if (SaveValues())
                {
                    // A failed tolerance save plays the failure animation and returns, so SaveAll
                    // and the profile save do not run.
                    bool savesuccessful = TheViewModel.TolManager.Save();
                    if (savesuccessful)
                    {
                        Console.WriteLine("Successfully saved tolerance sheets");
                    }
                    if (!savesuccessful)
                    {
                        Console.WriteLine("Failed to save tolerance sheets");
                        Storyboard AnimStoryBoard = Resources["sbFailure"] as Storyboard;
                        AnimStoryBoard.Begin();
                        return;
                    }
                }
                else
                {
                    // If SaveValues fails, this branch returns early, which skips SaveAll and the
                    // profile save.
                    Storyboard AnimStoryBoard = Resources["sbFailure"] as Storyboard;
                    AnimStoryBoard.Begin();
                    Console.WriteLine("Tolerance values did not pass prerequisite, user notified");
                    return;
                }

                // Reached only after SaveValues and the tolerance workbook save have both
                // succeeded.
                bool allSaved = TheViewModel.SaveAll();
                if (allSaved)
                {
                    // The profile save runs before the flag is set, so an exception thrown here
                    // leaves saveAllSucceeded false.
                    profilesTab.SaveProfile();
                    saveAllSucceeded = true;
                    Storyboard AnimStoryBoard = Resources["sbSuccess"] as Storyboard;
                    AnimStoryBoard.Begin();
                }
                else
                {
                    Storyboard AnimStoryBoard = Resources["sbFailure"] as Storyboard;
                    AnimStoryBoard.Begin();
                    // The user gets both the failure animation and a message box, and
                    // saveAllSucceeded stays false.
                    DXMessageBox.Show("There was a problem saving your settings");
                    Console.WriteLine("Error Saving Profile");
                }
            }
        }

        /// <summary>
        /// A Yes on the unsaved-changes prompt switches to the first tab and keeps the wizard open.
        /// A No, or having no unsaved changes, restarts PLS if it is running and then ends the
        /// process.
        /// </summary>
        private void btnExitWizard_Click(object sender, RoutedEventArgs e)
        {
            if (TheViewModel.ProfileIsModified == true)
            {
                MessageBoxResult res = DXMessageBox.Show("You have unsaved profile changes, would you like to save them? ", "Save Profile?", MessageBoxButton.YesNo);
                if (res == MessageBoxResult.Yes)
                {
                    MainTabControl.SelectedIndex = 0;
                    return;
                }
            }

            if (TheViewModel.CheckIfPLSRunning())
            {
                TheViewModel.CloseAndRestartPLS();
            }

            // Environment.Exit ends the process at once, so OnClosing and its prompt are not
            // reached on this path.
            Environment.Exit(0);
        }
        /// <summary>
        /// This saves everything through btnSaveAll_Click and, if that succeeds, writes to a
        /// non-default profile before exiting.
        /// </summary>
        private void btnSaveClose_Click(object sender, RoutedEventArgs e)
        {
            // Runs synchronously, so saveAllSucceeded already holds this attempt's result on the
            // next line.
            btnSaveAll_Click(this, new RoutedEventArgs());
            if (!saveAllSucceeded)
            {
                return;
            }

            // A default profile is never overwritten; CreateNewProfile runs instead. If the loaded
            // profile is still a default one afterwards, the window stays open; otherwise the
            // wizard exits.
            if (ProfileManager.DefaultProfileNames.Contains(TheViewModel.ProfMan.CurrentLoadedProfile))
            {
                TheViewModel.CreateNewProfile();

                if (ProfileManager.DefaultProfileNames.Contains(TheViewModel.ProfMan.CurrentLoadedProfile))
                {
                    return;
                }
                else
                    Environment.Exit(0);
            }
            else
            {
                // SaveAll runs here a second time, after btnSaveAll_Click already ran it, and
                // before the current profile is overwritten.
                TheViewModel.SaveAll();

                // && short-circuits, so the default-name check runs only when
                // OverwriteCurrentProfile returns true. Both conditions must hold to reach the
                // exit.
                if (TheViewModel.OverwriteCurrentProfile() && !(ProfileManager.DefaultProfileNames.Contains(TheViewModel.ProfMan.CurrentLoadedProfile)))
                {
                    profilesTab.SetPopup(PositiveColor, "Profile successfully saved");

                    Console.WriteLine("Current profile successfully overwritten");

                    // ProfileIsModified is cleared and WriteUnmodifiedTextFile is called before
                    // exiting, so the stored profile is recorded as matching the current settings.
                    TheViewModel.ProfileIsModified = false;

                    TheViewModel.ProfMan.WriteUnmodifiedTextFile();

                    UpdateWindowTitle();

                    Environment.Exit(0);
                }
                else
                {
                    DXMessageBox.Show("There was an error saving your current profile.");
                }
            }
        }
        /// <summary>
        /// A Yes on the unsaved-changes prompt cancels the close and shows the first tab. Otherwise
        /// PLS is restarted if it is running, and the process ends from inside this handler, so the
        /// base closing logic never runs.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            if (TheViewModel.ProfileIsModified == true)
            {
                MessageBoxResult res = DXMessageBox.Show("You have unsaved profile changes, would you like to save them? ", "Save Profile?", MessageBoxButton.YesNo);
                if (res == MessageBoxResult.Yes)
                {
                    MainTabControl.SelectedIndex = 0;
                    // Setting Cancel keeps the window open; without it the window would close even
                    // though the user asked to save.
                    e.Cancel = true;
                    return;
                }
            }
            if (TheViewModel.CheckIfPLSRunning())
            {
                TheViewModel.CloseAndRestartPLS();
            }

            Environment.Exit(0);
        }

        /// <summary>
        /// Assigns hover text to controls on this window and on the profiles, settings and
        /// integration tabs. It therefore has to run after those tab controls and their named
        /// elements exist, or these references would be null.
        /// </summary>
        public void SetToolTips()
        {
            //Main Window ToolTips
            profilesTab.btnCreateProfile.ToolTip = "Create a brand new profile with the current settings";
            profilesTab.btnLoadProfile.ToolTip = "Load the selected profile from the list";
            profilesTab.btnDeleteProfile.ToolTip = "Delete the selected profile from the list";
            profilesTab.btnImportProfile.ToolTip = "Import a profile from your files";
            profilesTab.btnExportProfile.ToolTip = "Export a selected profile into a file of your choosing";


            settingsTab.lblSelectDevice.ToolTip = "Choose which device you will be using with PLS Software";
            settingsTab.lblGapTol.ToolTip = "device returns the average between highest not closed and lowest closed";
            settingsTab.lblUnits.ToolTip = "Select default unit of measurement for each type available";
            settingsTab.lblEnergy.ToolTip = "Choose unit of energy measurment when working with an EZEnergy";
            settingsTab.lblForce.ToolTip = "Choose unit of force measurement when working with an EZEnergy";
            settingsTab.lblspeed.ToolTip = "Choose unit of speed measurement when working with an EZEnergy or EZSpeed";
            settingsTab.lblKeepOld.ToolTip = "Recall the last measurements of a previously scanned VIN";
            settingsTab.lblMaxAngle.ToolTip = "Maximum angle of travel allowed when pushing the door closed";
            settingsTab.lblSpeedAngle.ToolTip = "Angle from closed where speed is measured";

            settingsTab.lblVinDisplay.ToolTip = "Choose whether you want the last 4,5, or 6 digits displayed on the device";
            settingsTab.lblClientImage.ToolTip = "Sets the image that will appear when enabling the Customer Icon control";
            settingsTab.btndeflogo.ToolTip = "Sets the logo as the Default logo we have provided";
            settingsTab.btnbrowlogo.ToolTip = "Search your computer for your own logo to use with our software";
            settingsTab.lblAutoMode.ToolTip = "Sets PLS into Automation Mode which is used with an EZSpeedBox";
            settingsTab.lblDoorSeq.ToolTip = "Rearrange the order in which you will be measuring the doors on your car";

            // Integration entries are grouped per output, with the feature's label first, followed
            // by its check boxes, fields and buttons.
            integrationTab.lblAIS.ToolTip = "Use AIS Communication with PLS";
            integrationTab.ckAisIn.ToolTip = "Check if you will be receiving vins from AIS";
            integrationTab.ckAisOut.ToolTip = "Check if you will be outputing data to AIS";
            integrationTab.lblAisBoxPort.ToolTip = "Select the port number on your computer with which to communicate with AIS";

            integrationTab.lblBarcode.ToolTip = "Scan Vins in with a barcode scanner";
            integrationTab.lblBarcodeIn.ToolTip = "Check if you will be receiving vins via barcode scanner";
            integrationTab.btnCheckForScanner.ToolTip = "Click to check if barcode scanner is succesfully found on your computer";

            integrationTab.lblsql.ToolTip = "Send and recieve vins via SQL communication";
            integrationTab.cksqlin.ToolTip = "Check if you will be receiving vins via SQL server";
            integrationTab.cksqlout.ToolTip = "Check if your output will be in SQL Format";
            integrationTab.lblServer.ToolTip = "Set the server in which you will be communicating";
            integrationTab.lblServerPort.ToolTip = "Set the port of the server you will be communicating with";

            integrationTab.lblqda.ToolTip = "Creates a file of each vehicle to the QDA standard";
            integrationTab.lblqdain.ToolTip = "Check if you will be receiving vins via ";
            integrationTab.lblqdaout.ToolTip = "Check if your output will be in QDA format";
            integrationTab.lblprocess.ToolTip = "Set the process name you want to see in your qda file";
            integrationTab.lblgroup.ToolTip = "Set the group name you want to see in your qda file";
            integrationTab.lblinspection.ToolTip = "Set the inspectionplan name you want to see in your qda file";
            integrationTab.btnexampleqda.ToolTip = "Click to see an example of a complete QDA file";

            integrationTab.lblinspect.ToolTip = "Creates a file of each vehicle to the Inspect standard";
            integrationTab.ckinspectout.ToolTip = "Check if your output will be in Inspect format";
            integrationTab.lblexportins.ToolTip = "Set the export path for the generated inspect file";
            integrationTab.btnDefExpIns.ToolTip = "Click to set default export path";
            integrationTab.btnBrowsExpIns.ToolTip = "Click to set your own custom path";

            integrationTab.lblcsv.ToolTip = "Creates a CSV file of each vehicle";
            integrationTab.ckCsvIn.ToolTip = "";
            integrationTab.ckCsvOut.ToolTip = "Check if your output will be in SQL Format";
            integrationTab.lblExportTimeCsv.ToolTip = "Set the time you want a csv file to generate and export";
            integrationTab.lblExportPathCsv.ToolTip = "Set the path for your generated csv file";
            integrationTab.lblwarning.ToolTip = "Current set path cannot be detected on your current computer";
            integrationTab.btnDefExp.ToolTip = "Click to set default export path";
            integrationTab.btnBrowsExp.ToolTip = "Click to set a custom export path";

            integrationTab.lblFIS.ToolTip = "Uploads a file to an FTP of users choice according to FIS-EQS standard";
            integrationTab.ckFISOut.ToolTip = "Enables the FIS-EQS output to FTP";

            integrationTab.lblpermeas.ToolTip = "Opens and appends to a text file after each measurement";
            integrationTab.ckpermeasout.ToolTip = "Enables the PerMeas output to csv";

            // The tolerance, window-layout and chart controls belong to this window itself, so
            // they are referenced without a tab prefix.
            btnNewTolModel.ToolTip = "Create a new model";
            btnDeleteTolModel.ToolTip = "Delete current model";
            lbldisplaynametol.ToolTip = "Set the name this model will appear as in PLS";
            lblVinPattern.ToolTip = "Set the vin pattern for this specific model to be recognized by PLS";
            lblVehicleImages.ToolTip = "Set the image you want to see with this model";
            btnBrowseCarImage.ToolTip = "Browse your computer for a model image";
            btnDefaultCarImage.ToolTip = "Use the default image we have provided";
            lblUniAge.ToolTip = "Enter the number of ages you want to enter.  This will be applied to UT,LT,UW,LW.  And normally measured in hours";
            btnSetAge.ToolTip = "Apply the changes to age";
            lblEnabledDoors.ToolTip = "Enable/Disable doors for this individual model";
            lblLFC.ToolTip = "Enable/Disable Left Front Door";
            lblLRC.ToolTip = "Enable/Disable Left Rear Door";
            lblRFC.ToolTip = "Enable/Disable Right Front Door";
            lblRRC.ToolTip = "Enable/Disable Right Rear Door";
            lblHDC.ToolTip = "Enable/Disable Hood";
            lblTKC.ToolTip = "Enable/Disable Trunk";

            // Each door (LF, LR, RF, RR, HD, TK) gets the same set of tips. Some hood and trunk
            // controls use different names, such as lblModeHood, lblRadiusTrunk and lblModetrunk,
            // so edits must use those exact names.
            lblLFDoorImage.ToolTip = "Set image for this door when the door and model are viewed";
            LFImage.ToolTip = "Browse your computer for an image to use for this door";
            LFDefault.ToolTip = "Use the default image we have provided";
            lblCopyFromLF.ToolTip = "Select a door that you want to use as a template for this door's fields";
            lblRadiusLF.ToolTip = "Set the radius for this door";
            lblModeLF.ToolTip = "Choose which mode you want to take measurements in with EZEnergy";
            lblOrderLF.ToolTip = "Enter Order Number for QDA";
            lblPartLF.ToolTip = "Enter Part Number for QDA";

            LRDoorTab.ToolTip = "Set image for this door when the door and model are viewed";
            lblLRDoorImage.ToolTip = "Set image for this door when the door and model are viewed";
            LRImage.ToolTip = "Browse your computer for an image to use for this door";
            LRDefault.ToolTip = "Use the default image we have provided";
            lblCopyFromLR.ToolTip = "Select a door that you want to use as a template for this door's fields";
            lblRadiusLR.ToolTip = "Set the radius for this door";
            lblModeLR.ToolTip = "Choose which mode you want to take measurements in with EZEnergy";
            lblOrderLR.ToolTip = "Enter Order Number for QDA";
            lblPartLR.ToolTip = "Enter Part Number for QDA";

            RFDoorTab.ToolTip = "Set image for this door when the door and model are viewed";
            lblRFDoorImage.ToolTip = "Set image for this door when the door and model are viewed";
            RFImage.ToolTip = "Browse your computer for an image to use for this door";
            RFDefault.ToolTip = "Use the default image we have provided";
            lblCopyFromRF.ToolTip = "Select a door that you want to use as a template for this door's fields";
            lblRadiusRF.ToolTip = "Set the radius for this door";
            lblModeRF.ToolTip = "Choose which mode you want to take measurements in with EZEnergy";
            lblOrderRF.ToolTip = "Enter Order Number for QDA";
            lblPartRF.ToolTip = "Enter Part Number for QDA";

            RRDoorTab.ToolTip = "";
            lblRRDoorImage.ToolTip = "Set image for this door when the door and model are viewed";
            RRImage.ToolTip = "Browse your computer for an image to use for this door";
            RRDefault.ToolTip = "Use the default image we have provided";
            lblCopyFromRR.ToolTip = "Select a door that you want to use as a template for this door's fields";
            lblRadiusRR.ToolTip = "Set the radius for this door";
            lblModeRR.ToolTip = "Choose which mode you want to take measurements in with EZEnergy";
            lblOrderRR.ToolTip = "Enter Order Number for QDA";
            lblPartRR.ToolTip = "Enter Part Number for QDA";

            HDDoorTab.ToolTip = "";
            lblHDDoorImage.ToolTip = "Set image for this door when the door and model are viewed";
            HDImage.ToolTip = "Browse your computer for an image to use for this door";
            HDDefault.ToolTip = "Use the default image we have provided";
            lblCopyFromHD.ToolTip = "Select a door that you want to use as a template for this door's fields";
            lblRadiusHD.ToolTip = "Set the radius for this door";
            lblModeHood.ToolTip = "Choose which mode you want to take measurements in with EZEnergy";
            lblOrderHD.ToolTip = "Enter Order Number for QDA";
            lblPartHD.ToolTip = "Enter Part Number for QDA";

            TKDoorTab.ToolTip = "";
            lblTKDoorImage.ToolTip = "Set image for this door when the door and model are viewed";
            TKImage.ToolTip = "Browse your computer for an image to use for this door";
            TKDefault.ToolTip = "Use the default image we have provided";
            lblCopyFromTK.ToolTip = "Select a door that you want to use as a template for this door's fields";
            lblRadiusTrunk.ToolTip = "Set the radius for this door";
            lblModetrunk.ToolTip = "Choose which mode you want to take measurements in with EZEnergy";
            lblOrderTK.ToolTip = "Enter Order Number for QDA";
            lblPartTK.ToolTip = "Enter Part Number for QDA";

            lblrowsandcolumns.ToolTip = "Set how many of each you want your final grid to have";
            lblGridRow2.ToolTip = "Enter how many rows you want in your main grid.";
            lblGridCol2.ToolTip = "Enter how many columns you want in your main grid.";
            lblshowgrid.ToolTip = "Select if you want to visibly see the grid";
            lblwindowborder.ToolTip = "Select if you want PLS to be borderless";
            lblwindowToolbar.ToolTip = "Select if you want your windows toolbar to be hidden while PLS is active";
            lblwindowinterface.ToolTip = "Select if you want to disable Windows shortcuts and hotkeys";
            lblmaximize.ToolTip = "Select if you want PLS to start at largest window it can";
            lblShowChartGridStatus.ToolTip = "Select if you want to visibly see the grid";
            lblAuto.ToolTip = "Select if you want the UI to update when the Graph settings file changes";
            lblTest.ToolTip = "Select if you want to be able to right click and refresh UI";
            lblModules.ToolTip = "Select and modify controls you want to use in PLS.";
            lblPreview.ToolTip = "Stock image and description of the control you have selected.";
            lblrow.ToolTip = "Enter the Row you want this control to be on.";
            lblrowspan.ToolTip = "Enter the rowspan or how many rows the control should stretch.";
            lblcolumn.ToolTip = "Enter the Column you want this control to be on.";
            lblcolumnspan.ToolTip = "Enter the column span or how many columns the control should stretch.";
            lbladd1.ToolTip = "Additional field for the selected control.";
            lbladd2.ToolTip = "Additional field for the selected control.";

            lblchartGridRow2.ToolTip = "Enter how many rows you want in your charts grid.";
            lblchartGridCol2.ToolTip = "Enter how many columns you want in your charts grid.";
            lblchartwModules.ToolTip = "Select and modify controls you want to use in the charts window.";
            lblchartPreview.ToolTip = "Stock image and description of the control you have selected.";
            lblchartroperties.ToolTip = "Place the control you have selected onto the grid using options below.";
            lblchartrow.ToolTip = "Enter the Row you want this control to be on.";
            lblchartrowspan.ToolTip = "Enter the rowspan or how many rows the control should stretch.";
            lblchartcolumn.ToolTip = "Enter the Column you want this control to be on.";
            lblchartcolumnspan.ToolTip = "Enter the column span or how many columns the control should stretch.";
            lblgraphadd1.ToolTip = "Additional field for the selected control.";
            lblgraphadd2.ToolTip = "Additional field for the selected control.";

            lblHisto.ToolTip = "Custom Graph used for continuous data, where the bins represent ranges of data, while a bar chart is a plot of categorical variables";
            lblSamples1.ToolTip = "Set number of vehicles you want included in the chart";
            lblbars.ToolTip = "Set how many bars you want on each side of the UT in the chart EX: 4 will show 8 bars. 4 to the left of UT and 4 to the Right of UT";
            lblinterval.ToolTip = "Sets the width for the bars based on measurement units” (Ex: 50 for mm/s, .2 for m/s, .5 for f/s)";
            lblGlobal.ToolTip = "Graph to show numerical proportion";
            lblSamples2.ToolTip = "Set number of vehicles you want included in the chart";
            lblTrendln.ToolTip = "Graph to show trends in data over time";
            lblMaxSamples.ToolTip = "Maximum amount of points allowed on the trendline";
            lblSamples3.ToolTip = "Set number of vehicles you want included in the chart on startup";
            lblscope3.ToolTip = "Set visual range buffer when viewing the graph";
            lbldownsam.ToolTip = "Only take the median measurement out of this number of samples";
            lblShiftChart.ToolTip = "Chart to show how many cars were done in each shift";
            lblstartdate.ToolTip = "Set the start date of the data to be included in the chart EX: MM/DD/YYYY";
            lblNumberOfDays.ToolTip = "Select dates between which you would like to shift chart to display";

            // These three buttons sit on the main window and appear on every tab, so their tips
            // are set last, apart from any tab group.
            btnSaveAll.ToolTip = "Saves settings into current profile and reloads PLS UI";
            btnUpdatePlsUi.ToolTip = "Updates PLS UI with current window and graph settings, does not save profile";
            btnExitAll.ToolTip = "Closes PLS Wizard";
        }


        /// <summary>
        /// Copies the text into the selected car model's LFRadius, as typed and as a string, when
        /// the field loses focus. It relies on SelectedWorkbook and SelectedCarModel both being
        /// set; otherwise this access throws.
        /// </summary>
        public void OnLFRadiusSpin_LostFocus(object sender, RoutedEventArgs e)
        {
            TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.LFRadius = lfradiusnew.Text;
        }
        /// <summary>
        /// Works the same way as the LF handler, writing lrRadiusnew's text to LRRadius, with the
        /// same reliance on a selected workbook and car model.
        /// </summary>
        public void OnLRRadiusSpin_LostFocus(object sender, RoutedEventArgs e)
        {
            TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.LRRadius = lrRadiusnew.Text;
        }
    }
}
