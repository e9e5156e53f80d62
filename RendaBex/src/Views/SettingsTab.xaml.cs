using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media;
using DevExpress.Xpf.Core;
using RendaBex.ViewModel;

namespace RendaBex.Views
{
    /// <summary>
    /// Interaction logic for SettingsTab.xaml
    /// </summary>
    public partial class SettingsTab : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// The user changed the connection type, if this property is changed.  
        /// Used so that we don't auto-save on 1st load
        /// </summary>
        public bool UserInControl = false;


        /// <summary>
        /// Resolved once when the control is built. The forwarding handlers below need the main
        /// window to be a MainWizardWindow by then; otherwise this stays null.
        /// </summary>
        MainWizardWindow parentWindow = System.Windows.Application.Current.MainWindow as MainWizardWindow;

        private ViewModel.ViewModel TheViewModel;

        // Selected door index as it was before the list handled the last key press.
        private int doorIndexBeforeKey = -1;

        public SettingsTab()
        {
            InitializeComponent();
            LVDoorOrder.PreviewKeyDown += (s, ev) => doorIndexBeforeKey = LVDoorOrder.SelectedIndex;
            // Read once here, so a DataContext assigned after construction is never seen by the
            // handlers below.
            TheViewModel = this.DataContext as ViewModel.ViewModel;
        }

        /// <summary>
        /// Wired to the box's Click (the box shows the current state, so its Checked would fire on
        /// load). Each tick or untick asks to flip the startup state for the serial shown in that
        /// row's label.
        /// </summary>
        private void IconChecked(object sender, RoutedEventArgs e)
        {
            var serial = "";
            // Get the serial number from the label
            System.Windows.Controls.StackPanel itemPanel = (StackPanel)((System.Windows.Controls.CheckBox)sender).Parent;
            foreach (System.Windows.Controls.Label label in FindVisualChildren<System.Windows.Controls.Label>(itemPanel))
            {
                // The row template holds one Label bound to the item. If there were more labels,
                // the last one found would win.
                serial = label.Content.ToString();
            }

            // Ask ViewModel to Switch start up
            bool Success = TheViewModel.SettingManager.SwitchStartupForIcon(serial);
            // On failure only a message appears, and the checkbox keeps the state the user just
            // gave it.
            if (!Success)
                DXMessageBox.Show("We encountered problems changing the startup state for " + serial + ". \n\n Please use the Windows control panel to change startup state for this program.");

        }

        /// <summary>
        /// Walks the visual tree depth-first and yields each match before its own descendants.
        /// depObj itself is never tested, and null yields nothing.
        /// </summary>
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

        /// <summary>
        /// Wired to Checked. UserInControl stops the defaults below from overwriting the saved gap
        /// and door mode when the radio is set during load.
        /// </summary>
        private void rbEnergy_Click(object sender, RoutedEventArgs e)
        {
            rbspeed.IsChecked = false;
            rbenergy.IsChecked = true;
            // Checked can fire while InitializeComponent is still parsing, before controls
            // declared later in the XAML are assigned, hence this null test.
            if (rbSpeedPod != null)
                rbSpeedPod.IsChecked = false;
            if (UserInControl)
            {
                //When the user changes Energy, set the Gap to 1 and door thick mode to force
                txtbxGap.Text = "1.00";
                TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.SetDoorMode(false, false);
            }

            if (TheViewModel != null)
            {

                //Velocity, velocity angular and SPEEDPOD mode false
                foreach (RendaBex.Core.Tolerance.CarModelSheet sheet in TheViewModel.TolManager.SelectedWorkbook.CarModelList)
                {
                    // Every sheet in the workbook leaves speed mode, not only the selected car
                    // model.
                    sheet.IsSpeedMode = false;
                }

                //Populate DD if nec.
                TheViewModel.SettingManager.PopulateEnergySpeedUnits();
                cmbSpeed.Items.Refresh();
                // Selecting the first unit raises SelectionChanged when the selection moves.
                // RecalcGapTolBasedOnSelection may then replace the gap text written above.
                cmbSpeed.SelectedIndex = 0;


                cmbForce.IsEnabled = true;
                cmbEnergy.IsEnabled = true;
            }
        }

