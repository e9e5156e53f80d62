using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using RendaBex.Properties;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using Documents = System.Windows.Documents;

namespace RendaBex
{
    public partial class MainWizardWindow
    {
        #region AddDefaultTols()

        //Adds Default Tolerance Stacks for When user makes a new Model, this initializes the path for tols
        private void AddDefaultTols()
        {
            #region Add New Row Difinitions
            RowDefinition lfltRow = new RowDefinition();
            lfltRow.Height = new GridLength(1, GridUnitType.Star);
            RowDefinition lflwRow = new RowDefinition();
            lfltRow.Height = new GridLength(1, GridUnitType.Star);
            RowDefinition lfutRow = new RowDefinition();
            lfltRow.Height = new GridLength(1, GridUnitType.Star);
            RowDefinition lfuwRow = new RowDefinition();
            lfltRow.Height = new GridLength(1, GridUnitType.Star);
            RowDefinition rfltRow = new RowDefinition();
            lfltRow.Height = new GridLength(1, GridUnitType.Star);
            RowDefinition rflwRow = new RowDefinition();
            lfltRow.Height = new GridLength(1, GridUnitType.Star);
            RowDefinition rfutRow = new RowDefinition();
            lfltRow.Height = new GridLength(1, GridUnitType.Star);
            RowDefinition rfuwRow = new RowDefinition();
            lfltRow.Height = new GridLength(1, GridUnitType.Star);
            RowDefinition lrltRow = new RowDefinition();
            lfltRow.Height = new GridLength(1, GridUnitType.Star);
            RowDefinition lrlwRow = new RowDefinition();
            lfltRow.Height = new GridLength(1, GridUnitType.Star);
            RowDefinition lrutRow = new RowDefinition();
            lfltRow.Height = new GridLength(1, GridUnitType.Star);
            RowDefinition lruwRow = new RowDefinition();
            lfltRow.Height = new GridLength(1, GridUnitType.Star);
            RowDefinition rrltRow = new RowDefinition();
            lfltRow.Height = new GridLength(1, GridUnitType.Star);
            RowDefinition rrlwRow = new RowDefinition();
            lfltRow.Height = new GridLength(1, GridUnitType.Star);
            RowDefinition rrutRow = new RowDefinition();
            lfltRow.Height = new GridLength(1, GridUnitType.Star);
            RowDefinition rruwRow = new RowDefinition();
            lfltRow.Height = new GridLength(1, GridUnitType.Star);
            RowDefinition hdltRow = new RowDefinition();
            lfltRow.Height = new GridLength(1, GridUnitType.Star);
            RowDefinition hdlwRow = new RowDefinition();
            lfltRow.Height = new GridLength(1, GridUnitType.Star);
            RowDefinition hdutRow = new RowDefinition();
            lfltRow.Height = new GridLength(1, GridUnitType.Star);
            RowDefinition hduwRow = new RowDefinition();
            lfltRow.Height = new GridLength(1, GridUnitType.Star);
            RowDefinition tkltRow = new RowDefinition();
            lfltRow.Height = new GridLength(1, GridUnitType.Star);
            RowDefinition tklwRow = new RowDefinition();
            lfltRow.Height = new GridLength(1, GridUnitType.Star);
            RowDefinition tkutRow = new RowDefinition();
            lfltRow.Height = new GridLength(1, GridUnitType.Star);
            RowDefinition tkuwRow = new RowDefinition();
            lfltRow.Height = new GridLength(1, GridUnitType.Star);
            #endregion

            #region Add Row Definitions to Grids
            // Each grid gets exactly one row here, so the default stack added below lands in row 0
            // without a Grid.SetRow call.
            GridLFLT.RowDefinitions.Add(lfltRow);
            GridLFLW.RowDefinitions.Add(lflwRow);
            GridLFUT.RowDefinitions.Add(lfutRow);
            GridLFUW.RowDefinitions.Add(lfuwRow);
            GridRFLT.RowDefinitions.Add(rfltRow);
            GridRFLW.RowDefinitions.Add(rflwRow);
            GridRFUT.RowDefinitions.Add(rfutRow);
            GridRFUW.RowDefinitions.Add(rfuwRow);
            GridLRLT.RowDefinitions.Add(lrltRow);
            GridLRLW.RowDefinitions.Add(lrlwRow);
            GridLRUT.RowDefinitions.Add(lrutRow);
            GridLRUW.RowDefinitions.Add(lruwRow);
            GridRRLT.RowDefinitions.Add(rrltRow);
            GridRRLW.RowDefinitions.Add(rrlwRow);
            GridRRUT.RowDefinitions.Add(rrutRow);
            GridRRUW.RowDefinitions.Add(rruwRow);
            GridHDLT.RowDefinitions.Add(hdltRow);
            GridHDLW.RowDefinitions.Add(hdlwRow);
            GridHDUT.RowDefinitions.Add(hdutRow);
            GridHDUW.RowDefinitions.Add(hduwRow);
            GridTKLT.RowDefinitions.Add(tkltRow);
            GridTKLW.RowDefinitions.Add(tklwRow);
            GridTKUT.RowDefinitions.Add(tkutRow);
            GridTKUW.RowDefinitions.Add(tkuwRow);
            #endregion

            #region Create Stacks
            // Every default row is row "0" with age "0" and an empty tolerance, one per door and
            // type.
            StackPanel lfltStack = AddExistingStack("0", "0", "LF", "LT");
            StackPanel lflwStack = AddExistingStack("0", "0", "LF", "LW");
            StackPanel lfutStack = AddExistingStack("0", "0", "LF", "UT");
            StackPanel lfuwStack = AddExistingStack("0", "0", "LF", "UW");
            StackPanel rfltStack = AddExistingStack("0", "0", "RF", "LT");
            StackPanel rflwStack = AddExistingStack("0", "0", "RF", "LW");
            StackPanel rfutStack = AddExistingStack("0", "0", "RF", "UT");
            StackPanel rfuwStack = AddExistingStack("0", "0", "RF", "UW");
            StackPanel lrltStack = AddExistingStack("0", "0", "LR", "LT");
            StackPanel lrlwStack = AddExistingStack("0", "0", "LR", "LW");
            StackPanel lrutStack = AddExistingStack("0", "0", "LR", "UT");
            StackPanel lruwStack = AddExistingStack("0", "0", "LR", "UW");
            StackPanel rrltStack = AddExistingStack("0", "0", "RR", "LT");
            StackPanel rrlwStack = AddExistingStack("0", "0", "RR", "LW");
            StackPanel rrutStack = AddExistingStack("0", "0", "RR", "UT");
            StackPanel rruwStack = AddExistingStack("0", "0", "RR", "UW");
            StackPanel hdltStack = AddExistingStack("0", "0", "HD", "LT");
            StackPanel hdlwStack = AddExistingStack("0", "0", "HD", "LW");
            StackPanel hdutStack = AddExistingStack("0", "0", "HD", "UT");
            StackPanel hduwStack = AddExistingStack("0", "0", "HD", "UW");
            StackPanel tkltStack = AddExistingStack("0", "0", "TK", "LT");
            StackPanel tklwStack = AddExistingStack("0", "0", "TK", "LW");
            StackPanel tkutStack = AddExistingStack("0", "0", "TK", "UT");
            StackPanel tkuwStack = AddExistingStack("0", "0", "TK", "UW");
            #endregion

            #region Add Stacks to Grids
            GridLFLT.Children.Add(lfltStack);
            GridLFLW.Children.Add(lflwStack);
            GridLFUT.Children.Add(lfutStack);
            GridLFUW.Children.Add(lfuwStack);
            GridRFLT.Children.Add(rfltStack);
            GridRFLW.Children.Add(rflwStack);
            GridRFUT.Children.Add(rfutStack);
            GridRFUW.Children.Add(rfuwStack);
            GridLRLT.Children.Add(lrltStack);
            GridLRLW.Children.Add(lrlwStack);
            GridLRUT.Children.Add(lrutStack);
            GridLRUW.Children.Add(lruwStack);
            GridRRLT.Children.Add(rrltStack);
            GridRRLW.Children.Add(rrlwStack);
            GridRRUT.Children.Add(rrutStack);
            GridRRUW.Children.Add(rruwStack);
            GridHDLT.Children.Add(hdltStack);
            GridHDLW.Children.Add(hdlwStack);
            GridHDUT.Children.Add(hdutStack);
            GridHDUW.Children.Add(hduwStack);
            GridTKLT.Children.Add(tkltStack);
            GridTKLW.Children.Add(tklwStack);
            GridTKUT.Children.Add(tkutStack);
            GridTKUW.Children.Add(tkuwStack);
            #endregion
        }
        #endregion
        #region ClearGridsList() and AddGridsToGridList()
        private void ClearGridsList()
        {
            GridList.Clear();
        }
        /// <summary>
        /// All 24 door/type grids are registered. The loops over GridList filter by name, so the
        /// order here does not change their result.
        /// </summary>
        private void AddGridsToGridList()
        {
            GridList.Add(GridLFUT);
            GridList.Add(GridLFLT);
            GridList.Add(GridLFLW);
            GridList.Add(GridLFUW);
            GridList.Add(GridRFUT);
            GridList.Add(GridRFLT);
            GridList.Add(GridRFUW);
            GridList.Add(GridRFLW);
            GridList.Add(GridLRUT);
            GridList.Add(GridLRLT);
            GridList.Add(GridLRLW);
            GridList.Add(GridLRUW);
            GridList.Add(GridRRUT);
            GridList.Add(GridRRLT);
            GridList.Add(GridRRLW);
            GridList.Add(GridRRUW);
            GridList.Add(GridHDUT);
            GridList.Add(GridHDLT);
            GridList.Add(GridHDLW);
            GridList.Add(GridHDUW);
            GridList.Add(GridTKUT);
            GridList.Add(GridTKLT);
            GridList.Add(GridTKLW);
            GridList.Add(GridTKUW);
        }
        #endregion
        #region BtnAddTolerance_Click
        //Add a clickable button that gets called when a user sees an exisitng tolerance to create a new tolerance 
        private void BtnAddToleranceStack_Click(object sender, RoutedEventArgs e)
        {
            string BtnName = ((Button)sender).Name;

            //Get the Door and type add it will be assigned into the name of the new row added or item added
            string Door = BtnName.Substring(9, 2);
            // The name is "BtnAddTol" (9 characters) followed by the door and the type, so the
            // door is characters 9-10 and the type is 11-12. For example, "BtnAddTolLFUT3" gives
            // Door "LF", Type "UT" and Number "3".
            string Type = BtnName.Substring(11, 2);
            // Door and type codes hold no digits, so the first digit run is the row number built
            // by AddTolStack.
            string Number = Regex.Match(BtnName, @"\d+").Value;

            //Add the new row the the expander that needs to have one added without other one being effect
            AddRowToEachExpander(Type);

            //Add the new stackpanel to each of the expander rows that needs one based on the doorname and type
            AddStackToEachRow(Door, Type, Number);

            //Need the Expander Pointer for the Event function to show up (looks like the original expander that belonged to the user clicking therefore event function didn't trigger on correct expander
            //This can be problematic if the Events need a reference to the expander on the grid like the Grid barrier tolerances that have special event handlers

            StackPanel sp = (StackPanel)((Button)sender).Parent;
            // These casts assume the button sits in a StackPanel inside a Grid inside an Expander
            // inside a ListView. Any other parent throws InvalidCastException.
            Grid g = (Grid)sp.Parent;
            Expander ex = (Expander)g.Parent;
            ListView lv = (ListView)ex.Parent; //Now you have it
        }
        #endregion
        #region AddRowToEachExpander
        private void AddRowToEachExpander(string type)
        {
            // The match is on type only, so the same row is added to every door's grid of that
            // type (LF, RF, LR, RR, HD, TK). This keeps the row counts of those grids equal.
            foreach (var item in GridList)
            {
                int OriginalGridRowCount = item.RowDefinitions.Count;
                //If you include both type check it will add multiple rows
                if (item.Name.Contains(type))
                {
                    //else if the type matches it will add the row correctly 
                    RowDefinition trd = new RowDefinition();
                    trd.Height = new GridLength(1, GridUnitType.Star);
                    item.RowDefinitions.Add(trd);
                }
            }
        }
        #endregion
        #region AddStackToEachRow
        private void AddStackToEachRow(string door, string type, string number)
        {
            foreach (var item in GridList)
            {
                string GridName = item.Name;
                //If you include both type check it will add multiple rows
                if (GridName.Contains(type))
                {
                    // Grid names are "Grid" followed by the door and the type, so characters 4-5
                    // are the door. For example, "GridRRLW" gives "RR".
                    string GridDoor = GridName.Substring(4, 2);
                    //now you know the type it matches and can add a stack to the appropriate grid up to that rows stuff if the stack already exist
                    StackPanel ts = AddTolStack((item.RowDefinitions.Count - 1), GridDoor, type);
                    item.Children.Add(ts);
                    Grid.SetRow(ts, (item.RowDefinitions.Count - 1));

                    //Update Visibility of the other buttons so you cant just keep adding new rows that you haven't filled yet
                    int FinalRowIndex = item.RowDefinitions.Count - 1;
                    // Only the buttons on the newest row stay visible, so a row has to be added
                    // from the last one.
                    int BtnIndexValue = FinalRowIndex;

                    //If you add it to where if a button follows the one you are on you can't add a new row if its empty
                    foreach (Button btns in FindVisualChildren<Button>(item))
                    {
                        string BtnIndexString = BtnIndexValue.ToString();
                        // The row index is matched as a substring of the button name.
                        if (!btns.Name.Contains(BtnIndexString))
                        {
                            btns.Visibility = Visibility.Hidden;
                        }
                        else
                        {
                            btns.Visibility = Visibility.Visible;
                        }
                    }
                }
            }
        }
        #endregion
        #region btnDelTolStack_Click()
        private void btnDelTolStack_Click(object sender, RoutedEventArgs e)
        {
            //###########################CONFIRMATION DIALGOUE################
            MessageBoxResult res = DXMessageBox.Show(
                                     "Would you like to delete this tolerance age?",
                                     "Delete",
                                     MessageBoxButton.YesNo);
            //If yes
            if (res == MessageBoxResult.Yes)
            {
                StackPanel sp = (StackPanel)((Button)sender).Parent;
                Grid g = (Grid)sp.Parent;
                Grid SelectedGrid = g;
                string BtnName = ((Button)sender).Name;
                string Number = Regex.Match(BtnName, @"\d+").Value;
                int NumInt = Convert.ToInt32(Number);
                // This is the row just above the deleted one, whose + and - buttons are shown
                // again.
                int BtnValue = (Convert.ToInt32(Number)) - 1;
                //remove each Children in the grid
                g.Children.RemoveAt(NumInt);

                //remove the exact row definition
                g.RowDefinitions.RemoveAt(NumInt);


                //enable the previous buttons
                foreach (Button btns in FindVisualChildren<Button>(g))
                {
                    // The same substring match as in AddStackToEachRow, here against the previous
                    // row's index.
                    string BtnIndexString = BtnValue.ToString();
                    if (!btns.Name.Contains(BtnIndexString))
                    {
                        btns.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        btns.Visibility = Visibility.Visible;
                    }
                }

            }
            else //If No
            {
            }
        }
        #endregion
        #region /AddTolStacks
        /// <summary>
        /// This builds one editable row: the Age box, the Tolerance box, and + and - buttons. The
        /// names carry door, type and row number, and the click handlers parse them back, so they
        /// must stay unique per door, type and row and keep this layout.
        /// </summary>
        private StackPanel AddTolStack(int number, string door = "", string type = "")
        {
            StackPanel stacktol = new StackPanel();
            stacktol.Name = "stack" + door + type + number.ToString();
            stacktol.Orientation = Orientation.Horizontal;
            stacktol.VerticalAlignment = VerticalAlignment.Center;

            Label Age = new Label();
            Age.Margin = new Thickness(5);
            Age.Content = "Age :";

            TextBox AgeTextBox = new TextBox();
            AgeTextBox.Margin = new Thickness(5);
            AgeTextBox.Name = "txt" + door + type + "Age" + number.ToString();
            AgeTextBox.Width = 80; //size of text box
            AgeTextBox.GotFocus += txtFocused;
            AgeTextBox.LostFocus += txtLostFocus;

            // Row 0 is the base age, so its age cannot be edited.
            if (number == 0) //Set the age of the first one to be zero and not allow the user to edit it
            {
                AgeTextBox.IsEnabled = false;
            }

            Label Tolerance = new Label();
            Tolerance.Margin = new Thickness(5);
            Tolerance.Content = "Tolerance :";

            TextBox TolTextBox = new TextBox();
            TolTextBox.Margin = new Thickness(5);
            TolTextBox.Name = "txt" + door + type + "Tol" + number.ToString();
            TolTextBox.Width = 80; //size of text box

            Button Add = new Button();
            Add.Margin = new Thickness(5);
            //This has to be unique as well so when you click a button it only does something ons spot in the grid
            Add.Name = "BtnAddTol" + door + type + number.ToString();
            Add.Click += BtnAddToleranceStack_Click;
            Add.Content = "+";

            Button Del = new Button();
            Del.Margin = new Thickness(5);
            Del.Name = "BtnDelTol" + door + type + number.ToString();
            Del.Click += btnDelTolStack_Click;
            Del.Content = "-";

            #region Stacking Order

            stacktol.Children.Add(Age);
            stacktol.Children.Add(AgeTextBox);
            stacktol.Children.Add(Tolerance);
            stacktol.Children.Add(TolTextBox);
            stacktol.Children.Add(Add);
            stacktol.Children.Add(Del);
            #endregion

            return stacktol;
        }
        /// <summary>
        /// Unlike AddTolStack, this builds a row with no + or - buttons, only the age and tolerance
        /// boxes, and it takes its number as a string.
        /// </summary>
        private StackPanel AddExistingStack(string number, string age, string door = "", string type = "", string tol = "")
        {
            StackPanel stacktol = new StackPanel();
            stacktol.Name = "stack" + door + type + number;
            stacktol.Orientation = Orientation.Horizontal;
            stacktol.VerticalAlignment = VerticalAlignment.Center;

            Label Age = new Label();
            Age.Margin = new Thickness(5);
            Age.Content = "Age :";

            TextBox AgeTextBox = new TextBox();
            AgeTextBox.Margin = new Thickness(5);
            AgeTextBox.Name = "txt" + door + type + "Age" + number;
            AgeTextBox.Width = 80; //size of text box
            AgeTextBox.GotFocus += txtFocused;
            AgeTextBox.LostFocus += txtLostFocus;
            // The age and tolerance passed in are shown as given. The tolerance defaults to empty.
            AgeTextBox.Text = age;

            if (age == "0")
            {
                AgeTextBox.IsEnabled = true;
            }

            Label Tolerance = new Label();
            Tolerance.Margin = new Thickness(5);
            Tolerance.Content = "Tolerance :";

            TextBox TolTextBox = new TextBox();
            TolTextBox.Margin = new Thickness(5);
            TolTextBox.Name = "txt" + door + type + "Tol" + number;
            TolTextBox.Width = 80; //size of text box
            TolTextBox.Text = tol;

            stacktol.Children.Add(Age);
            stacktol.Children.Add(AgeTextBox);
            stacktol.Children.Add(Tolerance);
            stacktol.Children.Add(TolTextBox);

            return stacktol;
        }
        #endregion

