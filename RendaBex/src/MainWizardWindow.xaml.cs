/*
 * Hosts the wizard window and keeps the editor controls in step with the selected car model of the
 * view model, which the constructor takes from DataContext. The constructor and the Loaded and
 * Rendered handlers read the settings, load existing data, set speed mode on car models, pick the
 * start tab, and may restrict tabs after a password prompt. The VIN editor builds one column per
 * character and stores a mask of "?-" pieces on the selected car model; the existing-pattern path
 * reads that mask back. Changing the age count resizes every door and window list to that count
 * and repopulates the doors. The add and delete tolerance buttons take a row number and a grid
 * name from their own Name, then add or remove a row in the matching grid and switch which buttons
 * are visible.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using CalvoMex;
using CalvoMex.UI.Windows;
using Microsoft.Win32;
using RendaBex.ViewModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;
using RendaBex.Core.Tolerance;
using System.Collections.ObjectModel;
using RendaBex.Model;
using System.Security.Cryptography;
using UserControl = System.Windows.Controls.UserControl;
using ContextMenu = System.Windows.Controls.ContextMenu;
using Label = System.Windows.Controls.Label;
using TextBox = System.Windows.Controls.TextBox;
using MessageBox = System.Windows.MessageBox;
using Button = System.Windows.Controls.Button;
using Application = System.Windows.Application;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using KeyEventHandler = System.Windows.Input.KeyEventHandler;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;
using RendaBex.Core.Profile;
using System.Windows.Automation.Peers;
using System.Security.AccessControl;
using System.Windows.Documents;
using ClosedXML.Excel;
using System.Security.Policy;
using System.Runtime.Remoting.Messaging;
using RendaBex.Views;
using RendaBex.Core;
using Image = System.Windows.Controls.Image;
using DevExpress.Xpf.Bars;
using System.Text.RegularExpressions;
using System.Xml.XPath;

namespace RendaBex
{   
    public partial class MainWizardWindow : DXWindow
    {
        #region Global Vars
        #region Private Vars

        /// <summary>
        /// Comes from DataContext in the constructor. Every tolerance and VIN method reaches the
        /// selected car model through TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel, so
        /// they all act on whichever model is selected at the moment of the call.
        /// </summary>
        private ViewModel.ViewModel TheViewModel;

        public string[] Filepaths = new string[3];


        public int UTNum = 0;

        public int LTNum = 0;

        public int UWNum = 0;

        public int LWNum = 0;

        public int exportNum = 0;

        public int DynamicRowCount = 1;

        public int DynamicColCount = 1;

        /// <summary>
        /// BrushConverter.ConvertFrom returns object, so the cast is needed to store the hex colour
        /// as a SolidColorBrush.
        /// </summary>
        public System.Windows.Media.SolidColorBrush PositiveColor = (System.Windows.Media.SolidColorBrush)new BrushConverter().ConvertFrom("#92f700");

        public System.Windows.Media.SolidColorBrush WarningColor = System.Windows.Media.Brushes.Yellow;

        public System.Windows.Media.SolidColorBrush ErrorColor = System.Windows.Media.Brushes.Red;

        /// <summary>
        /// Set to true by the background task started in DXWindow_Loaded, before it switches tabs.
        /// </summary>
        private bool GoBack = false;
        /// <summary>
        /// Set from the password prompt in DXWindow_Rendered. When it is true, every tab listed
        /// there is disabled and the tolerance tab is selected.
        /// </summary>
        public bool LowLevelAdmin = false;
        private bool isinadminmode = false;
        private bool IsOnSpinEdit = false;

        #endregion

        private bool newTolerance = true;

        #region Misc vars



        private List<Grid> GridList = new List<Grid>();
        #endregion

        #endregion

        /// <summary>
        /// Set to true in DXWindow_Loaded before the tab-switching task starts.
        /// </summary>
        private bool initialtabtol = false;

        private string textOnFocus = "";

        #region Main Window UI Methods
        public MainWizardWindow()
        {
            // InitializeComponent must run first because it creates the named elements used below,
            // such as profilesTab, ShiftDataGrid and settingsTab.
            InitializeComponent();
            // The cast with "as" gives null if DataContext is not a ViewModel, and the next line
            // then throws. The constructor therefore needs a ViewModel already set as DataContext.
            TheViewModel = DataContext as ViewModel.ViewModel;
            TheViewModel.lstProfile = profilesTab.lstProfiles;
            UpdateWindowTitle();
            TheViewModel.GridShiftData = this.ShiftDataGrid;
            // The settings file is read again before the existing tolerances and shifts are
            // loaded, and before the radio buttons below are checked.
            TheViewModel.SettingManager.ReReadSettingsFile();
            PopulateExistingTolerances();
            PopulateExistingShift();

            if (TheViewModel.FirstTimeStartUp)
            {
                // On first start-up only, an energy device pre-checks the energy radio button.
                // This happens before the two speed checks below read the radio buttons.
                if (TheViewModel.SettingManager.DeviceIsEZEnergy)
                {
                    settingsTab.rbenergy.IsChecked = true;
                }

            }

            // Speed mode puts every car model of the selected workbook into speed mode and
            // disables the energy and force selectors.
            if (settingsTab.rbspeed.IsChecked == true)
            {
                foreach(CarModelSheet cars in TheViewModel.TolManager.SelectedWorkbook.CarModelList)
                {
                    cars.IsSpeedMode = true;
                }

                settingsTab.cmbEnergy.IsEnabled = false;
                settingsTab.cmbForce.IsEnabled = false;
            }

            // The speed-pod mode also sets IsSpeedMode on every car model, but it disables the
            // energy and speed selectors instead.
            if (settingsTab.rbSpeedPod.IsChecked == true)
            {
                foreach (CarModelSheet car in TheViewModel.TolManager.SelectedWorkbook.CarModelList)
                {
                    car.IsSpeedMode = true;
                }

                settingsTab.cmbEnergy.IsEnabled = false;
                settingsTab.cmbSpeed.IsEnabled = false;
            }

            SelectFirstUsedIndexOfLists();
        }
        public void UpdateWindowTitle()
        {
            this.Title = "PLS Wizard";
            // For a modified profile named "A", the title becomes "PLS Wizard - A*". Without
            // changes it is "PLS Wizard - A".
            if (TheViewModel.ProfileIsModified)
            {
                this.Title = this.Title + " - " + TheViewModel.ProfMan.CurrentLoadedProfile + "*";
            }
            else
            {
                this.Title = this.Title + " - " + TheViewModel.ProfMan.CurrentLoadedProfile;
            }
        }
        public void Window_Closing(object sender, CancelEventArgs e)
        {
            // Environment.Exit ends the whole process with exit code 0, whatever the
            // CancelEventArgs hold, so the close cannot be cancelled here.
            System.Environment.Exit(0);
        }
        /// <summary>
        /// Each branch goes through Dispatcher.Invoke, so callers on worker threads can use this
        /// method, as DXWindow_Rendered does. Invoke is synchronous, so the caller waits until the
        /// UI thread has applied the change.
        /// </summary>
        public void ShowModelsSplash(bool Show = true)
        {
            if (Show)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    GridSplash.Visibility = Visibility.Visible;
                    gridModels.Opacity = 0.1f;
                }));
            }
            else
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    gridModels.Opacity = 1.0f;
                    GridSplash.Visibility = Visibility.Collapsed;
                }));
            }
        }
        #endregion

        #region Settings Page
        private void SettingsLoaded(object sender, RoutedEventArgs e)
        {
            // Marks the settings tab as driven by the user once it has loaded.
            settingsTab.UserInControl = true;
        }
        #endregion


        public void btnLicenseCheck_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The admin window is modal. Any exception from building or showing it is written
                // to the console and not rethrown.
                new SoftwareAdminWindow(CheckForUpdates, App.MyProductChecker).ShowDialog();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Passed as the callback argument everywhere in this class that a SoftwareAdminWindow is
        /// built.
        /// </summary>
        private static void CheckForUpdates()
        {
            try
            {
            }
            catch { }
        }


        private async void DXWindow_Loaded(object sender, RoutedEventArgs e)
        {
            
        string Vin;
            // With no settings file the VIN text is "12". TryParse leaves num at 0 for text that
            // is not an integer.
            if (TheViewModel.SettingManager.ExistingSettingsFile != null)
                Vin = TheViewModel.SettingManager.GetVin();
            else Vin = "12";

            int num;
            int.TryParse(Vin, out num);
            initialtabtol = true;
            // StartNew with an async lambda gives a task that completes at the lambda's first
            // await. Nothing here waits on T1, so SetToolTips and SetTestGrid run without waiting
            // for the tab switch. Inside the lambda, GoBack is set first, SelectIndex runs on a
            // pool thread, and FireTabTolGotFocus runs only after it returns.
            Task T1 = Task.Factory.StartNew(async () => {GoBack = true; bool n = await Task.Run(() => SelectIndex()); FireTabTolGotFocus(); });


            SetToolTips();
            SetTestGrid();
        }
        public void DXWindow_Rendered(object sender, EventArgs e)
        {
            // The splash is started from a worker task. ShowModelsSplash marshals the change back
            // to the UI thread.
            Task.Factory.StartNew(() =>
            {
                ShowModelsSplash(true);
            });
            // The password prompt appears only when no debugger is attached.
            if (!Debugger.IsAttached)
            {


                var dialog = new PasswordPrompt();
                dialog.Height = 450;
                dialog.Width = 450;
                dialog.WindowStyle = WindowStyle.None;
                // ShowDialog blocks this handler until the prompt closes. The modal loop still
                // processes dispatcher calls, so the splash request queued above can run
                // meanwhile.
                dialog.ShowDialog();
                if (dialog.LowLevelAdmin)
                {
                    LowLevelAdmin = true;
                    // A low-level admin keeps only the tabs not listed here and is moved to the
                    // tolerance tab.
                    ProfTab.IsEnabled = false;
                    SettingTab.IsEnabled = false;
                    IntegrationTab.IsEnabled = false;
                    WinSettingsTab.IsEnabled = false;
                    MainWinTab.IsEnabled = false;
                    GraphWinTab.IsEnabled = false;
                    GraphSettingsTab.IsEnabled = false;
                    DatabaseTab.IsEnabled = false;
                    AdminTab.IsEnabled = false;
                    MainTabControl.SelectedItem = TabTol;
                }
            }


        }

        public void SetTestGrid()
        {
            // The admin window is built only to borrow its content and is not shown here.
            var window = new SoftwareAdminWindow(CheckForUpdates, App.MyProductChecker);
            var content = window.Content;
            // The content is detached first because a WPF element can have only one logical
            // parent. It could not be placed in the ContentControl while the window still held it.
            window.Content = null;
            var newcontent = new ContentControl
            {
                Content = content
            };

            testgrid.Content = newcontent;
        }

        /// <summary>
        /// Called through Task.Run, so the tab change must go through the dispatcher. The return
        /// value only gives the awaited task a result.
        /// </summary>
        private bool SelectIndex()
        {
            Application.Current.Dispatcher.Invoke(() => {

                MainTabControl.SelectedIndex = 3;
            });

            return true;
        }

        public void CheckForAdmin_KeyDown(object sender, KeyEventArgs e)
        {
        }

        public void ClearAndUpdateSettings()
        {

        }

        public void btnCarImageBrowse_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog
            {
                Title = "Select Image To Set For Car",
                Filter = "Image files (*.jpg, *.jpeg, *.jpe, *.jfif, *.png) | *.jpg; *.jpeg; *.jpe; *.jfif; *.png"
            };

            // This is the Windows Forms dialog, so its result is compared with the Windows Forms
            // DialogResult. Only a confirmed file path reaches SetCarImage.
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                TheViewModel.SetCarImage(dialog.FileName);
            }
        }

        public void btnDefaultImage_Click(object sender, RoutedEventArgs e)
        {
            TheViewModel.SetDefaultCarImage();
        }

        #region Vin Stuff

        void AddDefaultVinPattern()
        {
            // Resets to 17 columns. CreateVinPattern also rewrites the stored mask to 17 "?"
            // characters.
            ClearGridVinPattern();
            txtNumberVinChars.Text = "17";
            CreateVinPattern(17);
        }

        public void RecallVinChars()
        {
            // Convert.ToInt32 throws FormatException if the count box does not hold an integer.
            var currentNum = Convert.ToInt32(txtNumberVinChars.Text);
            ClearGridVinPattern();
            // The grid is rebuilt from the stored mask without changing it. The mask must split
            // into at least currentNum pieces, or AddExistingVinStack indexes past the end.
            CreateExistingVinPattern(currentNum, TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.VinMask);
        }

        public void btnSetVinChars(object sender, RoutedEventArgs e)
        {
            // Text that does not parse, including numbers beyond the int range, does nothing and
            // shows no message.
            if (CheckIfunitAgeIsNum(txtNumberVinChars.Text) == true)
            {
                // Accepted counts are 0 to 3999. Zero clears the grid and stores an empty mask.
                if (Convert.ToInt32(txtNumberVinChars.Text) >= 4000)
                {
                    DXMessageBox.Show("You cannot enter a number equal to or higher then 4000");
                    txtNumberVinChars.Text = "";
                    txtNumberVinChars.Focus();
                }
                else if (Convert.ToInt32(txtNumberVinChars.Text) < 0)
                {
                    DXMessageBox.Show("You cannot enter a number less then 0");
                    txtNumberVinChars.Text = "";
                    txtNumberVinChars.Focus();
                }
                else
                {

                    Int32.TryParse(txtNumberVinChars.Text, out int Answer);
                    ClearGridVinPattern();
                    CreateVinPattern(Answer);

                }
            }
        }

        public void btnClearVinChars(object sender, RoutedEventArgs e)
        {
            // Sets the count back to 17 and reuses the set handler, which overwrites the stored
            // mask with all "?" characters.
            txtNumberVinChars.Text = "17";
            btnSetVinChars(sender, e);
        }

        public void ClearGridVinPattern()
        {
            if (TheViewModel != null)
            {


                // The grid is cleared only when a car model is selected. CreateVinPattern checks
                // the same condition, so with no model both leave the grid untouched.
                if (TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel != null)
                {
                    GridVinPattern.Children.Clear();
                    GridVinPattern.ColumnDefinitions.Clear();
                }
            }
        }

        /// <summary>
        /// Adds one auto-width column per character and records the mask on the selected car model
        /// only after the loop. The stored mask is built from "?" alone, whatever the text boxes
        /// show.
        /// </summary>
        public void CreateVinPattern(int num)
        {
            if (TheViewModel != null)
            {
                if (TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel != null)
                {
                    int position = 1;
                    string vin = "";
                    for (int i = 0; i < num; i++)
                    {

                        // The mask is one "?" per character, each followed by "-". For example, 3
                        // characters give "?-?-?-".
                        vin += "?-";
                        ColumnDefinition gridC = new ColumnDefinition();
                        gridC.Width = new GridLength(1, GridUnitType.Auto);
                        GridVinPattern.ColumnDefinitions.Add(gridC);
                        // Labels are 1-based, so column 0 shows "1".
                        StackPanel sp = AddNewVinStack(position);
                        GridVinPattern.Children.Add(sp);
                        GridVinPattern.HorizontalAlignment = HorizontalAlignment.Center;
                        Grid.SetColumn(sp, i);
                        position++;
                    }

                    TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.VinMask = vin;
                }
            }
        }

        public StackPanel AddNewVinStack(int num)
        {
            StackPanel sp = new StackPanel();
            sp.Height = 100;
            sp.MinWidth = 40;
            sp.Margin = new Thickness(5);
            //set the label
            Label label = new Label();
            label.Content = num.ToString();
            label.HorizontalAlignment = HorizontalAlignment.Center;
            label.FontSize = 10;
            label.Height = 35;
            //set the textbox
            TextBox textbox = new TextBox();
            // Each box starts as "?", which matches the placeholder written into the mask.
            textbox.Text = "?";
            textbox.Height = 65;
            textbox.MinWidth = 40;
            textbox.HorizontalAlignment = HorizontalAlignment.Center;
            textbox.HorizontalContentAlignment = HorizontalAlignment.Center;
            textbox.VerticalContentAlignment = VerticalAlignment.Center;
            textbox.FontSize = 12;
            textbox.KeyDown += new KeyEventHandler(vinkeydown);
            textbox.LostFocus += new RoutedEventHandler(vintxtleave);
            textbox.GotFocus += new RoutedEventHandler(vintxtentered);
            //add to the stack panel
            sp.Children.Add(label);
            sp.Children.Add(textbox);

            return sp;
        }

        /// <summary>
        /// Builds the same layout as CreateVinPattern, but the box texts come from the given mask
        /// and the stored VinMask is not written.
        /// </summary>
        public void CreateExistingVinPattern(int num, string vin)
        {
            if (TheViewModel != null)
            {
                if (TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel != null)
                {
                    int position = 1;
                    for (int i = 0; i < num; i++)
                    {
                        ColumnDefinition gridC = new ColumnDefinition();
                        gridC.Width = new GridLength(1, GridUnitType.Auto);
                        GridVinPattern.ColumnDefinitions.Add(gridC);
                        StackPanel sp = AddExistingVinStack(position, vin);
                        GridVinPattern.Children.Add(sp);
                        GridVinPattern.HorizontalAlignment = HorizontalAlignment.Center;
                        Grid.SetColumn(sp, i);
                        position++;
                    }
                }
            }
        }

        public StackPanel AddExistingVinStack(int num, string vin)
        {
            StackPanel sp = new StackPanel();
            sp.Height = 100;
            sp.MinWidth = 40;
            sp.Margin = new Thickness(5);
            //set the label
            Label label = new Label();
            label.Content = num.ToString();
            label.HorizontalAlignment = HorizontalAlignment.Center;
            label.FontSize = 10;
            label.Height = 35;
            //set the textbox
            string[] Array = vin.Split(new[] { '-' });
            // Position num is 1-based, so piece num - 1 is used. In the example above, position 2
            // shows "?". A num larger than the piece count throws IndexOutOfRangeException.
            string AddThis = Array[num - 1];

            TextBox textbox = new TextBox();
            textbox.Text = AddThis;
            textbox.Height = 65;
            textbox.MinWidth = 40;
            textbox.HorizontalAlignment = HorizontalAlignment.Center;
            textbox.HorizontalContentAlignment = HorizontalAlignment.Center;
            textbox.VerticalContentAlignment = VerticalAlignment.Center;
            textbox.FontSize = 12;
            textbox.KeyDown += new KeyEventHandler(vinkeydown);
            textbox.LostFocus += new RoutedEventHandler(vintxtleave);
            textbox.GotFocus += new RoutedEventHandler(vintxtentered);
            //add to the stack panel
            sp.Children.Add(label);
            sp.Children.Add(textbox);

            return sp;
        }



        #endregion

        #region Tolerance Stuff 

        public void btnSetCarAge(object sender, RoutedEventArgs e)
        {
            if (CheckIfunitAgeIsNum(txtUniAge.Text) == true)
            {
                int Answer;
                string toparse = txtUniAge.Text;
                Int32.TryParse(toparse, out Answer);
                // Zero or negative counts are replaced by 1, and the box is updated to match.
                if (Answer <= 0)
                {
                    DXMessageBox.Show("There needs to be atleast 1 age, setting it to 1 age now");
                    Answer = 1;
                    txtUniAge.Text = "1";
                }

                // Each door list and window list is resized to Answer rows. For 3 ages, a list
                // with 5 rows loses its last two, and a list with 1 row gains two rows.
                CheckDoorSetsVsNewAge(Answer, TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.LFDoorSet);
                CheckDoorSetsVsNewAge(Answer, TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.RFDoorSet);
                CheckDoorSetsVsNewAge(Answer, TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.LRDoorSet);
                CheckDoorSetsVsNewAge(Answer, TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.RRDoorSet);
                CheckDoorSetsVsNewAge(Answer, TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.HoodSet);
                CheckDoorSetsVsNewAge(Answer, TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.TrunkSet);
                CheckDoorSetsVsNewAge(Answer, TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.LFWindowSet);
                CheckDoorSetsVsNewAge(Answer, TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.LRWindowSet);
                CheckDoorSetsVsNewAge(Answer, TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.RFWindowSet);
                CheckDoorSetsVsNewAge(Answer, TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.RRWindowSet);
                CheckDoorSetsVsNewAge(Answer, TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.HoodWindowSet);
                CheckDoorSetsVsNewAge(Answer, TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.TrunkWindowSet);

                // Only the door grids are rebuilt afterwards. The window lists are resized but not
                // repopulated here.
                ClearAndReFillDoorSets();
            }
            else
            {
                txtUniAge.SelectionStart = 0;
                txtUniAge.SelectionLength = txtUniAge.Text.Length;
                DXMessageBox.Show("Age entered must be a number");
            }
        }

        public bool CheckIfunitAgeIsNum(string input = "")
        {
            // int.TryParse with default styles accepts surrounding spaces and a leading sign, so "
            // -5 " counts as a number. The empty default returns false.
            if (int.TryParse(input, out int Answer))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Existing rows are kept in order. Growing appends sets whose age and four limits are all
        /// "0", and shrinking removes rows from the end.
        /// </summary>
        public void CheckDoorSetsVsNewAge(int newage, List<NewToleranceSet> DoorSet)
        {
            if (newage > DoorSet.Count())
            {
                var difference = newage - DoorSet.Count();
                for (int i = 0; i < difference; i++)
                {
                    DoorSet.Add(new NewToleranceSet("0", "0", "0", "0", "0"));
                }

            }
            else if (newage == DoorSet.Count())
            {
                return;
            }
            else
            {
                var difference = DoorSet.Count() - newage;
                for (int i = 0; i < difference; i++)
                {
                    DoorSet.RemoveAt((DoorSet.Count() - 1));
                }
            }
        }

        public void CheckDoorSetsVsNewAge(int newage, ObservableCollection<WindowTolHolderVM> WindowSet)
        {
            if (newage > WindowSet.Count())
            {
                var difference = newage - WindowSet.Count();
                // New rows continue the 1-based age numbering. Going from 2 rows to 4, i takes the
                // values 2 and 3, which adds rows labelled "3" and "4".
                for (int i = newage - difference; i < newage; i++)
                {
                    int x = i + 1;
                    WindowSet.Add(new WindowTolHolderVM(new WindowTolHolder(x.ToString())));
                }

            }
            else if (newage == WindowSet.Count())
            {
                return;
            }
            else
            {
                var difference = WindowSet.Count() - newage;
                for (int i = 0; i < difference; i++)
                {
                    WindowSet.RemoveAt((WindowSet.Count() - 1));
                }
            }
        }

        public void ClearAndReFillDoorSets()
        {
            if (TheViewModel!=null)
            {
                // The tolerance display is cleared even when no car model is selected. In that
                // case nothing is populated again.
                ClearAllTols();
                if (TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel != null)
                {
                    var lf = TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.LFDoorSet;
                    var rf = TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.RFDoorSet;
                    var lr = TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.LRDoorSet;
                    var rr = TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.RRDoorSet;
                    var hood = TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.HoodSet;
                    var trunk = TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.TrunkSet;
                    // Each door list is passed with its two-letter code: LF, RF, LR, RR, HD (hood)
                    // and TK (trunk).
                    PopulateDoor("LF", lf);
                    PopulateDoor("RF", rf);
                    PopulateDoor("LR", lr);
                    PopulateDoor("RR", rr);
                    PopulateDoor("HD", hood);
                    PopulateDoor("TK", trunk);
                }
            }
        }
        #endregion
        #region Dynamic Tol Buttons
        private void Addtable_Click(object sender, RoutedEventArgs e)
        {
            // The button Name holds a prefix, then the row number digits, then the grid name. For
            // "Add2LF", num is "2", gridName ends up "LF" and newnum is 3.
            var buttonName = ((Button)sender).Name;
            var num = Regex.Match(buttonName, @"\d+").Value;
            // This first guess skips only one digit. The match branch below recomputes it so that
            // multi-digit numbers such as "Add12LF" also yield "LF".
            var gridName = buttonName.Substring(buttonName.IndexOfAny("0123456789".ToCharArray()) + 1);
            // If the name has no digits, num is empty and Convert.ToInt32 throws before the match
            // check below is reached.
            var newnum = Convert.ToInt32(num) + 1;
            Regex regex = new Regex(@"\d+");
            Match match = regex.Match(buttonName);
            int index = 0; // Default value if no match found

            // Check for the match and extract alphabetic characters
            if (match.Success)
            {
                index = match.Index;
                // The grid name starts right after the row number digits.
                gridName = buttonName.Substring(index + match.Length).Trim();  // Substring from the end of the numbers to cut out spaces
            }
            else
            {

            }
            Grid grid = null;
            // The first Grid under MainGrid whose name contains gridName is used. If none matches,
            // grid stays null and the next use throws.
            foreach (Grid child in FindVisualChildren<Grid>(MainGrid))
            {

                if (child.Name.Contains(gridName))
                {
                    grid = child;

                    break;
                }
            }
            //create a rowdefinition
            int preCount = grid.RowDefinitions.Count();
            // The new row gets star height, so it shares the leftover space equally with the other
            // star rows.
            RowDefinition gridR = new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) };
            grid.RowDefinitions.Add(gridR);
            int postCount = grid.RowDefinitions.Count();
            StackPanel sp = AddStackPanel(newnum, gridName);
            grid.Children.Add(sp);
            // Set the row position of the panel in the grid.
            Grid.SetRow(sp, newnum);
            // Only buttons whose names contain the new number as text stay visible. With newnum 3,
            // "Add3LF" stays visible, "Add2LF" is hidden, and "Add13LF" would also stay visible.
            // Hidden buttons still take up layout space.
            foreach (Button b in FindVisualChildren<Button>(grid))
            {
                if (!b.Name.Contains(newnum.ToString()))
                {
                    b.Visibility = Visibility.Hidden;
                }
            }

        }

        private void DeleteShift_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is changed unless the user confirms.
            if (DXMessageBox.Show("Are you sure you want to delete this Age/Tolerance?", "Delete?", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                // The name is parsed the same way as in Addtable_Click. For "Del3LF", the row
                // number is 3 and the grid name is "LF".
                var buttonName = ((Button)sender).Name;
                var num = Regex.Match(buttonName, @"\d+").Value;
                var gridName = buttonName.Substring(buttonName.IndexOfAny("0123456789".ToCharArray()) + 1);
                var num2 = Convert.ToInt32(num);
                Regex regex = new Regex(@"\d+");
                Match match = regex.Match(buttonName);
                int index = 0; // Default value if no match found

                // Check for the match and extract alphabetic characters
                if (match.Success)
                {
                    index = match.Index;
                    gridName = buttonName.Substring(index + match.Length).Trim();  // Substring from the end of the numbers to cut out spaces
                }
                else
                {

                }
                var num3 = Convert.ToInt32(num);
                var delnum = Convert.ToInt32(num3 - 1);

                Grid grid = null;
                foreach (Grid child in FindVisualChildren<Grid>(MainGrid))
                {

                    if (child.Name.Contains(gridName))
                    {
                        grid = child;

                        break;
                    }
                }

                // Children are indexed by insertion order and not by row, so this relies on the
                // row's panel being child number num3. Either RemoveAt throws if that index does
                // not exist.
                grid.Children.RemoveAt(num3);
                grid.RowDefinitions.RemoveAt(num3);
                // After deletion, the controls of the row above become the active ones. For
                // "Del3LF", buttons whose names contain "2" are shown and all others are hidden.
                num2 -= 1;
                foreach (Button b in FindVisualChildren<Button>(grid))
                {
                    if (!b.Name.Contains(num2.ToString()))
                    {
                        b.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        b.Visibility = Visibility.Visible;
                    }

                }
            }

        }
        #endregion


    }
}