        /// <summary>
        /// Unlike Speed, SpeedPod keeps the energy and force unit boxes enabled and lets the
        /// workbook change the mode of every model.
        /// </summary>
        private void rbSpeedPod_Click(object sender, RoutedEventArgs e)
        {
            rbenergy.IsChecked =  false;
            rbspeed.IsChecked = false;
            rbSpeedPod.IsChecked = true;
            if (UserInControl)
            {
                //When the user changes to Speedpod, set the Gap to 100 
                txtbxGap.Text = "100.00";
            }
            
            if (TheViewModel != null)
            {
                TheViewModel.TolManager.SelectedWorkbook.SetAllModesToAngularForSpeedPod();

                //Populate DD if nec.
                TheViewModel.SettingManager.PopulateSpeedSpeedUnits();
                cmbSpeed.Items.Refresh();
                cmbSpeed.SelectedIndex = 0;

                //reset units too
                cmbEnergy.IsEnabled = true;
                cmbForce.IsEnabled = true;
            }
        }


        private void rbSpeed_Click(object sender, RoutedEventArgs e)
        {

            // Same guard as in rbEnergy_Click. rbspeed is declared first in the XAML, so its
            // Checked can arrive before the other radios exist.
            if (rbenergy != null)
            {
                rbenergy.IsChecked = false;
                rbspeed.IsChecked = true;
                rbSpeedPod.IsChecked = false;

            }
            if (UserInControl)
            {
                //When the user changes Speed, set the Gap to 100, and door mode to speed
                txtbxGap.Text = "100.00";
            }

            if (TheViewModel != null)
            {
                // Only the selected model gets this door mode. The loop below then sets speed mode
                // on every sheet.
                TheViewModel.TolManager.SelectedWorkbook.SelectedCarModel.SetDoorMode(true, false);

                //Cannot have both velocity and energy, as it will mess up the door thickness slot
                //Signal whichever is not active to flip to speed (if speed is active)
                foreach (RendaBex.Core.Tolerance.CarModelSheet sheet in TheViewModel.TolManager.SelectedWorkbook.CarModelList)
                {
                    sheet.IsSpeedMode = true; 
                }

                //Populate DD if nec.
                TheViewModel.SettingManager.PopulateSpeedSpeedUnits();
                cmbSpeed.Items.Refresh();
                cmbSpeed.SelectedIndex = 0;

                //reset units too
                cmbEnergy.IsEnabled = false;
                cmbForce.IsEnabled = false;


            }
        }

        private void btnDefLogo_Click(object sender, RoutedEventArgs e)
        {
            TheViewModel.SetLogoPathToDefault();
        }

        /// <summary>
        /// Uses the Windows Forms dialog. Cancelling or closing it leaves ClientImage unchanged
        /// because the path stays empty.
        /// </summary>
        private void btnBrowseClientImage_Click(object sender, RoutedEventArgs e)
        {
            //Get everything ready
            string imagePath = "";
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Title = "Select File To Use As Image";
            openFileDialog.Filter = "Image files (*.jpg, *.jpeg, *.jpe, *.jfif, *.png) | *.jpg; *.jpeg; *.jpe; *.jfif; *.png";

            //Show Dialog
            DialogResult result = openFileDialog.ShowDialog();

            //Check result
            if (result == DialogResult.OK)
            {
                imagePath = openFileDialog.FileName;
            }

            //Update settings and textbox
            if (imagePath != "")
            {
                TheViewModel.SettingManager.Setting.ClientImage = imagePath;
            }

        }

        /// <summary>
        /// Handler for cmbSpeed.SelectionChanged. Items are matched by their ToString text, so
        /// labels must read exactly "mm/s", "feet/s", "m/s" or "deg/s"; any other unit leaves the
        /// gap as it is.
        /// </summary>
        public void RecalcGapTolBasedOnSelection(object sender, SelectionChangedEventArgs e)
        {
            System.Windows.Controls.ComboBox cb = (System.Windows.Controls.ComboBox)sender;
            if (cb.SelectedItem == null)
                return;

            var CurrentUnit = cb.SelectedItem.ToString();

            // Only the exact text "0" counts as zero here, so "0.00" is still overwritten.
            // IsChecked != true also covers an indeterminate checkbox.
            if (txtbxGap.Text == "0" && chkGapEnabled.IsChecked != true)
            {
                return; //Don't change if 0 and not enabled
            }
            else
            {
                // For example, choosing mm/s puts 100 in the gap box, and choosing m/s puts .1.
                switch (CurrentUnit)
                {
                    case "mm/s":
                        txtbxGap.Text = "100";
                        break;
                    case "feet/s":
                    case "m/s":
                    case "deg/s":
                        txtbxGap.Text = ".1";
                        break;
                }
            }
        }
        private void btnGoToDoorRadius_Click(object sender, RoutedEventArgs e)
        {
            // Index 3 ties this button to the tab order of MainTabControl; adding or moving tabs
            // changes which tab opens.
            parentWindow.MainTabControl.SelectedIndex = 3;
        }