        #region TolderanceModel_Changed
        /// <summary>
        /// Order matters here. The VIN mask is cleared and the change announced first. Then the old
        /// rows are cleared, but only once the combo box has items and the grids exist, because
        /// GridLFUT is null before they are created. Last, the saved tolerances are loaded, and if
        /// PopulateExistingTolerances returns false the default rows are built.
        /// </summary>
        private void TolderanceModel_Changed(object sender, SelectionChangedEventArgs e)
        {
            ClearVinMask();
            PropchangedVinMask();
            ComboBox comboBox = (ComboBox)sender;

            TheViewModel?.FireTolChanged();

            if (comboBox != null && comboBox.Items.Count > 0)
            {
                if (GridLFUT != null)
                {
                    ClearAllTols();
                }
            }
            if (PopulateExistingTolerances())
            {
            }
            else
            {
                AddDefaultTols();
            }
            // This reuses the door radius load handler with a fresh event argument instead of a
            // real event.
            doorradiusspinedit_load(this, new RoutedEventArgs()); //Work Around Open_Scratch_Click
            // The active tab is chosen only after the rows for the new model exist.
            SelectActiveTolTab();
        }
        
        #endregion
        #region ClearVinMask
        /// <summary>
        /// One null check guards all 17 boxes, which assumes they are created together. Seventeen
        /// matches the length of a standard VIN.
        /// </summary>
        public void ClearVinMask()
        {
            if (txtbx1 != null)
            {
                txtbx1.Clear();
                txtbx2.Clear();
                txtbx3.Clear();
                txtbx4.Clear();
                txtbx5.Clear();
                txtbx6.Clear();
                txtbx7.Clear();
                txtbx8.Clear();
                txtbx9.Clear();
                txtbx10.Clear();
                txtbx11.Clear();
                txtbx12.Clear();
                txtbx13.Clear();
                txtbx14.Clear();
                txtbx15.Clear();
                txtbx16.Clear();
                txtbx17.Clear();
            }
        }
        #endregion
        #region PropchangedVinMask()
        private void PropchangedVinMask()
        {
            TheViewModel?.FireTolChanged();
        }
        #endregion
        #region drodi_point_DropDownopen()
        private void DropDownOpen_SaveCurrent(object sender, EventArgs e)
        {
            // The current values are saved before the dropdown opens, whatever is about to be
            // picked.
            SaveValues(); //save current values no matter what and move on
        }
        #endregion
        #region FireTabTolGotFocus
        private void FireTabTolGotFocus()
        {
            // This blocks the calling thread for 200 ms before the handler runs.
            System.Threading.Thread.Sleep(200);
            TabTol_GotFocus(this, new RoutedEventArgs());
        }
        #endregion
        #region TabTol_GotFocus
        //This event will either be fired after the Tab Control shows up from gotFocus event from tab_results_GotFocus() or after Open_Scratch_Click()
        private async void TabTol_GotFocus(object sender, RoutedEventArgs e) //has access to the final page arrays for uploading existing and determining the mask to be used
        {
            //If a new tolerance gotfocus if hit will set to car index and select the first tab
            if (profilesTab.UserLoaded && newTolerance)
            {
                // The flag is cleared first, so a second GotFocus during the work below does not
                // start the load again.
                newTolerance = false;
                CarCmbBox.SelectedIndex = 0;
                // Index 1 is the first door tab. Index 0 sits before the door tabs.
                ToleranceTabs.SelectedIndex = 1; //This is located below the door tabs that dynamically appear
            }
            else
            {
                if (newTolerance)
                {
                    newTolerance = false;
                    // CycleTols runs on a worker thread and marshals each tab change through
                    // Dispatcher.Invoke. The await holds the rest of this handler until every model
                    // and tab has been visited, so SelectActiveTolTab runs on the final state.
                    Task task = Task.Factory.StartNew(() =>
                    {
                        bool check = CycleTols();
                    });
                    await task;
                    SelectActiveTolTab();
                }

                if (GoBack)
                {
                    // The flag is cleared before the 2 s pause, so this branch runs once per
                    // request.
                    GoBack = false; //Unset Go Back Variable for User

                    //ProgressBar off and needOperators back on
                    System.Threading.Thread.Sleep(2000); //Hacking into a solution to ensure the split second display of switching between tolerances isn't shown
                                                         //The Gotfocus funcationality of the tabTolerances will cycle so fast that when importing an existing model it will state the new profile that should be loaded before it starts running the import
                                                         //So in this scenario the cycle will happen on each tolerance, then come back and update the screen.
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        // The splash stays up through the pause, so the fast tab switching of the
                        // import is not seen.
                        ShowModelsSplash(false);
                    }));

