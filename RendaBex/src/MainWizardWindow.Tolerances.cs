/*
 * Copies tolerance values between the selected car model of the selected workbook and the text-box
 * grids on the tolerance tabs, in both directions. PopulateExistingTolerances passes the model's
 * six sets to PopulateDoor, which builds one row per entry in each of four grids (UT, LT, UW, LW)
 * for a two-letter code. SaveValues walks the tabs, list views and expanders, routes each text box
 * by expander header and by codes inside its name, and appends its text to the matching model
 * list. Box names are the shared key: they carry code, grid type, row number and Tol or Age, which
 * txtLostFocus and SetAllAgeInType also rely on.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Text.RegularExpressions;
using DevExpress.Xpf.Core;
using RendaBex.Core.Tolerance;


namespace RendaBex
{

    /// <summary>
    /// Interaction logic for MainWizardWindow
    /// </summary>
    public partial class MainWizardWindow : DXWindow
    {

        /// <summary>
        /// Rebuilds the selected car model's tolerance lists from what is on screen and returns
        /// true on every path. Control runs from the tab level down to each expander, whose header
        /// picks one of four list families, and then to each text box, whose name picks the code
        /// and whether the value is a Tol or an Age. Once all boxes are read,
        /// ParseNewWayOfReadingDoors is called on the model.
        /// </summary>
        private bool SaveValues()
        {
            // With no car model selected there is nothing to write into, so no box is read and the
            // save still reports true.
            if ( TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel == null )
            {
                return true;
            }
            // ClearLists runs before any box is read; every value below is then appended with Add
            // in the order the boxes are found, so a position in a list follows the visual tree
            // order of the boxes.
            TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.ClearLists();
            // Tabs, list views and expanders are only containers to walk through; the expander
            // header is the first level whose value changes where a box's text is stored.
            foreach (DXTabItem tab in FindVisualChildren<DXTabItem>(ToleranceTabs))
            {
                //Tab
                Grid tabgrid = tab.Content as System.Windows.Controls.Grid;
                //ListView
                foreach (ListView listview in FindVisualChildren<ListView>(tabgrid))
                {
                    //Expander Upper/Lower
                    foreach (Expander expander in FindVisualChildren<System.Windows.Controls.Expander>(listview))
                    {
                        // Headers are compared as exact strings against Upper Tolerance, Lower
                        // Tolerance, Upper Warning and Lower Warning; any other text, including a
                        // change of case, means the expander's boxes are read by none of the four
                        // blocks.
                        string header = expander.Header.ToString();
                        // The content is cast with as, so an expander whose content is not a Grid
                        // gives null here rather than an exception.
                        Grid grid = expander.Content as Grid;



                        // This block differs from the other three in two ways: blank age boxes are
                        // filled with 0 before they are read, and boxes whose name contains Window
                        // are passed over.
                        if (header == "Upper Tolerance")
                        {
                            foreach (TextBox thetext in FindVisualChildren<TextBox>(grid))
                            {
                                // A blank age box is written back as 0 on screen before its text
                                // is read, so both the model list and the box show 0. Tol boxes
                                // are never filled because CheckIfEmpty answers true only for
                                // names containing Age.
                                if (CheckIfEmpty(thetext))
                                {
                                    thetext.Text = "0";
                                }
                                string textname = thetext.Name.ToString();
                                // A Window box is skipped after the 0 filling above, so a blank
                                // Window age box is still set to 0 on screen even though its value
                                // is not stored.
                                if (textname.Contains("Window"))
                                {

                                    continue;
                                }
                                else
                                {
                                    // The codes are tested with separate if statements, not else
                                    // if, so each name is checked against all six codes; a name
                                    // holding none of them is read but added to no list. Within a
                                    // code, a name containing Tol goes to the Tol list and any
                                    // other name to the Age list. Example: a box named like
                                    // txtLFUTTol0 adds its text to LFUTTol, and txtLFUTAge0 adds
                                    // to LFUTAge.
                                    if (textname.Contains("LF"))
                                    {
                                        if (textname.Contains("Tol"))
                                            TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.LFUTTol.Add(thetext.Text);
                                        else
                                            TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.LFUTAge.Add(thetext.Text);
                                    }
                                    // LR boxes go to LRUTTol or LRUTAge on the same Tol test.
                                    if (textname.Contains("LR"))
                                    {
                                        if (textname.Contains("Tol"))
                                            TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.LRUTTol.Add(thetext.Text);
                                        else
                                            TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.LRUTAge.Add(thetext.Text);
                                    }
                                    // RF boxes go to RFUTTol or RFUTAge on the same Tol test.
                                    if (textname.Contains("RF"))
                                    {
                                        if (textname.Contains("Tol"))
                                            TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.RFUTTol.Add(thetext.Text);
                                        else
                                            TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.RFUTAge.Add(thetext.Text);
                                    }
                                    // RR boxes go to RRUTTol or RRUTAge on the same Tol test.
                                    if (textname.Contains("RR"))
                                    {
                                        if (textname.Contains("Tol"))
                                            TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.RRUTTol.Add(thetext.Text);
                                        else
                                            TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.RRUTAge.Add(thetext.Text);
                                    }
                                    // HD boxes go to HDUTTol or HDUTAge on the same Tol test.
                                    if (textname.Contains("HD"))
                                    {
                                        if (textname.Contains("Tol"))
                                            TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.HDUTTol.Add(thetext.Text);
                                        else
                                            TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.HDUTAge.Add(thetext.Text);
                                    }
                                    // TK boxes go to TKUTTol or TKUTAge on the same Tol test.
                                    if (textname.Contains("TK"))
                                    {
                                        if (textname.Contains("Tol"))
                                            TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.TKUTTol.Add(thetext.Text);
                                        else
                                            TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.TKUTAge.Add(thetext.Text);
                                    }

                                    continue;
                                }


                            }
                        }
                        // Lower tolerance boxes are read as they are: no 0 filling and no Window
                        // test, so a blank age box adds an empty string to its Age list.
                        if (header == "Lower Tolerance")
                        {
                            foreach (TextBox thetext in FindVisualChildren<TextBox>(grid))
                            {
                                // Routing is the same as in the upper block, with LT in place of
                                // UT in the target list names.
                                string textname = thetext.Name.ToString();
                                if (textname.Contains("LF"))
                                {
                                    if (textname.Contains("Tol"))
                                        TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.LFLTTol.Add(thetext.Text);
                                    else
                                        TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.LFLTAge.Add(thetext.Text);
                                }
                                if (textname.Contains("LR"))
                                {
                                    if (textname.Contains("Tol"))
                                        TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.LRLTTol.Add(thetext.Text);
                                    else
                                        TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.LRLTAge.Add(thetext.Text);
                                }
                                if (textname.Contains("RF"))
                                {
                                    if (textname.Contains("Tol"))
                                        TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.RFLTTol.Add(thetext.Text);
                                    else
                                        TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.RFLTAge.Add(thetext.Text);
                                }
                                if (textname.Contains("RR"))
                                {
                                    if (textname.Contains("Tol"))
                                        TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.RRLTTol.Add(thetext.Text);
                                    else
                                        TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.RRLTAge.Add(thetext.Text);
                                }
                                if (textname.Contains("HD"))
                                {
                                    if (textname.Contains("Tol"))
                                        TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.HDLTTol.Add(thetext.Text);
                                    else
                                        TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.HDLTAge.Add(thetext.Text);
                                }
                                if (textname.Contains("TK"))
                                {
                                    if (textname.Contains("Tol"))
                                        TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.TKLTTol.Add(thetext.Text);
                                    else
                                        TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.TKLTAge.Add(thetext.Text);
                                }
                                continue;
                            }
                        }
                        // Upper warning values go to the UW lists using the same code and Tol
                        // tests, again without 0 filling.
                        if (header == "Upper Warning")
                        {
                            foreach (TextBox thetext in FindVisualChildren<TextBox>(grid))
                            {
                                string textname = thetext.Name.ToString();
                                if (textname.Contains("LF"))
                                {
                                    if (textname.Contains("Tol"))
                                        TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.LFUWTol.Add(thetext.Text);
                                    else
                                        TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.LFUWAge.Add(thetext.Text);
                                }
                                if (textname.Contains("LR"))
                                {
                                    if (textname.Contains("Tol"))
                                        TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.LRUWTol.Add(thetext.Text);
                                    else
                                        TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.LRUWAge.Add(thetext.Text);
                                }
                                if (textname.Contains("RF"))
                                {
                                    if (textname.Contains("Tol"))
                                        TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.RFUWTol.Add(thetext.Text);
                                    else
                                        TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.RFUWAge.Add(thetext.Text);
                                }
                                if (textname.Contains("RR"))
                                {
                                    if (textname.Contains("Tol"))
                                        TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.RRUWTol.Add(thetext.Text);
                                    else
                                        TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.RRUWAge.Add(thetext.Text);
                                }
                                if (textname.Contains("HD"))
                                {
                                    if (textname.Contains("Tol"))
                                        TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.HDUWTol.Add(thetext.Text);
                                    else
                                        TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.HDUWAge.Add(thetext.Text);
                                }
                                if (textname.Contains("TK"))
                                {
                                    if (textname.Contains("Tol"))
                                        TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.TKUWTol.Add(thetext.Text);
                                    else
                                        TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.TKUWAge.Add(thetext.Text);
                                }
                                continue;
                            }
                        }
                        // Lower warning values go to the LW lists. Because the four headers are
                        // distinct exact strings, any one expander is read by at most one of the
                        // four blocks.
                        if (header == "Lower Warning")
                        {
                            foreach (TextBox thetext in FindVisualChildren<TextBox>(grid))
                            {
                                string textname = thetext.Name.ToString();
                                if (textname.Contains("LF"))
                                {
                                    if (textname.Contains("Tol"))
                                        TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.LFLWTol.Add(thetext.Text);
                                    else
                                        TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.LFLWAge.Add(thetext.Text);
                                }
                                if (textname.Contains("LR"))
                                {
                                    if (textname.Contains("Tol"))
                                        TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.LRLWTol.Add(thetext.Text);
                                    else
                                        TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.LRLWAge.Add(thetext.Text);
                                }
                                if (textname.Contains("RF"))
                                {
                                    if (textname.Contains("Tol"))
                                        TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.RFLWTol.Add(thetext.Text);
                                    else
                                        TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.RFLWAge.Add(thetext.Text);
                                }
                                if (textname.Contains("RR"))
                                {
                                    if (textname.Contains("Tol"))
                                        TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.RRLWTol.Add(thetext.Text);
                                    else
                                        TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.RRLWAge.Add(thetext.Text);
                                }
                                if (textname.Contains("HD"))
                                {
                                    if (textname.Contains("Tol"))
                                        TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.HDLWTol.Add(thetext.Text);
                                    else
                                        TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.HDLWAge.Add(thetext.Text);
                                }
                                if (textname.Contains("TK"))
                                {
                                    if (textname.Contains("Tol"))
                                        TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.TKLWTol.Add(thetext.Text);
                                    else
                                        TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.TKLWAge.Add(thetext.Text);
                                }
                            }
                        }
                    }
                }
            }

            // Called only after every expander has been read, so it works on the complete set of
            // refreshed lists rather than a partly filled one.
            TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.ParseNewWayOfReadingDoors();
            return true;

        }
        /// <summary>
        /// Answers true only for a box whose name contains Age and whose text is exactly the empty
        /// string. Example: an Age box holding "" gives true, an Age box holding a single space
        /// gives false, and a Tol box holding "" gives false, so SaveValues replaces none of the
        /// latter two.
        /// </summary>
        private bool CheckIfEmpty(TextBox text)
        {
            if (text.Name.Contains("Age"))
            {
                if ( text.Text == "" )
                {
                    return true;
                }
                else return false;
            }
            else return false;
           
        }
        /// <summary>
        /// Asks for confirmation through a DevExpress message box. On Yes it runs ClearAllTols and
        /// then AddDefaultTols, in that order; on No, or if the box is closed without Yes, nothing
        /// on screen changes.
        /// </summary>
        private void BtnClearAllTolerance_Click(object sender, RoutedEventArgs e)
        {
            if (DevExpress.Xpf.Core.DXMessageBox.Show("Are you sure you want to clear the tolerances?", "Confirmation", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                ClearAllTols();
                AddDefaultTols();
            }
        }
        /// <summary>
        /// Redraws the tolerance grids from the selected car model and returns true on every path.
        /// When TheViewModel is null nothing is touched at all.
        /// </summary>
        private bool PopulateExistingTolerances()
        {
            if (TheViewModel != null)
            {
                // ClearAllTols runs whenever the view model exists, even when no car model is
                // selected; in that case nothing is drawn back afterwards.
                ClearAllTols();
                if (TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel != null)
                {
                    // PopulateVinMask runs before any tolerance rows are built, and only when a
                    // car model is selected.
                    PopulateVinMask();
                    List<NewToleranceSet> LFDoorSet = TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.LFDoorSet;
                    List<NewToleranceSet> RFDoorSet = TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.RFDoorSet;
                    List<NewToleranceSet> LRDoorSet = TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.LRDoorSet;
                    List<NewToleranceSet> RRDoorSet = TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.RRDoorSet;
                    // HoodSet and TrunkSet are passed under the codes HD and TK, the same codes
                    // PopulateDoor matches and the grid names carry.
                    List<NewToleranceSet> HDDoorSet = TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.HoodSet;
                    List<NewToleranceSet> TKDoorSet = TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.TrunkSet;
                    // The order of these six calls has no effect on the result, because each
                    // code's block in PopulateDoor writes only to its own four grids.
                    PopulateDoor("LF", LFDoorSet);
                    PopulateDoor("RF", RFDoorSet);
                    PopulateDoor("LR", LRDoorSet);
                    PopulateDoor("RR", RRDoorSet);
                    PopulateDoor("HD", HDDoorSet);
                    PopulateDoor("TK", TKDoorSet);
                }
            }
            return true;
        }
        /// <summary>
        /// Appends one new stack of boxes, built by AddTolStack, to each grid in GridList whose
        /// name contains loc, then updates that grid's buttons for its last row. Because loc is
        /// matched with Contains, one call can reach several grids, and each one gets its own
        /// stack.
        /// </summary>
        public void AddDefaultTolToLocation ( string loc , string type )
        {
            foreach (Grid grid in GridList)
            {
                string name =  grid.Name;
                if (name.Contains(loc))
                {
                    // The code is cut from characters 4 and 5 of the grid name: for a grid named
                    // GridLFUT, Substring(4, 2) gives LF. A grid name shorter than six characters
                    // throws ArgumentOutOfRangeException.
                    string door = name.Substring(4, 2);
                    // RowDefinitions.Count is read here and read again after AddTolStack returns,
                    // so if AddTolStack adds a row definition, SetRow and lastRow below use the
                    // new last index.
                    StackPanel tolStack = AddTolStack(grid.RowDefinitions.Count-1, door, type);
                    grid.Children.Add(tolStack);
                    Grid.SetRow(tolStack, grid.RowDefinitions.Count - 1 );
                    int lastRow = grid.RowDefinitions.Count - 1;
                    // Visibility follows the last row number by substring match: with lastRow 2, a
                    // button whose name contains 2 is shown and every other button in the grid is
                    // hidden. A name holding 12 also contains 2 and is shown as well.
                    foreach (Button btn in FindVisualChildren<Button>(grid))
                    {
                        string thenum = lastRow.ToString();
                        if (!btn.Name.Contains(thenum))
                        {
                            btn.Visibility = Visibility.Hidden;
                        }
                        else
                        {
                            btn.Visibility = Visibility.Visible;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Builds the rows for one code from its saved sets. Each entry adds one row to each of
        /// that code's four grids (UT, LT, UW, LW) and places an AddExistingStack panel there,
        /// carrying the entry's Age and the matching field. A code other than LF, RF, LR, RR, HD or
        /// TK matches no block, and nothing is drawn.
        /// </summary>
        public void PopulateDoor ( string door, List<NewToleranceSet> set)
        {
            if ( door == "LF")
            {
                // num counts entries from 0 and is both the row index and the number handed to
                // AddExistingStack, so panel numbers line up across the four grids. SetRow(panel,
                // num) lands on the row just added only when the grid had no row definitions
                // before the loop.
                int num = 0;
                foreach (NewToleranceSet item in set)
                {
                    // UT
                    RowDefinition utrowdefinition = new RowDefinition();
                    // A star height of 1 gives every row an equal share of the grid's height,
                    // however many entries there are.
                    utrowdefinition.Height = new GridLength(1, GridUnitType.Star);
                    GridLFUT.RowDefinitions.Add(utrowdefinition);
                    // Each grid gets the matching field of the same entry: UT here, then LT, UW
                    // and LW, all with the same Age and number.
                    StackPanel utpanel = AddExistingStack(num.ToString(), item.Age, door, "UT" , item.UT);
                    GridLFUT.Children.Add(utpanel);
                    Grid.SetRow(utpanel, num);

                    // LT
                    RowDefinition ltrowdefinition = new RowDefinition();
                    ltrowdefinition.Height = new GridLength(1, GridUnitType.Star);
                    GridLFLT.RowDefinitions.Add(ltrowdefinition);
                    StackPanel ltpanel = AddExistingStack(num.ToString(), item.Age, door, "LT", item.LT);
                    GridLFLT.Children.Add(ltpanel);
                    Grid.SetRow(ltpanel, num);

                    //UW
                    RowDefinition uwrowdefinition = new RowDefinition();
                    uwrowdefinition.Height = new GridLength(1, GridUnitType.Star);
                    GridLFUW.RowDefinitions.Add(uwrowdefinition);
                    StackPanel uwpanel = AddExistingStack(num.ToString(), item.Age, door, "UW", item.UW);
                    GridLFUW.Children.Add(uwpanel);
                    Grid.SetRow(uwpanel, num);

                    //LW
                    RowDefinition lwrowdefinition = new RowDefinition();
                    lwrowdefinition.Height = new GridLength(1, GridUnitType.Star);
                    GridLFLW.RowDefinitions.Add(lwrowdefinition);
                    StackPanel lwpanel = AddExistingStack(num.ToString(), item.Age, door, "LW", item.LW);
                    GridLFLW.Children.Add(lwpanel);
                    Grid.SetRow(lwpanel, num);
                    // Example: a set of three entries fills rows 0, 1 and 2 of each LF grid with
                    // panels numbered 0, 1 and 2.
                    num++;
                   
                }
                // Buttons are updated only after every row exists, so the comparison uses the
                // final last index; for three entries that is 2. For an empty set on grids with no
                // rows, the number compared is -1.
                removebtnsfromgrid(GridLFUT);
                removebtnsfromgrid(GridLFLT);
                removebtnsfromgrid(GridLFUW);
                removebtnsfromgrid(GridLFLW);
            }
            // RF repeats the LF steps on GridRFUT, GridRFLT, GridRFUW and GridRFLW. The codes are
            // distinct strings, so at most one of these blocks runs per call.
            if (door == "RF")
            {
                int num = 0;
                foreach (NewToleranceSet item in set)
                {
                    // UT
                    RowDefinition utrowdefinition = new RowDefinition();
                    utrowdefinition.Height = new GridLength(1, GridUnitType.Star);
                    GridRFUT.RowDefinitions.Add(utrowdefinition);
                    StackPanel utpanel = AddExistingStack(num.ToString(), item.Age, door, "UT", item.UT);
                    GridRFUT.Children.Add(utpanel);
                    Grid.SetRow(utpanel, num);

                    // LT
                    RowDefinition ltrowdefinition = new RowDefinition();
                    ltrowdefinition.Height = new GridLength(1, GridUnitType.Star);
                    GridRFLT.RowDefinitions.Add(ltrowdefinition);
                    StackPanel ltpanel = AddExistingStack(num.ToString(), item.Age, door, "LT", item.LT);
                    GridRFLT.Children.Add(ltpanel);
                    Grid.SetRow(ltpanel, num);

                    //UW
                    RowDefinition uwrowdefinition = new RowDefinition();
                    uwrowdefinition.Height = new GridLength(1, GridUnitType.Star);
                    GridRFUW.RowDefinitions.Add(uwrowdefinition);
                    StackPanel uwpanel = AddExistingStack(num.ToString(), item.Age, door, "UW", item.UW);
                    GridRFUW.Children.Add(uwpanel);
                    Grid.SetRow(uwpanel, num);

                    //LW
                    RowDefinition lwrowdefinition = new RowDefinition();
                    lwrowdefinition.Height = new GridLength(1, GridUnitType.Star);
                    GridRFLW.RowDefinitions.Add(lwrowdefinition);
                    StackPanel lwpanel = AddExistingStack(num.ToString(), item.Age, door, "LW", item.LW);
                    GridRFLW.Children.Add(lwpanel);
                    Grid.SetRow(lwpanel, num);
                    num++;
                }
                removebtnsfromgrid(GridRFUT);
                removebtnsfromgrid(GridRFLT);
                removebtnsfromgrid(GridRFUW);
                removebtnsfromgrid(GridRFLW);
            }
            // LR repeats the same steps on the four GridLR grids.
            if (door == "LR")
            {
                int num = 0;
                foreach (NewToleranceSet item in set)
                {
                    // UT
                    RowDefinition utrowdefinition = new RowDefinition();
                    utrowdefinition.Height = new GridLength(1, GridUnitType.Star);
                    GridLRUT.RowDefinitions.Add(utrowdefinition);
                    StackPanel utpanel = AddExistingStack(num.ToString(), item.Age, door, "UT", item.UT);
                    GridLRUT.Children.Add(utpanel);
                    Grid.SetRow(utpanel, num);

                    // LT
                    RowDefinition ltrowdefinition = new RowDefinition();
                    ltrowdefinition.Height = new GridLength(1, GridUnitType.Star);
                    GridLRLT.RowDefinitions.Add(ltrowdefinition);
                    StackPanel ltpanel = AddExistingStack(num.ToString(), item.Age, door, "LT", item.LT);
                    GridLRLT.Children.Add(ltpanel);
                    Grid.SetRow(ltpanel, num);

                    //UW
                    RowDefinition uwrowdefinition = new RowDefinition();
                    uwrowdefinition.Height = new GridLength(1, GridUnitType.Star);
                    GridLRUW.RowDefinitions.Add(uwrowdefinition);
                    StackPanel uwpanel = AddExistingStack(num.ToString(), item.Age, door, "UW", item.UW);
                    GridLRUW.Children.Add(uwpanel);
                    Grid.SetRow(uwpanel, num);

                    //LW
                    RowDefinition lwrowdefinition = new RowDefinition();
                    lwrowdefinition.Height = new GridLength(1, GridUnitType.Star);
                    GridLRLW.RowDefinitions.Add(lwrowdefinition);
                    StackPanel lwpanel = AddExistingStack(num.ToString(), item.Age, door, "LW", item.LW);
                    GridLRLW.Children.Add(lwpanel);
                    Grid.SetRow(lwpanel, num);
                    num++;
                }
                removebtnsfromgrid(GridLRUT);
                removebtnsfromgrid(GridLRLT);
                removebtnsfromgrid(GridLRUW);
                removebtnsfromgrid(GridLRLW);
            }
            // RR repeats the same steps on the four GridRR grids.
            if (door == "RR")
            {
                int num = 0;
                foreach (NewToleranceSet item in set)
                {
                    // UT
                    RowDefinition utrowdefinition = new RowDefinition();
                    utrowdefinition.Height = new GridLength(1, GridUnitType.Star);
                    GridRRUT.RowDefinitions.Add(utrowdefinition);
                    StackPanel utpanel = AddExistingStack(num.ToString(), item.Age, door, "UT", item.UT);
                    GridRRUT.Children.Add(utpanel);
                    Grid.SetRow(utpanel, num);

                    // LT
                    RowDefinition ltrowdefinition = new RowDefinition();
                    ltrowdefinition.Height = new GridLength(1, GridUnitType.Star);
                    GridRRLT.RowDefinitions.Add(ltrowdefinition);
                    StackPanel ltpanel = AddExistingStack(num.ToString(), item.Age, door, "LT", item.LT);
                    GridRRLT.Children.Add(ltpanel);
                    Grid.SetRow(ltpanel, num);

                    //UW
                    RowDefinition uwrowdefinition = new RowDefinition();
                    uwrowdefinition.Height = new GridLength(1, GridUnitType.Star);
                    GridRRUW.RowDefinitions.Add(uwrowdefinition);
                    StackPanel uwpanel = AddExistingStack(num.ToString(), item.Age, door, "UW", item.UW);
                    GridRRUW.Children.Add(uwpanel);
                    Grid.SetRow(uwpanel, num);

                    //LW
                    RowDefinition lwrowdefinition = new RowDefinition();
                    lwrowdefinition.Height = new GridLength(1, GridUnitType.Star);
                    GridRRLW.RowDefinitions.Add(lwrowdefinition);
                    StackPanel lwpanel = AddExistingStack(num.ToString(), item.Age, door, "LW", item.LW);
                    GridRRLW.Children.Add(lwpanel);
                    Grid.SetRow(lwpanel, num);
                    num++;
                }
                removebtnsfromgrid(GridRRUT);
                removebtnsfromgrid(GridRRLT);
                removebtnsfromgrid(GridRRUW);
                removebtnsfromgrid(GridRRLW);
            }
            // HD repeats the same steps on the four GridHD grids.
            if (door == "HD")
            {
                int num = 0;
                foreach (NewToleranceSet item in set)
                {
                    // UT
                    RowDefinition utrowdefinition = new RowDefinition();
                    utrowdefinition.Height = new GridLength(1, GridUnitType.Star);
                    GridHDUT.RowDefinitions.Add(utrowdefinition);
                    StackPanel utpanel = AddExistingStack(num.ToString(), item.Age, door, "UT", item.UT);
                    GridHDUT.Children.Add(utpanel);
                    Grid.SetRow(utpanel, num);

                    // LT
                    RowDefinition ltrowdefinition = new RowDefinition();
                    ltrowdefinition.Height = new GridLength(1, GridUnitType.Star);
                    GridHDLT.RowDefinitions.Add(ltrowdefinition);
                    StackPanel ltpanel = AddExistingStack(num.ToString(), item.Age, door, "LT", item.LT);
                    GridHDLT.Children.Add(ltpanel);
                    Grid.SetRow(ltpanel, num);

                    //UW
                    RowDefinition uwrowdefinition = new RowDefinition();
                    uwrowdefinition.Height = new GridLength(1, GridUnitType.Star);
                    GridHDUW.RowDefinitions.Add(uwrowdefinition);
                    StackPanel uwpanel = AddExistingStack(num.ToString(), item.Age, door, "UW", item.UW);
                    GridHDUW.Children.Add(uwpanel);
                    Grid.SetRow(uwpanel, num);

                    //LW
                    RowDefinition lwrowdefinition = new RowDefinition();
                    lwrowdefinition.Height = new GridLength(1, GridUnitType.Star);
                    GridHDLW.RowDefinitions.Add(lwrowdefinition);
                    StackPanel lwpanel = AddExistingStack(num.ToString(), item.Age, door, "LW", item.LW);
                    GridHDLW.Children.Add(lwpanel);
                    Grid.SetRow(lwpanel, num);
                    num++;
                }
                removebtnsfromgrid(GridHDUT);
                removebtnsfromgrid(GridHDLT);
                removebtnsfromgrid(GridHDUW);
                removebtnsfromgrid(GridHDLW);
            }
            // TK repeats the same steps on the four GridTK grids.
            if (door == "TK")
            {
                int num = 0;
                foreach (NewToleranceSet item in set)
                {
                    // UT
                    RowDefinition utrowdefinition = new RowDefinition();
                    utrowdefinition.Height = new GridLength(1, GridUnitType.Star);
                    GridTKUT.RowDefinitions.Add(utrowdefinition);
                    StackPanel utpanel = AddExistingStack(num.ToString(), item.Age, door, "UT", item.UT);
                    GridTKUT.Children.Add(utpanel);
                    Grid.SetRow(utpanel, num);

                    // LT
                    RowDefinition ltrowdefinition = new RowDefinition();
                    ltrowdefinition.Height = new GridLength(1, GridUnitType.Star);
                    GridTKLT.RowDefinitions.Add(ltrowdefinition);
                    StackPanel ltpanel = AddExistingStack(num.ToString(), item.Age, door, "LT", item.LT);
                    GridTKLT.Children.Add(ltpanel);
                    Grid.SetRow(ltpanel, num);

                    //UW
                    RowDefinition uwrowdefinition = new RowDefinition();
                    uwrowdefinition.Height = new GridLength(1, GridUnitType.Star);
                    GridTKUW.RowDefinitions.Add(uwrowdefinition);
                    StackPanel uwpanel = AddExistingStack(num.ToString(), item.Age, door, "UW", item.UW);
                    GridTKUW.Children.Add(uwpanel);
                    Grid.SetRow(uwpanel, num);

                    //LW
                    RowDefinition lwrowdefinition = new RowDefinition();
                    lwrowdefinition.Height = new GridLength(1, GridUnitType.Star);
                    GridTKLW.RowDefinitions.Add(lwrowdefinition);
                    StackPanel lwpanel = AddExistingStack(num.ToString(), item.Age, door, "LW", item.LW);
                    GridTKLW.Children.Add(lwpanel);
                    Grid.SetRow(lwpanel, num);
                    num++;
                }
                // The LW grid is updated before the UW grid here; the order has no effect, because
                // each call touches only the buttons of its own grid.
                removebtnsfromgrid(GridTKUT);
                removebtnsfromgrid(GridTKLT);
                removebtnsfromgrid(GridTKLW);
                removebtnsfromgrid(GridTKUW);
            }
        }
        /// <summary>
        /// Hides every button in the grid except those whose name contains the last row index, and
        /// makes those visible. No button is taken out of the grid; only Visibility changes, and
        /// Hidden still keeps its layout space.
        /// </summary>
        private void removebtnsfromgrid (Grid grid)
        {
            foreach (Button btn in FindVisualChildren<Button>(grid))
            {
                // The last index is worked out from the row count on each pass: with four row
                // definitions it is "3", and with none it is "-1".
                string thenum = (grid.RowDefinitions.Count - 1).ToString();
                if (!btn.Name.Contains(thenum))
                {
                    btn.Visibility = Visibility.Hidden;
                }
                else
                {
                    btn.Visibility = Visibility.Visible;
                }
            }
        }
        /// <summary>
        /// When a box gains focus, a red background is replaced by the fixed colour parsed below.
        /// == on Brush compares references, so only the Brushes.Red instance itself matches; a red
        /// brush created some other way keeps its colour.
        /// </summary>
        private void txtFocused(object sender, EventArgs e)
        {
            TextBox thetextbox = (TextBox)sender;
            if ( thetextbox.Background == Brushes.Red)
            {
                // A new BrushConverter parses the hex string on each call, and the cast to Brush
                // holds because ConvertFrom returns a brush for a colour string.
                thetextbox.Background = (Brush)new BrushConverter().ConvertFrom("#333332");
                
            }
        }
        /// <summary>
        /// Copies the age just typed into the same row of every grid of the same type. The box name
        /// supplies both values: for a name like txtLFUTAge2, Substring(5, 2) gives UT and the
        /// first run of digits gives 2. A name shorter than seven characters makes Substring throw.
        /// </summary>
        private void txtLostFocus(object sender, EventArgs e)
        {
            TextBox thetextbox = (TextBox)sender;
            string nameofthebox = thetextbox.Name;
            string door = nameofthebox.Substring(3, 2);
            string type = nameofthebox.Substring(5, 2);
            // Only the first run of digits is taken; a name with no digits gives an empty string,
            // which SetAllAgeInType then matches only against other names with no digits.
            string num = Regex.Match(nameofthebox, @"\d+").Value;
            string ageentered = thetextbox.Text;
            // Only the age boxes built by AddTolStack and AddExistingStack are hooked to this handler.
            // SetAllAgeInType then changes only the age boxes.
            SetAllAgeInType(type, num, ageentered);
        }
        /// <summary>
        /// Runs its work through Application.Current.Dispatcher.Invoke, which returns only after
        /// the UI thread has run it; called from a focus handler, it is already on that thread.
        /// Every grid in GridList whose name contains type is searched, so UT reaches each UT grid
        /// of every code. Example: leaving txtLFUTAge2 holding 30 sets the row 2 Age box in each UT
        /// grid to 30.
        /// </summary>
        private void SetAllAgeInType(string type, string boxnum, string ageentered)
        {
            Application.Current.Dispatcher.Invoke(new Action(() => {
                foreach (Grid grid in GridList)
                {
                    if (grid.Name.Contains(type))
                    {
                        foreach (TextBox thebox in FindVisualChildren<TextBox>(grid))
                        {
                            // Row numbers are matched against the first run of digits in the name,
                            // so boxnum "1" does not match a box numbered "11". Boxes that already
                            // hold the value are skipped, which avoids setting Text again to the
                            // same value.
                            if (Regex.Match(thebox.Name, @"\d+").Value == boxnum && thebox.Name.Contains("Age") && thebox.Text != ageentered)
                            {
                                // Setting Text here does not pass through txtLostFocus, because
                                // that handler runs only on a focus change, so the copy does not
                                // spread further by itself.
                                thebox.Text = ageentered;
                            }
                        }
                    }
                }
            }));
        }
    }
}