        /// <summary>
        /// Okay, this is a little different from btton clicks elsewhere, because it's a Tree model, and
        /// those seem to be screwy when changing items since all the collections are Update on fly
        /// The Datacontext does not work too well.  So, we have to do it manually
        /// The biggest thing is that we need to access doorlist directly.
        /// Not the best solution, moves both doors down (by resetting to tabgroup) if clicked while 2nd is selected
        /// Also, all pos everywhere is zero-based
        /// 
        /// MOVING UP
        /// </summary>

        private void SelectedDoorUp_Click(object sender, RoutedEventArgs e)
        {
            // Goes to the 2nd door item if nothing selected
            if (LVDoorOrder.SelectedItem == null)
            {
                // With nothing selected, the second door is picked, so the list needs at least two
                // entries.
                LVDoorOrder.SelectedItem = LVDoorOrder.Items[1];
            }

            //Return if already a hug.
            if (LVDoorOrder.SelectedItem == null)
            {
                return;
            }

            //Shift the index
            LVDoorOrder.SelectedIndex--;

            //Shift the doors up (yes, this is hardcoded). 
            object o = null;
            int x = 0;
            // On the top door the decrement above leaves -1, which clears the selection and moves
            // nothing.
            if (LVDoorOrder.SelectedIndex >= 0)
            {
                o = LVDoorOrder.Items.GetItemAt(LVDoorOrder.SelectedIndex + 1);
                // IndexOf finds the first match, so door names must be unique for the move to hit
                // the right entry.
                x = TheViewModel.SettingManager.DoorList.IndexOf(o.ToString());
                TheViewModel.SettingManager.DoorList.Insert(x - 1, o.ToString());
                // Reads SelectedIndex after the Insert and relies on the selection having followed
                // its item one place down. E.g. [A,B,C] with B selected: the index drops to 0 (A).
                // Inserting B at 0 gives [B,A,B,C], with A now at 1. RemoveAt(2) leaves [B,A,C],
                // and x becomes 0.
                TheViewModel.SettingManager.DoorList.RemoveAt(LVDoorOrder.SelectedIndex + 1);
                x--; //Since we removed an item above it the item index decreased by 1
            }

            // Focus on new selected item.
            if (o != null)
            {
                // Forces containers for the reordered items to be generated, so ContainerFromItem
                // finds one for o.
                LVDoorOrder.UpdateLayout();
                var selected = (ListBoxItem)LVDoorOrder.ItemContainerGenerator.ContainerFromItem(o);
                selected.Focus();

                //Ugly, but forces normal selection highlight (blue-ish)
                var x2 = LVDoorOrder.Items;
                // Selecting by x puts the highlight on the moved door at its new place.
                LVDoorOrder.SelectedIndex = x;
            }



        }

        /// <summary>
        /// MOVING DOWN
        /// </summary>
        private void SelectedDoorDown_Click(object sender, RoutedEventArgs e)
        {
            // Goes to the 1st door item if nothing selected
            if (LVDoorOrder.SelectedItem == null)
            {
                // With nothing selected, the first door is picked, so the list must not be empty.
                LVDoorOrder.SelectedItem = LVDoorOrder.Items[0];
            }

            //Return if already a hug.
            if (LVDoorOrder.SelectedItem == null)
            {
                return;
            }

            //Shift the index
            if (LVDoorOrder.SelectedIndex >= LVDoorOrder.Items.Count - 1)
                return;
            LVDoorOrder.SelectedIndex++;

            //Shift the doors down (yes, this is manual). 
            object o = null;
            int x = 0;
            if (LVDoorOrder.SelectedIndex <= LVDoorOrder.Items.Count - 1)
            {
                o = LVDoorOrder.Items.GetItemAt(LVDoorOrder.SelectedIndex - 1);
                // Door names must be unique here too, since IndexOf returns the first match.
                x = TheViewModel.SettingManager.DoorList.IndexOf(o.ToString());
                string movedDoor = TheViewModel.SettingManager.DoorList[LVDoorOrder.SelectedIndex - 1];
                TheViewModel.SettingManager.DoorList.RemoveAt(LVDoorOrder.SelectedIndex - 1);
                // Relies on the selection moving with its item, here after RemoveAt. E.g. [A,B,C]
                // with A selected: the index rises to 1 (B). Removing A gives [B,C] with B at 0.
                // Inserting A at 1 gives [B,A,C], and x becomes 1.
                TheViewModel.SettingManager.DoorList.Insert(LVDoorOrder.SelectedIndex + 1, movedDoor);
                x++; //Since we removed an item above it the item index decreased by 1
            }

            // Focus on new selected item.
            if (o != null)
            {
                LVDoorOrder.UpdateLayout();
                var selected = (ListBoxItem)LVDoorOrder.ItemContainerGenerator.ContainerFromItem(o);
                selected.Focus();

                //Ugly, but forces normal selection highlight (blue-ish)
                var x2 = LVDoorOrder.Items;
                LVDoorOrder.SelectedIndex = x;
            }
        }

