/*
 * Connects the window's controls to the view model for tolerance locations, car images, report
 * visual settings and shift rows. Most handlers take a two-letter location code from a control's
 * name (its first or last two characters) or an image key from its Tag, and pass it to
 * TheViewModel or its TolManager, which hold the data. Copying tolerances between locations saves
 * the current values, clears the target location, copies, and then rebuilds the tolerance fields.
 * The chart text-box checks put a fallback value back into a box whose input is rejected. Shift
 * rows are built in code and added to ShiftDataGrid one grid row at a time.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Collections.Generic;
using System.Text.RegularExpressions;


using DevExpress.Xpf.Core;
using RendaBex.Core;
using RendaBex.Core.Tolerance;
using RendaBex.Core.Interface;
using RendaBex.Core.Interface.PLSControls;

using System.Windows.Shell;
using RendaBex.ViewModel;
using RendaBex.Views;
using DevExpress.Xpf.Grid;

namespace RendaBex
{
    /// <summary>
    /// The MainWizardWindow is the 'main' class and houses most of the code that connects to the main window.
    /// This window houses the tolerances tab, the report visual options tab, and the application visual options tab
    /// </summary>
    public partial class MainWizardWindow : DXWindow
    {
        /// <summary>
        /// Set just before CopyFrom_SelectionChanged clears its combo box, so the SelectionChanged
        /// event raised by that clearing is skipped; the skipped run sets it back to false.
        /// </summary>
        private bool resetting;

        /// <summary>
        /// Points to the text box whose last edit checkadditional_LostFocus rejected and put back,
        /// and is set to null once an edit is accepted.
        /// </summary>
        private TextBox lostfocustxtbox;

        /// <summary>
        /// Reads the tabs' Visibility properties rather than e.NewValue, and does nothing when
        /// NoDoorTab becomes Hidden instead of Collapsed.
        /// </summary>
        void NoDoorTab_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (NoDoorTab.Visibility == Visibility.Visible)
            {
                ToleranceTabs.SelectedItem = NoDoorTab;
            }
            // Every visible door tab in turn overwrites the selection, so the last visible one in
            // the order LF, LR, RF, RR, HD, TK wins. For example, with LF and RF visible, RF is
            // selected.
            if (NoDoorTab.Visibility == Visibility.Collapsed)
            {
                if (LFDoorTab.Visibility == Visibility.Visible)
                {
                    ToleranceTabs.SelectedItem = LFDoorTab;
                }
                if (LRDoorTab.Visibility == Visibility.Visible)
                {
                    ToleranceTabs.SelectedItem = LRDoorTab;
                }
                if (RFDoorTab.Visibility == Visibility.Visible)
                {
                    ToleranceTabs.SelectedItem = RFDoorTab;
                }
                if (RRDoorTab.Visibility == Visibility.Visible)
                {
                    ToleranceTabs.SelectedItem = RRDoorTab;
                }
                if (HDDoorTab.Visibility == Visibility.Visible)
                {
                    ToleranceTabs.SelectedItem = HDDoorTab;
                }
                if (TKDoorTab.Visibility == Visibility.Visible)
                {
                    ToleranceTabs.SelectedItem = TKDoorTab;
                }
            }
        }

        #region DoorImageButtonClicks

        /// <summary>
        /// A button whose name starts with "LF" sends "LF" to the view model. A name shorter than
        /// two characters makes Substring throw.
        /// </summary>
        private void btnSetDoorImage(object sender, RoutedEventArgs e)
        {
            Button button = (Button)sender;
            string SenderName = button.Name.ToString();
            string SenderPrefix = SenderName.Substring(0, 2);
            string FileName = "";

            // The filter allows JPEG and PNG extensions only, and the dialog's own title and
            // filter are its only settings.
            System.Windows.Forms.OpenFileDialog fileDialog = new System.Windows.Forms.OpenFileDialog();

            fileDialog.Title = "Select Image To Set For Car";

            fileDialog.Filter = "Image files (*.jpg, *.jpeg, *.jpe, *.jfif, *.png) | *.jpg; *.jpeg; *.jpe; *.jfif; *.png";
            System.Windows.Forms.DialogResult dr = fileDialog.ShowDialog();

            if (dr == System.Windows.Forms.DialogResult.OK)
            {
                FileName = fileDialog.FileName;
            }

            // A cancelled dialog does not call the view model, since an empty file name blanks the
            // door image.
            if (dr == System.Windows.Forms.DialogResult.OK)
                TheViewModel.ParseDoorImage(SenderPrefix, FileName);
        }

        /// <summary>
        /// The literal "Default" goes to ParseDoorImage in place of a file path for the location
        /// taken from the button's name.
        /// </summary>
        private void btnSetDoorImageDefault(object sender, RoutedEventArgs e)
        {
            Button button = (Button)sender;
            string SenderName = button.Name.ToString();
            string SenderPrefix = SenderName.Substring(0, 2);
            TheViewModel.ParseDoorImage(SenderPrefix, "Default");
        }

        /// <summary>
        /// Unlike the door buttons, this one keys the image by the button's Tag, so a button
        /// without a Tag throws at ToString.
        /// </summary>
        private void btnSetWindowImage(object sender, RoutedEventArgs e)
        {
            Button button = (Button)sender;
            string SenderName = button.Tag.ToString();
            string FileName = "";

            System.Windows.Forms.OpenFileDialog fileDialog = new System.Windows.Forms.OpenFileDialog();

            fileDialog.Title = "Select Image To Set For Car";

            fileDialog.Filter = "Image files (*.jpg, *.jpeg, *.jpe, *.jfif, *.png) | *.jpg; *.jpeg; *.jpe; *.jfif; *.png";
            System.Windows.Forms.DialogResult dr = fileDialog.ShowDialog();

            if (dr == System.Windows.Forms.DialogResult.OK)
            {
                FileName = fileDialog.FileName;
            }

            // A cancelled dialog does not call the view model, since an empty file name asks for
            // the default window image.
            if (dr == System.Windows.Forms.DialogResult.OK)
                TheViewModel.ParseWindowImage(SenderName, FileName);
        }

        private void btnSetWindowImageDefault(object sender, RoutedEventArgs e)
        {
            Button button = (Button)sender;
            string SenderName = button.Tag.ToString();
            // Here an empty string asks for the default window image.
            TheViewModel.ParseWindowImage(SenderName, "");
        }

        #endregion DoorImageButtonClicks



        /// <summary>
        /// Takes the location from the last two characters of the button's name, so a name ending
        /// in "RR" links every door to "RR". Choosing No leaves all data as it was.
        /// </summary>
        private void LinkDoor_Click(object sender, RoutedEventArgs e)
        {

            Button checkedbutton = (Button)sender;
            string input = checkedbutton.Name;
            string LocPrefix = input.Substring(input.Length - 2, 2);

            var answer = DXMessageBox.Show("This Will override all previous data with data of this door \r Would you like to continue?", "Warning", MessageBoxButton.YesNo);

            if (answer == MessageBoxResult.Yes)
            {
                TheViewModel.TolManager.LinkAllDoorsToLoc(LocPrefix);
            }
            else
            {
                return;
            }
        }

        /// <summary>
        /// Copies tolerance data from selected location to tab clicked location.
        /// </summary>
        private void CopyFrom_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the box at the end raises this event again with no selected item. The flag
            // makes that second run return at once, where SelectedItem.ToString() would otherwise
            // throw.
            if (resetting)
            {
                resetting = false;
            }
            else
            {
                ComboBox checkedbox = (ComboBox)sender;
                // The target location is the last two characters of the combo box's name, and the
                // source is the chosen item's text.
                string toloc = checkedbox.Name.Substring(checkedbox.Name.Length - 2, 2);
                string tolocName = "";
                string usrselection = checkedbox.SelectedItem.ToString();

                // Upper-cases the code, so "lf" and "LF" both give "Left Front".
                switch (toloc.ToUpper())
                {
                    case "LF":
                        tolocName = "Left Front";
                        break;
                    case "RF":
                        tolocName = "Right Front";
                        break;
                    case "LR":
                        tolocName = "Left Rear";
                        break;
                    case "RR":
                        tolocName = "Right Rear";
                        break;
                    case "TK":
                        tolocName = "Trunk";
                        break;
                    case "HD":
                        tolocName = "Hood";
                        break;
                }

                // If the code matches none of the cases, tolocName stays empty and the prompt shows
                // a blank location name.
                MessageBoxResult usrresult = DXMessageBox.Show("Would you like to overwrite data from " + tolocName + " with data from " + usrselection + "? ", "Copy Data?", MessageBoxButton.YesNo);

                if (usrresult == MessageBoxResult.Yes)
                {
                    //just in case the Old system database doesnt update.

                    List<ToleranceSet> tempUTList = TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.UTSetList;
                    List<NewToleranceSet> tempLeftFList = TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.LFDoorSet;
                    // Current values are saved before the target is cleared, so that CopyToFrom
                    // works from the saved model and not from values still only in the fields.
                    SaveValues();

                    List<ToleranceSet> tempUTListNew = TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.UTSetList;
                    List<NewToleranceSet> tempLeftFListNew = TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.LFDoorSet;
                    // The target's list is emptied before copying. If CopyToFrom then returns
                    // false, the target stays empty and only the error message is shown.
                    ClearToLocData(toloc);
                    if (TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.CopyToFrom(toloc, usrselection))
                    {
                        // After a successful copy, listeners are told, then every tolerance field
                        // is cleared and filled again from the model in that order, so no old
                        // field values remain.
                        TheViewModel?.FireTolChanged();
                        ClearAllTols();
                        PopulateExistingTolerances();
                    }
                    else
                    {
                        DXMessageBox.Show("Something went wrong copying over tolerances");
                    }
                }


                // Runs whether or not the user agreed, so the box always goes back to showing no
                // selection and can fire again for the same choice.
                resetting = true;
                checkedbox.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// For a given loc, clear its locs tolerances
        /// </summary>
        /// <param name="currentloc">location to clear</param>
        public void ClearToLocData(string currentloc)
        {
            // Codes are compared upper-cased; a code that is not one of the six leaves every set
            // untouched.
            switch (currentloc.ToUpper())
            {
                case "LF":
                    TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.LFDoorSet.Clear();
                    break;
                case "RF":
                    TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.RFDoorSet.Clear();
                    break;
                case "LR":
                    TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.LRDoorSet.Clear();
                    break;
                case "RR":
                    TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.RRDoorSet.Clear();
                    break;
                case "TK":
                    TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.TrunkSet.Clear();
                    break;
                case "HD":
                    TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.HoodSet.Clear();
                    break;
            }
        }

        /// <summary>
        /// whenever a location is unchecked within the tolerance tab, this function checks and moves the user to another checked location.
        /// If there are no checked locations remaining, leaves user at current location
        /// </summary>
        public void location_Unchecked(object sender, RoutedEventArgs e)
        {
            // The location code is the first two characters of the check box name, passed as they
            // are with no upper-casing.
            CheckBox checkedbox = (CheckBox)sender;
            string locname = checkedbox.Name;
            locname = locname.Substring(0, 2);

            RemoveFocusFromLocationTab(locname);
        }

        /// <summary>
        /// Compares the code case-sensitively, unlike ClearToLocData, and moves the selection only
        /// when the tab for that code is the one selected. Unchecking a location whose tab is not
        /// shown changes nothing.
        /// </summary>
        public void RemoveFocusFromLocationTab(string loc)
        {
            bool bUnselectTab = false;

            switch (loc)
            {
                case "LF":
                    if (ToleranceTabs.SelectedTabItem == LFDoorTab)
                        bUnselectTab = true;
                    break;
                case "RF":
                    if (ToleranceTabs.SelectedTabItem == RFDoorTab)
                        bUnselectTab = true;
                    break;
                case "LR":
                    if (ToleranceTabs.SelectedTabItem == LRDoorTab)
                        bUnselectTab = true;
                    break;
                case "RR":
                    if (ToleranceTabs.SelectedTabItem == RRDoorTab)
                        bUnselectTab = true;
                    break;
                case "TK":
                    if (ToleranceTabs.SelectedTabItem == TKDoorTab)
                        bUnselectTab = true;
                    break;
                case "HD":
                    if (ToleranceTabs.SelectedTabItem == HDDoorTab)
                        bUnselectTab = true;
                    break;
                default:
                    break;
            }
            if (bUnselectTab)
                SelectFirstTabLocationExcept(ToleranceTabs.SelectedTabItem);
        }

        /// <summary>
        /// Focuses the user to the first visible location found.
        /// </summary>
        public void SelectFirstTabLocationExcept(DXTabItem loc)
        {
            // Walks the tabs in their order in ToleranceTabs and stops at the first visible one
            // other than loc. IsVisible is the actual on-screen state, not just the Visibility
            // property. If none qualifies, the selection stays where it is. Each item is cast to
            // DXTabItem, so any other item type throws.
            foreach (DXTabItem tab in ToleranceTabs.Items)
            {
                if (tab != loc)
                {
                    if (tab.IsVisible)
                    {
                        this.ToleranceTabs.SelectedTabItem = tab;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// For each list that exists, selects the first control marked IsUsed, falling back to
        /// index 0. For example, with [A unused, B used, C used] the list selects index 1.
        /// </summary>
        private void SelectFirstUsedIndexOfLists()
        {
            if (LSBAvailable != null)
            {
                int selectedIndex = 0;
                PlsControls selectMe = TheViewModel.IntManager.AvailableControls.Where(x => x.IsUsed).FirstOrDefault();
                if (selectMe != null)
                {
                    selectedIndex = TheViewModel.IntManager.AvailableControls.IndexOf(selectMe);
                }
                LSBAvailable.SelectedIndex = selectedIndex;
            }

            if (LSBAvailablechart != null)
            {
                int selectedIndex2 = 0;
                PlsControls selectMe2 = TheViewModel.IntManager.AvailableGraphsControls.Where(x => x.IsUsed).FirstOrDefault();
                if (selectMe2 != null)
                {
                    selectedIndex2 = TheViewModel.IntManager.AvailableGraphsControls.IndexOf(selectMe2);
                }
                LSBAvailablechart.SelectedIndex = selectedIndex2;
            }
        }

        #region Classes


        private void btnLaunchPLS_Click(object sender, RoutedEventArgs e)
        {
            TheViewModel.LaunchPLS();
        }

        /// <summary>
        /// Saves through IntManager and reports the outcome only on the console, with no message to
        /// the user; the button below does the same.
        /// </summary>
        private void btnUpdatePLSUI_Click(object sender, RoutedEventArgs e)
        {
            bool saved = TheViewModel.IntManager.SaveAllFiles();

            if (saved == true)
            {
                Console.WriteLine("Visual Settings Saved");
            }
            else
            {
                Console.WriteLine("Problem Saving Files");
            }
        }

        private void btnJustSaveVisualSettings_Click(object sender, RoutedEventArgs e)
        {
            bool saved = TheViewModel.IntManager.SaveAllFiles();
            if (saved == true)
            {
                Console.WriteLine("Visual Settings Saved");
            }
            else
            {
                Console.WriteLine("Problem Saving Files");
            }
        }

        /// <summary>
        /// allows user to import a visual setting file from explorer. Uses file explorer to do so
        /// </summary>
        private void btnImportVSFile_Click(object sender, RoutedEventArgs e)
        {
            string FileName = "";

            System.Windows.Forms.OpenFileDialog fileDialog = new System.Windows.Forms.OpenFileDialog();

            fileDialog.Title = "Select Visual Setting File To Import";

            // The filter matches only files named exactly VisualSettings.Data.
            fileDialog.Filter = "Data Files (VisualSettings.Data)| VisualSettings.Data;";

            System.Windows.Forms.DialogResult dr = fileDialog.ShowDialog();

            if (dr == System.Windows.Forms.DialogResult.OK)
            {
                FileName = fileDialog.FileName;

                // On success or failure the main tab control goes back to its first tab, and the
                // outcome is shown in the profiles tab's popup in PositiveColor or ErrorColor.
                bool ImportSuccess = TheViewModel.ProfMan.ImportVisualSettingsFile(FileName);

                if (ImportSuccess == true)
                {
                    MainTabControl.SelectedIndex = 0;
                    this.profilesTab.SetPopup(PositiveColor, "Successfully imported visual settings file");
                }
                else
                {
                    MainTabControl.SelectedIndex = 0;
                    this.profilesTab.SetPopup(ErrorColor, "Could not import selected visual settings file");
                }
            }
        }


        private void lsbItem_Selected(object sender, SelectionChangedEventArgs e)
        {
            // When the selection is cleared, SelectedItem is null and there is nothing to check.
            if (LSBAvailable.SelectedItem == null)
                return;
            String targetText = LSBAvailable.SelectedItem.ToString();
            // Each StackPanel in the list's visual tree must hold a Label at child 1 and a
            // CheckBox at child 0, or the casts throw. Every panel whose label text equals the
            // selected item's text gets its box checked.
            foreach (StackPanel child in FindVisualChildren<StackPanel>(LSBAvailable))
            {
                Label LSBLabel = (Label)VisualTreeHelper.GetChild(child, 1);
                if (LSBLabel.Content.ToString() == targetText)
                {
                    CheckBox LSBCheck = (CheckBox)VisualTreeHelper.GetChild(child, 0);
                    LSBCheck.IsChecked = true;
                }
            }
        }

        private void RemoveFromUsed_checked(object sender, RoutedEventArgs e)
        {
            // The control comes from the check box's DataContext, and after removal IntManager's
            // dynamic check is raised again.
            CheckBox cb = sender as CheckBox;
            PlsControls checkedcontrol = cb.DataContext as PlsControls;
            TheViewModel.IntManager.RemoveFromUsed(checkedcontrol);
            TheViewModel.IntManager.FireDynamicCheck();
        }

        private void ModuleCheckedGetFocus_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            PlsControls checkedcontrol = cb.DataContext as PlsControls;
            // Setting SelectedItem makes the checked control the selected entry of LSBAvailable
            // before the dynamic check runs.
            LSBAvailable.SelectedItem = checkedcontrol;
            TheViewModel.IntManager.FireDynamicCheck();
        }

        private void RemoveFromUsedGraphs_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            PlsControls checkedcontrol = cb.DataContext as PlsControls;
            // Unlike the non-graph handler, this one raises no dynamic check afterwards.
            TheViewModel.IntManager.RemovedFromUsedGraphs(checkedcontrol);
        }

        private void ModuleCheckedGetFocusGraphs_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            PlsControls checkedcontrol = cb.DataContext as PlsControls;
            LSBAvailablechart.SelectedItem = checkedcontrol;
        }

        private void checkadditional_HasFocus(object sender, RoutedEventArgs e)
        {
            // Stores the text as it was on focus in textOnFocus, so that checkadditional_LostFocus
            // can put it back if the edit is rejected.
            TextBox checkme = sender as TextBox;
            textOnFocus = checkme.Text;
        }

        private void checkadditional_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox checkme = sender as TextBox;
            string input = checkme.Text;
            // An empty box and a box holding any entry of profilesTab.illegalCharList are both
            // reverted to the text saved on focus. An accepted edit becomes the new fallback.
            if (string.IsNullOrEmpty(input))
            {
                lostfocustxtbox = checkme;
                checkme.Text = textOnFocus;
                DXMessageBox.Show("Cannot leave this field empty");
            }
            else if (profilesTab.illegalCharList.Any(input.Contains))
            {
                lostfocustxtbox = checkme;
                checkme.Text = textOnFocus;
                DXMessageBox.Show("You cannot use \\/:*?<>| in your text");
            }
            else
            {
                lostfocustxtbox = null;
                textOnFocus = checkme.Text;
            }

        }

        /// <summary>
        /// Return values of the checks are ignored; each check has already shown its message and
        /// reset its box. CheckSamples checks all three sample boxes, not only the histogram one.
        /// </summary>
        private void HistoCheck(object sender, RoutedEventArgs e)
        {
            CheckSamples();
            CheckBars();
            CheckInterval();
        }

        private void GlobalCheck(object sender, RoutedEventArgs e)
        {
            CheckSamples();
        }

        private void TrendCheck(object sender, RoutedEventArgs e)
        {
            CheckSamples();
            CheckScope();
            CheckDownSample();
        }
        /// <summary>
        /// Checks the histogram, global pie and trend sample boxes in that order and returns false
        /// at the first failure, leaving later boxes unchecked. An empty box is filled quietly and
        /// checking goes on. For example, "abc" in the first box shows a message, sets "100" and
        /// stops; "-5" does the same through the range branch.
        /// </summary>
        private bool CheckSamples()
        {
            int value = 0;

            if (!int.TryParse(txtsamples1.Text, out value))
            {
                // int.TryParse fails on "", so an empty box reaches this branch. An empty
                // histogram samples box also resets bars to "4" and interval to "2"; a box holding
                // only spaces is treated as not a number.
                if (txtsamples1.Text == "")
                {
                    txtsamples1.Text = "100";
                    txtbars.Text = "4";
                    txtinterval.Text = "2";
                }
                else
                {
                    DXMessageBox.Show("Histogram samples must be a number");
                    txtsamples1.Text = "100";
                    return false;
                }
            }
            else
            {
                if (value <= 0)
                {
                    DXMessageBox.Show("Histogram samples must be higher then 0");
                    txtsamples1.Text = "100";
                    return false;
                }
            }

            value = 0;

            if (!int.TryParse(txtsamples2.Text, out value))
            {
                if (txtsamples2.Text == "")
                {
                    txtsamples2.Text = "100";
                }
                else
                {
                    DXMessageBox.Show("GlobalPie samples must be a number");
                    txtsamples2.Text = "100";
                    return false;
                }
            }
            else
            {
                if (value <= 0)
                {
                    DXMessageBox.Show("GrobalPie samples must be higher then 0");
                    txtsamples2.Text = "100";
                    return false;
                }
            }

            value = 0;

            if (!int.TryParse(txtsamples3.Text, out value))
            {
                // An empty trend samples box also sets the scope box to "10", while CheckScope
                // itself fills an empty scope box with "100".
                if (txtsamples3.Text == "")
                {
                    txtsamples3.Text = "50";
                    txtscope3.Text = "10";
                }
                else
                {
                    DXMessageBox.Show("Trend samples must be a number");
                    txtsamples3.Text = "50";
                    return false;
                }
            }
            else
            {

                if (value <= 0)
                {
                    DXMessageBox.Show("Trend samples must be higher then 0");
                    txtsamples3.Text = "50";
                    return false;
                }
            }

            return true;



        }


        /// <summary>
        /// An empty box becomes "4". Non-numeric text clears the box and returns false, so the next
        /// check fills in "4". A value of 0 or less is reset to "4" and still returns true.
        /// </summary>
        private bool CheckBars()
        {
            int value = 0;

            if (!int.TryParse(txtbars.Text, out value))
            {
                if (txtbars.Text == "")
                {
                    txtbars.Text = "4";
                }
                else
                {
                    DXMessageBox.Show("Histogram samples must be a number");
                    txtbars.Text = "";
                    return false;
                }
            }
            else
            {
                if (value <= 0)
                {
                    DXMessageBox.Show("Histogram Bars must be greater than 0");
                    txtbars.Text = "4";
                }
            }
            return true;
        }
        private bool CheckInterval()
        {
            double value = 0;
            try
            {
                if (System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.NumberDecimalSeparator == ",")
                {
                    txtinterval.Text = txtinterval.Text.Replace('.', ',');
                }
                value = Convert.ToDouble(txtinterval.Text);
                if (value <= 0)
                {
                    DXMessageBox.Show("Histogram interval must be greater then 0");
                    txtinterval.Text = "";
                    return false;
                }

                return true;
            }
            catch
            {
                DXMessageBox.Show("Histogram interval must be a number");
                txtinterval.Text = "";
                return false;
            }
        }

        /// <summary>
        /// An empty box becomes "100" and returns true. Non-numeric text becomes "100" and returns
        /// false. A value of 0 or less also becomes "100" but returns true.
        /// </summary>
        private bool CheckScope()
        {
            int value = 0;

            if (!int.TryParse(txtscope3.Text, out value))
            {
                if (txtscope3.Text == "")
                {
                    txtscope3.Text = "100";
                }
                else
                {
                    DXMessageBox.Show("Scope must be a number");
                    txtscope3.Text = "100";
                    return false;
                }
            }
            else
            {
                if (value <= 0)
                {
                    DXMessageBox.Show("Scope must be higher then 0");
                    txtscope3.Text = "100";
                }
            }
            return true;
        }

        /// <summary>
        /// Zero is allowed here; only negative or non-numeric values are reset to "0" with a false
        /// result, and an empty box quietly becomes "0".
        /// </summary>
        private bool CheckDownSample()
        {
            int value = 0;

            if (!int.TryParse(txtdownsam.Text, out value))
            {
                if (txtdownsam.Text == "")
                {
                    txtdownsam.Text = "0";
                }
                else
                {
                    DXMessageBox.Show("DownSamples must be a number");
                    txtdownsam.Text = "0";
                    return false;
                }
            }
            else
            {
                if (value < 0)
                {
                    DXMessageBox.Show("DownSamples must not be lower then 0");
                    txtdownsam.Text = "0";
                    return false;
                }
            }
            return true;
        }
        #endregion


        #region Shift

        /// <summary>
        /// Clears the children along with the row and column definitions, so rows added later start
        /// again from row 0.
        /// </summary>
        private void ClearShift()
        {
            ShiftDataGrid.Children.Clear();
            ShiftDataGrid.RowDefinitions.Clear();
            ShiftDataGrid.ColumnDefinitions.Clear();
        }

        private void AddShift_Click(object sender, RoutedEventArgs e)
        {
            // A star-height row is added first, so the new panel's index is the row count minus
            // one. With one row already present, the new panel is "Shift1SP" in row 1.
            RowDefinition rd = new RowDefinition();
            rd.Height = new GridLength(1, GridUnitType.Star);
            ShiftDataGrid.RowDefinitions.Add(rd);

            StackPanel SP = AddStackPanel(ShiftDataGrid.RowDefinitions.Count - 1);
            ShiftDataGrid.Children.Add(SP);
            Grid.SetRow(SP, ShiftDataGrid.RowDefinitions.Count - 1);

            int GridShiftNum = ShiftDataGrid.RowDefinitions.Count;



            String input = ((Button)sender).Name;
            // The first run of digits in the sender's name, plus one, picks which buttons stay
            // visible; a name with no digits makes Convert.ToInt32("") throw. For example,
            // "Shift0AddBtn" gives 1.
            string SenderIndex = Regex.Match(input, @"\d+").Value;
            int ConvertedSenderIndex = Convert.ToInt32(SenderIndex) + 1;

            // Every button in the grid whose name contains that number is shown and all others are
            // hidden. Clicking Shift0AddBtn after adding row 1 leaves Shift1AddBtn and
            // Shift1DeleteBtn visible and hides the row-0 buttons.
            foreach (Button child in FindVisualChildren<Button>(ShiftDataGrid))
            {
                string shiftnum = ConvertedSenderIndex.ToString();
                if (!child.Name.Contains(shiftnum))
                {
                    child.Visibility = Visibility.Hidden;
                }
                else
                {
                    child.Visibility = Visibility.Visible;
                }
            }
        }


        private void RBNumOfDays_Checked(object sender, RoutedEventArgs e)
        {
            // Does nothing while TheViewModel or its ShiftManager is null. Choosing a number of
            // days turns the date-range option off and moves StartDate to now.
            if (TheViewModel != null) if (TheViewModel.ShiftManager != null)
                {
                    TheViewModel.ShiftManager.ShiftChartDateRangeOption = false;
                    TheViewModel.ShiftManager.StartDate = DateTime.Now;
                }
        }

        private void RBDateRange_Checked(object sender, RoutedEventArgs e)
        {
            // Choosing a date range turns the option on and empties the number-of-shifts box.
            if (TheViewModel != null) if (TheViewModel.ShiftManager != null)
                {
                    TheViewModel.ShiftManager.ShiftChartDateRangeOption = true;
                    txtNumOfShift.Text = "";
                }
        }

        /// <summary>
        /// Builds one shift row in which every named control carries ShiftNo. ShiftNo 2 gives
        /// Shift2SP, Shift2NameTB, Shift2FromCB, Shift2ToCB, Shift2AddBtn and Shift2DeleteBtn.
        /// AddShift_Click reads the digits in these names to choose which buttons to show.
        /// </summary>
        private StackPanel AddStackPanel(int ShiftNo)
        {
            StackPanel SP = new StackPanel();
            SP.Name = "Shift" + ShiftNo.ToString() + "SP";
            SP.Orientation = Orientation.Horizontal;
            SP.Margin = new Thickness(0, 4, 0, 0);

            List<String> Name = new List<string>
                        {
                            "AM",
                            "PM"
                        };


            TextBox Shift1 = new TextBox();
            Shift1.Name = "Shift" + ShiftNo.ToString() + "NameTB";
            Shift1.Text = "Shift";
            Shift1.Width = 90;
            Shift1.Height = 35;
            Shift1.FontSize = 18;
            Shift1.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
            Shift1.Padding = new Thickness(0);

            Label From = new Label();
            From.Margin = new Thickness(5, 5, 5, 5);
            Shift1.Height = 35;
            Shift1.FontSize = 18;
            From.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            From.Content = "From";

            ComboBox FromTime = new ComboBox();
            FromTime.Name = "Shift" + ShiftNo.ToString() + "FromCB";
            FromTime.Width = 120;
            FromTime.Height = 35;
            FromTime.FontSize = 18;
            FromTime.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
            FromTime.Padding = new Thickness(0);
            // Both combo boxes get ShiftTimeCB_Loaded for their Loaded event; From is set to index
            // 0 and To to index 1 here, before any items are added.
            FromTime.SelectedIndex = 0;
            FromTime.Loaded += ShiftTimeCB_Loaded;

            Label To = new Label();
            To.Margin = new Thickness(5, 5, 5, 5);
            Shift1.Height = 35;
            Shift1.FontSize = 18;
            To.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            To.Content = "To";


            ComboBox ToTime = new ComboBox();
            ToTime.Name = "Shift" + ShiftNo.ToString() + "ToCB";
            ToTime.Width = 120;
            ToTime.Height = 35;
            ToTime.FontSize = 18;
            ToTime.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;
            ToTime.Padding = new Thickness(0);
            ToTime.SelectedIndex = 1;
            ToTime.Loaded += ShiftTimeCB_Loaded;

            Button AddShiftTime = new Button();
            AddShiftTime.Name = "Shift" + ShiftNo.ToString() + "AddBtn";
            AddShiftTime.Margin = new Thickness(5, 5, 5, 5);
            AddShiftTime.Width = 35;
            AddShiftTime.Height = 35;
            AddShiftTime.FontSize = 18;
            AddShiftTime.Content = "+";
            // The "+" button is wired back to AddShift_Click, so each new row can add the next
            // one, and the "-" button to DeleteShift1_Click.
            AddShiftTime.Click += AddShift_Click;

            Button DeleteShift1 = new Button();
            DeleteShift1.Name = "Shift" + ShiftNo.ToString() + "DeleteBtn";
            DeleteShift1.Margin = new Thickness(5, 5, 5, 5);
            DeleteShift1.Width = 35;
            DeleteShift1.Height = 35;
            DeleteShift1.FontSize = 18;
            DeleteShift1.Content = "-";
            DeleteShift1.Click += DeleteShift1_Click;

            // Children are added left to right as name, "From", from-time, "To", to-time, "+" and
            // "-".
            SP.Children.Add(Shift1);
            SP.Children.Add(From);
            SP.Children.Add(FromTime);
            SP.Children.Add(To);
            SP.Children.Add(ToTime);
            SP.Children.Add(AddShiftTime);
            SP.Children.Add(DeleteShift1);
            return SP;
        }
        #endregion
    }
}