                    // Only non-admin users are sent back to the first main tab. Low-level admins
                    // stay where they are.
                    if (!LowLevelAdmin)
                    {
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            MainTabControl.SelectedIndex = 0;
                        }));
                    }
                }
                // This is cleared on every pass through this branch, whatever the other flags
                // were.
                initialtabtol = false;
            }
        }
        #endregion

        /// <summary>
        /// This selects the first visible tab in the order No, LF, LR, RF, RR, HD, TK, giving
        /// indexes 0 to 6. That is the tab order, not the check order. Nothing happens if NoDoorTab
        /// does not exist yet.
        /// </summary>
        private void SelectActiveTolTab()
        {
            // At start-up the handler that calls this runs on a pool thread; the tabs are read on the UI thread.
            if (!Application.Current.Dispatcher.CheckAccess())
            {
                Application.Current.Dispatcher.Invoke(new Action(SelectActiveTolTab));
                return;
            }
            //for 4 Doors - Upload Existing Models Specific
            if (NoDoorTab != null)
            {
                if (NoDoorTab.Visibility == Visibility.Visible)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        ToleranceTabs.SelectedIndex = 0;
                    }));
                }
                else if (LFDoorTab.Visibility == Visibility.Visible)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        ToleranceTabs.SelectedIndex = 1;
                    }));
                }
                else if (LRDoorTab.Visibility == Visibility.Visible)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        ToleranceTabs.SelectedIndex = 2;
                    }));
                }
                else if (RFDoorTab.Visibility == Visibility.Visible)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        ToleranceTabs.SelectedIndex = 3;
                    }));
                }
                else if (RRDoorTab.Visibility == Visibility.Visible)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        ToleranceTabs.SelectedIndex = 4;
                    }));
                }
                else if (HDDoorTab.Visibility == Visibility.Visible)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        ToleranceTabs.SelectedIndex = 5;
                    }));
                }
                else if (TKDoorTab.Visibility == Visibility.Visible)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        ToleranceTabs.SelectedIndex = 6;
                    }));
                }

            }
        }
        /// <summary>
        /// This is fire-and-forget: the task is not awaited and returns at once. It visits tabs
        /// 0-6, then sets the model and tab passed in. That is nine steps at 70 ms each, about 630
        /// ms in total.
        /// </summary>
        private void CycleCarTols(int index = 0, int tabindex = 0)
        {
            int DelayTime = 70; //Set in variable so you can change it easier
            // The list is rebuilt before cycling, so repeated calls do not register a grid twice.
            ClearGridsList();
            AddGridsToGridList();
            // Each change goes through Dispatcher.Invoke because the task runs off the UI thread.
            Task task = Task.Factory.StartNew(() =>
            {
                System.Threading.Thread.Sleep(DelayTime);
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    ToleranceTabs.SelectedIndex = 0;
                }));

                System.Threading.Thread.Sleep(DelayTime);
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    ToleranceTabs.SelectedIndex = 1;
                }));

                System.Threading.Thread.Sleep(DelayTime);
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    ToleranceTabs.SelectedIndex = 2;
                }));

                System.Threading.Thread.Sleep(DelayTime);
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    ToleranceTabs.SelectedIndex = 3;
                }));

                System.Threading.Thread.Sleep(DelayTime);
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    ToleranceTabs.SelectedIndex = 4;
                }));

                System.Threading.Thread.Sleep(DelayTime);
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    ToleranceTabs.SelectedIndex = 5;
                }));

                System.Threading.Thread.Sleep(DelayTime);
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    ToleranceTabs.SelectedIndex = 6;
                }));

                System.Threading.Thread.Sleep(DelayTime);
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    // The model is restored only after every tab has been shown once.
                    CarCmbBox.SelectedIndex = index;

                }));

                System.Threading.Thread.Sleep(DelayTime);
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    ToleranceTabs.SelectedIndex = tabindex;

                }));
            });
        }

        /// <summary>
        /// This visits every model and, inside it, every tolerance tab, pausing DelayTime between
        /// changes so each tab can load its content. For example, 3 models and 7 tabs take about 3
        /// × (50 + 50 + 7 × 50) = 1350 ms. It always returns true.
        /// </summary>
        private Boolean CycleTols(int index = 0)
        {
            int DelayTime = 50; //Set in variable so you can change it easier
            ClearGridsList();
            AddGridsToGridList();
            //Get count of the items for the dropdown 
            int ItemCount = Application.Current.Dispatcher.Invoke(() => CarCmbBox.Items.Count);

            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // This switches the main tab control to index 3 so the tolerance tabs are on
                // screen while cycling.
                MainTabControl.SelectedIndex = 3; //3 original was 2
            }));

            for (int i = 0; i < ItemCount; i++)
            {
                System.Threading.Thread.Sleep(DelayTime);
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    // Invoke is synchronous, so the lambda reads i before the loop moves on.
                    CarCmbBox.SelectedIndex = i;
                }));

                System.Threading.Thread.Sleep(DelayTime);

                for (int j = 0; j < Application.Current.Dispatcher.Invoke(() => ToleranceTabs.Items.Count); j++)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        // As above, j is read during the synchronous Invoke, before it changes.
                        ToleranceTabs.SelectedIndex = j;
                    }));
                    System.Threading.Thread.Sleep(DelayTime);
                }
            }

            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // The model given by index is reselected at the end, and it defaults to the first.
                CarCmbBox.SelectedIndex = index;
            }));

            return true;
        }

        /// <summary>
        /// The sheets are written only if SaveValues passes its checks. If it fails, the user has
        /// already been notified, so only a log line is written here.
        /// </summary>
        private void BtnSaveTolerances_Click(object sender, RoutedEventArgs e)
        {
            bool success1 = SaveValues();
            if (success1)
            {
                // TolManager.Save reports failure through its return value, and both outcomes are
                // shown to the user.
                bool success2 = TheViewModel.TolManager.Save();
                if (success2)
                {
                    DXMessageBox.Show("File Saved");
                    Console.WriteLine("Successfully Saved Tolerance Sheets");
                }
                if (!success2)
                {
                    DXMessageBox.Show("There was an error saving your file.");
                    Console.WriteLine("Failed To Save Tolerance sheets");
                }

            }
            else
            {
                Console.WriteLine("Tolerance Values Did Not Pass Prerequisite, User Notified");
            }
        }
    }
}