        /// <summary>
        /// Runs on key release, after the ListBox has already moved the selection on key down.
        /// SelectedIndex is therefore treated as already shifted, as the buttons do after their ++
        /// and --.
        /// </summary>
        private void ListBox_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            //Same as the buttons replicated as arrow up and down
            object o = null;
            int x = 0;
            if (e.Key == System.Windows.Input.Key.Up)
            {
                if (LVDoorOrder.SelectedIndex >= 0 && LVDoorOrder.SelectedIndex < doorIndexBeforeKey)
                {
                    o = LVDoorOrder.Items.GetItemAt(LVDoorOrder.SelectedIndex + 1);
                    x = TheViewModel.SettingManager.DoorList.IndexOf(o.ToString());
                    TheViewModel.SettingManager.DoorList.Insert(x - 1, o.ToString());
                    TheViewModel.SettingManager.DoorList.RemoveAt(LVDoorOrder.SelectedIndex + 1);
                    x--; //Since we removed an item above it the item index decreased by 1
                }
            }
            else if (e.Key == System.Windows.Input.Key.Down)
            {
                if (doorIndexBeforeKey >= 0 && LVDoorOrder.SelectedIndex > doorIndexBeforeKey)
                {
                    o = LVDoorOrder.Items.GetItemAt(LVDoorOrder.SelectedIndex - 1);
                    x = TheViewModel.SettingManager.DoorList.IndexOf(o.ToString());
                    string movedDoor = TheViewModel.SettingManager.DoorList[LVDoorOrder.SelectedIndex - 1];
                    TheViewModel.SettingManager.DoorList.RemoveAt(LVDoorOrder.SelectedIndex - 1);
                    TheViewModel.SettingManager.DoorList.Insert(LVDoorOrder.SelectedIndex + 1, movedDoor);
                    x++; //Since we removed an item above it the item index decreased by 1
                }
            }

            // Focus on new selected item.
            if (o != null)
            {
                LVDoorOrder.UpdateLayout();
                var selected = (ListBoxItem)LVDoorOrder.ItemContainerGenerator.ContainerFromItem(o);
                selected.Focus();

                //Ugly, but forces normal selection highlight (blue-ish)
                var x2 = LVDoorOrder.Items;
                LVDoorOrder.SelectedIndex = x;
            }
        }


        //Added to save angle any time it's changed in the module
        //Needed for auto mode
        public void Angle_LostFocus(object sender, RoutedEventArgs e)
        {

            TheViewModel.SettingManager.Setting.SelectedAngleTxt = this.txtAngle.Text;
        }

        /// <summary>
        /// These four angle buttons pass the original sender on to the main window's handlers of
        /// the same name.
        /// </summary>
        public void btnDown_Click(object sender, RoutedEventArgs e)
        {
            parentWindow.btnDown_Click(sender, e);
        }

        public void btnUp_Click(object sender, RoutedEventArgs e)
        {
            parentWindow.btnUp_Click(sender, e);
        }


        public void btnSpeedDown_Click(object sender, RoutedEventArgs e)
        {
            parentWindow.btnSpeedDown_Click(sender, e);
        }

        public void btnSpeedUp_Click(object sender, RoutedEventArgs e)
        {
            parentWindow.btnSpeedUp_Click(sender, e);
        }

    }
}
