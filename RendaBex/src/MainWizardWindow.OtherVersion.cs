/*
 * Code-behind for the wizard's main window; it keeps no data of its own and reads and writes the
 * view model found in its DataContext. Most handlers pass UI events on to that view model: axis
 * selection sets expander states, setting and data changes post status messages and redraw graph
 * colors, and remote defaults lock several controls. Other handlers act on the window itself,
 * resizing grid rows and columns from three toggle buttons, resetting and re-zooming four
 * coordinate graphs, and opening a log folder. The checkbox handlers add or remove modules in the
 * view model's AddedPLSControls collection and copy each checkbox state into the module's IsInUse.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using RendaBex.Views;
using CalvoMex;
using DevExpress.Xpf.Core;
using ComboBox = System.Windows.Controls.ComboBox;
using CheckBox = System.Windows.Controls.CheckBox;
using CalvoMex.Logging;
using RendaBex.ViewModel;
using RendaBex.Core;
using RendaBex.Core.Interface.PLSControls;
using MessageBox = System.Windows.MessageBox;
using RendaBex.Properties;
using System.Windows.Forms;
using Microsoft.Win32;
using System.IO;
using CalvoMex.Comms;
using Application = System.Windows.Application;
using RendaBex.Core.Interface.UserControls;
using System.Diagnostics;
using RendaBex.Model;

namespace RendaBex
{
    /// <summary>
    /// Interaction logic for MainWizardWindow.xaml. The ViewModel for this View is the MainWizardViewModel. The UI that this is the code behind interacts with
    /// Is 6.0 PLS Wizard
    /// </summary>
    public partial class MainWizardWindow : DXWindow
    {

        #region private definitions

        /// <summary>
        /// our view model to interact with, created by the wizard
        /// </summary>
        private ViewModel.ViewModel TheViewModel { get { return this.DataContext as RendaBex.ViewModel.ViewModel ; } }

        /// <summary>
        /// add module window, used to add more modules to the UI dynamically
        /// </summary>
        private AddModuleWindow addModuleWindow;

        #endregion

        #region Window Load Events

        /// <summary>
        /// creates a new main wizard window (UI)
        /// 
        /// this needs a view model such as the MainWizardViewModel to interact with or else it is useless,
        /// for examples of this, see MainWindow.xaml.cs from PLSAlignment
        /// </summary>
        public MainWizardWindow()         
        {
            InitializeComponent();            

            // All three toggles start unchecked, and each Toggle_ method is then called directly
            // with its default null arguments, so the grids open in their auto-sized layout
            // whatever sizes the XAML declared.
            Toggler_Main.IsChecked = false;
            Toggler_Graphs.IsChecked = false;
            Toggler_Analysis.IsChecked = false;

            Toggle_Main();
            Toggle_Graphs();
            Toggle_Analysis();
        }

        #endregion

        #region UI Events - Open New Window


        private void AddModule(object sender, EventArgs e)
        {
            // Only one add-module window is kept in the field: a window opened earlier is closed
            // before the new one replaces it, so repeated clicks do not stack windows.
            if (addModuleWindow != null)
            {
                addModuleWindow.Close();
            }
           

            addModuleWindow = new AddModuleWindow();
            // The new window is given this window's view model, so it works on the same data as
            // the wizard.
            addModuleWindow.DataContext = TheViewModel;
            addModuleWindow.Show();
        }

        /// <summary>
        /// this event opens the current log folder, falling back to the configured log folders
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void OpenLogFolder(object sender, EventArgs e)
        {
            // The directory checks and Process.Start run on a thread-pool thread, so a slow or
            // unreachable network path does not hold up the UI thread.
            await Task.Run(() =>
            {
                // The three configured paths are the fallbacks, tried after the logger's current
                // path in the order network path, LogPath, then EZ96 path.
                string PathHCG = Dashboard_SM.Settings["LogPath"];
                string PathNet = Dashboard_SM.Settings["NetworkLogPath"];
                string Path96 = Dashboard_SM.Settings["EZ96LogPath"];

                // Nothing opens when there is no default logger or its current path is blank; the
                // configured paths are tried only when a current path is set but that directory
                // does not exist.
                if (ProxyLogger.Default == null || string.IsNullOrWhiteSpace(ProxyLogger.Default.CurrentLogPath))
                    return;

                if (Directory.Exists(ProxyLogger.Default.CurrentLogPath))
                {
                    // Process.Start with a directory path opens it in the shell's file browser; if
                    // no candidate directory exists, nothing is opened.
                    Process.Start(ProxyLogger.Default.CurrentLogPath);
                }

                else if (Directory.Exists(PathNet))
                {
                    Process.Start(PathNet);
                }

                else if (Directory.Exists(PathHCG))
                {
                    Process.Start(PathHCG);
                }

                else if (Directory.Exists(Path96))
                {
                    Process.Start(Path96);
                }
            });
        }
       
        #endregion

        #region UI Events
        /// <summary>
        /// this event happens when the coordinate graph zero button is clicked,
        /// it moves the bottom right corner of the body graph to its zero position
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void btnCoordZero_Click(object sender, EventArgs e)
        {
            // All four graphs are reset to their default zoom and pan first, so the reset applies
            // even when the wizard status tab stops the rest of the handler.
            BottomRightCoordinateGraph.CoordinateGraph.ResetZoomAndPan();
            TopRightCoordinateGraph.CoordinateGraph.ResetZoomAndPan();
            BottomLeftCoordinateGraph.CoordinateGraph.ResetZoomAndPan();
            TopLeftCoordinateGraph.CoordinateGraph.ResetZoomAndPan();

            // if its on the wizard status tab, get out
            if (System.Windows.Controls.TabControl.GetIsSelected(WizardStatus) == true)
            {
                return;
            }

            else
            {
                // Each of the four graphs gets the same ten ZoomIn steps, starting from the reset
                // state just applied.
                for (int i = 0; i < 10; i++)
                {
                    {
                        BottomRightCoordinateGraph.CoordinateGraph.ZoomIn();
                        BottomLeftCoordinateGraph.CoordinateGraph.ZoomIn();
                        TopLeftCoordinateGraph.CoordinateGraph.ZoomIn();
                        TopRightCoordinateGraph.CoordinateGraph.ZoomIn();
                    }
                }

                // The pans are queued on the dispatcher and awaited one batch at a time, so every
                // PanLeft finishes before any PanBottom runs, and both come after the zoom steps.
                await Dispatcher.InvokeAsync(() =>
                {
                    BottomRightCoordinateGraph.CoordinateGraph.PanLeft();
                    BottomLeftCoordinateGraph.CoordinateGraph.PanLeft();
                    TopLeftCoordinateGraph.CoordinateGraph.PanLeft();
                    TopRightCoordinateGraph.CoordinateGraph.PanLeft();
                });

                await Dispatcher.InvokeAsync(() =>
                {
                    BottomRightCoordinateGraph.CoordinateGraph.PanBottom();
                    BottomLeftCoordinateGraph.CoordinateGraph.PanBottom();
                    TopLeftCoordinateGraph.CoordinateGraph.PanBottom();
                    TopRightCoordinateGraph.CoordinateGraph.PanBottom();
                });
            }
        }

        #endregion

        #region Data Changed Events
        /// <summary>
        /// this event happens when a dimension gets added or removed.
        /// It updates the Dimensions engineering description
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UpdateView_DataChanged(object sender, EventArgs e)
        {
            try
            {
                // Dispatcher.Invoke blocks the caller until the work has run on the UI thread, so
                // this handler can be raised from a background thread.
                Dispatcher.Invoke(new Action(() =>
                {
                    // Graph colors are redrawn only when the reportable data is production data;
                    // the status message is posted in every case.
                    if (TheViewModel.SettingManager.Setting.ReportableData == ReportableType.ProductionData)
                        TheViewModel.SettingManager.Setting.RedrawGraphColors();

                    // The status text names the PlsControl type and the Name of the PLSControls
                    // that raised the event.
                    TheViewModel.UpdateStatus($"Updating view for {(sender as object == null ? "" : (sender as PLSControls).PlsControl.GetType().Name)} {(sender as PLSControls).Name} ", Brushes.Blue);
                }));
            }
            catch (Exception errr)
            {
                // Failures from the redraw or the status update are logged and not rethrown, so
                // they do not reach whatever raised the event.
                Log.Error(errr.ToString());
            }
        }

        /// <summary>
        /// this event gets called when the wizard changes which axes are being displayed from the first axes tab to a later one (like axes 2 3 4 5) 
        /// it UI shows only the UI components that are needed by the wizard based on the selection
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListenForAxisChanges(object sender, EventArgs e)
        {
            // Nothing happens until a view model is attached, and only senders that are Axis
            // instances are handled.
            if (TheViewModel != null)
            {

                if (sender is Axis axis)
                {
                    // Axis 1 collapses the expanders for axes 2 to 5, and axes 2 to 5 each expand
                    // their own expander and collapse the others; for example, axis 4 leaves only
                    // Axis_4 expanded. Numbers outside 1 to 5 change no expander.
                    switch (axis.Number)
                    {
                        case 1:
                            TheViewModel.Axis_2.PreferredExpanderState = ExpanderState.Collapsed;
                            TheViewModel.Axis_3.PreferredExpanderState = ExpanderState.Collapsed;
                            TheViewModel.Axis_4.PreferredExpanderState = ExpanderState.Collapsed;
                            TheViewModel.Axis_5.PreferredExpanderState = ExpanderState.Collapsed;
                            break;
                        case 2:
                            TheViewModel.Axis_2.PreferredExpanderState = ExpanderState.Expanded;
                            TheViewModel.Axis_3.PreferredExpanderState = ExpanderState.Collapsed;
                            TheViewModel.Axis_4.PreferredExpanderState = ExpanderState.Collapsed;
                            TheViewModel.Axis_5.PreferredExpanderState = ExpanderState.Collapsed;
                            break;
                        case 3:
                            TheViewModel.Axis_2.PreferredExpanderState = ExpanderState.Collapsed;
                            TheViewModel.Axis_3.PreferredExpanderState = ExpanderState.Expanded;
                            TheViewModel.Axis_4.PreferredExpanderState = ExpanderState.Collapsed;
                            TheViewModel.Axis_5.PreferredExpanderState = ExpanderState.Collapsed;
                            // For axes 3, 4 and 5 the selected axis is set to Axis_2's axis, not
                            // to the axis that raised the event; axes 1 and 2 leave SelectedAxis
                            // as it was.
                            TheViewModel.SelectedAxis = TheViewModel.Axis_2.Axis;
                            break;
                        case 4:
                            TheViewModel.Axis_2.PreferredExpanderState = ExpanderState.Collapsed;
                            TheViewModel.Axis_3.PreferredExpanderState = ExpanderState.Collapsed;
                            TheViewModel.Axis_4.PreferredExpanderState = ExpanderState.Expanded;
                            TheViewModel.Axis_5.PreferredExpanderState = ExpanderState.Collapsed;
                            TheViewModel.SelectedAxis = TheViewModel.Axis_2.Axis;
                            break;
                        case 5:
                            TheViewModel.Axis_2.PreferredExpanderState = ExpanderState.Collapsed;
                            TheViewModel.Axis_3.PreferredExpanderState = ExpanderState.Collapsed;
                            TheViewModel.Axis_4.PreferredExpanderState = ExpanderState.Collapsed;
                            TheViewModel.Axis_5.PreferredExpanderState = ExpanderState.Expanded;
                            TheViewModel.SelectedAxis = TheViewModel.Axis_2.Axis;
                            break;
                    }

               
                    // For any axis number, the home flag is then set on all four of axes 2 to 5.
                    TheViewModel.Axis_2.IsHomeSet = true;
                    TheViewModel.Axis_3.IsHomeSet = true;
                    TheViewModel.Axis_4.IsHomeSet = true;
                    TheViewModel.Axis_5.IsHomeSet = true;
                }


            }

        }
        #endregion

        #region UI Events for Axis
        /// <summary>
        /// this even handles setting up the wizards remote defaults based on what the Client is supposed to use. 
        /// It essentially disables most of the settings in the UI
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RemoteDefaults_Checked(object sender, EventArgs e)
        {
            // Nothing changes unless the client is configured for remote usage.
            if (TheViewModel.ClientData.ClientAppUsage == ClientConfiguration.AppUsage.Remote)
            {
                TheViewModel.SettingManager.Setting.RemoteDefaults();
                // The start/stop option takes the second entry (index 1) of
                // Measurements_Start_StopList, so that list needs at least two entries at this
                // point.
                TheViewModel.Measurements_TabAdd.StartStopCustomOptions = TheViewModel.Measurements_Start_StopList[1];

                // These four controls are disabled, and this handler never enables them again.
                sldSpotDuration.IsEnabled = false;
                SnapshotSendRaw.IsEnabled = false;
                SnapshotSendTxt.IsEnabled = false;
                SensitivityCombo.IsEnabled = false;
            }
        }

        /// <summary>
        /// This events gets called when a setting changes. It updates all the dependant controls
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UpdateView_SettingChanged(object sender, SettingChangedEventArgs e)
        {
            // Only the name of the changed setting is passed on; the setting object works out
            // which dependent values to refresh from that name.
            TheViewModel.SettingManager.Setting.UpdateSettings(e.SettingName);
        }

        /// <summary>
        /// This gets called when the cancel button is clicked. It cancels the wizard
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            var results = DevExpress.Xpf.Core.DXMessageBox.Show("Close wizard without exporting settings?", "Closing wizard",
                System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question);

            // The window closes only on Yes; No leaves the wizard open with its settings as they
            // were.
            if (results == MessageBoxResult.Yes)
            {
                // if anything needs to do anything in a closing event, do it here
                Close();
            }
        }
        #endregion

        #region Menu Events
        /// <summary>
        /// this event happens when execute is clicked in the test tab.
        /// 
        /// NOT USED
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void btnTestExec_Click(object sender, RoutedEventArgs e)
        {
        }
        #endregion

        #region Graphing Controls
        /// <summary>
        /// This event occurs when the color of a dimension is changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DimensionLine_DataChanged(object sender, EventArgs e)
        {
            try
            {
                // Events that arrive before the view model or the dispatcher exist are ignored.
                if (TheViewModel != null && Dispatcher != null)
                {
                    // The status text is set on the UI thread, while RedrawGraphColors below runs
                    // on whichever thread raised the event.
                    Dispatcher.Invoke(() => { TheViewModel.UpdateStatus("Redrawing Graph Colors!", Brushes.Blue); });
                    if (TheViewModel.SettingManager.Setting.ReportableData == ReportableType.ProductionData)
                    {
                        TheViewModel.SettingManager.Setting.RedrawGraphColors();
                    }
                }
            }
            catch (Exception errr)
            {
                Log.Error(errr.ToString());
            }
        }
        #endregion

        #region UI Toggles
        private void Toggle_Main(object sender = null, RoutedEventArgs e = null)
        {
            // IsChecked is a nullable bool, so an indeterminate toggle matches neither branch and
            // leaves the sizes as they are.
            if (Toggler_Main.IsChecked == false)
            {
                // Unchecked, row 1 and column 1 size to their content; checked, both take the
                // remaining space as 1* star sizes.
                theMainGrid.RowDefinitions[1].Height = GridLength.Auto;
                theMainGrid.ColumnDefinitions[1].Width = GridLength.Auto;
            }

            if (Toggler_Main.IsChecked == true)
            {
                theMainGrid.ColumnDefinitions[1].Width = new GridLength(1, GridUnitType.Star);
                theMainGrid.RowDefinitions[1].Height = new GridLength(1, GridUnitType.Star);
            }
        }
        private void Toggle_Graphs(object sender = null, RoutedEventArgs e = null)
        {
            // graphGrid follows the same pattern as Toggle_Main, on its own row 1 and column 1.
            if (Toggler_Graphs.IsChecked == false)
            {
                graphGrid.RowDefinitions[1].Height = GridLength.Auto;
                graphGrid.ColumnDefinitions[1].Width = GridLength.Auto;
            }

            if (Toggler_Graphs.IsChecked == true)
            {
                graphGrid.RowDefinitions[1].Height = new GridLength(1, GridUnitType.Star);
                graphGrid.ColumnDefinitions[1].Width = new GridLength(1, GridUnitType.Star);
            }
        }

        private void Toggle_Analysis(object sender = null, RoutedEventArgs e = null)
        {
            // Analysis resizes three rows and no column; when checked, rows 0 to 2 are each 1*, so
            // they share the height equally.
            if (Toggler_Analysis.IsChecked == false)
            {
                Analysis.RowDefinitions[0].Height = GridLength.Auto;
                Analysis.RowDefinitions[1].Height = GridLength.Auto;
                Analysis.RowDefinitions[2].Height = GridLength.Auto;
            }

            if (Toggler_Analysis.IsChecked == true)
            {
                Analysis.RowDefinitions[0].Height = new GridLength(1, GridUnitType.Star);
                Analysis.RowDefinitions[1].Height = new GridLength(1, GridUnitType.Star);
                Analysis.RowDefinitions[2].Height = new GridLength(1, GridUnitType.Star);
            }
        }
        #endregion

        

        #region UI Helpers
        /// <summary>
        /// this event looks for scanners attached to the computer, this is used for testing and put into other events later
        /// 
        /// NOT USED
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSearchForScanner_Click(object sender, RoutedEventArgs e)
        {
            // Scanners are counted for the selected scanner type only; any other type name, or
            // barcode input turned off, leaves the count at zero and shows the not-found panel.
            int scanners = 0;
            try
            {
                if (TheViewModel.SettingManager.Setting.InputIsBarcode)
                {
                    switch (TheViewModel.SettingManager.Setting.SelectedScanner)
                    {
                        case "Zebra Scanner":
                            // Each scanner type has its own catch, so a driver error is written to
                            // the console and counts as no scanner found instead of reaching the
                            // outer catch.
                            try
                            {
                                CalvoMex.BarcodeInput.Scanner.ZebraScannerManager zm = new CalvoMex.BarcodeInput.Scanner.ZebraScannerManager();
                                scanners += zm.GetScanners().Count();
                            }
                            catch (Exception er)
                            {
                                Console.WriteLine(er.ToString());
                            }
                            break;
                        case "ToughBook Scanner":
                            try
                            {
                                CalvoMex.BarcodeInput.Scanner.ToughBookManager tm = new CalvoMex.BarcodeInput.Scanner.ToughBookManager();
                                tm.InitateScanners();
                                scanners += tm.GetScannerCount();
                            }
                            catch (Exception er)
                            {
                                Console.WriteLine(er.ToString());
                            }
                            break;
                        case "COM Scanner":
                            try
                            {
                                // A blank COM string shows an invalid-port message without trying
                                // to connect, and a failed connection shows a failure message; in
                                // both cases the count stays zero.
                                if (!string.IsNullOrWhiteSpace(TheViewModel.SettingManager.Setting.SelectedScannerComString))
                                {
                                    var results = TheViewModel.SettingManager.AttemptScannerCOMConnect();
                                    if (results) scanners += 1;
                                    else DevExpress.Xpf.Core.DXMessageBox.Show("Failure to connect to scanner", "Failed Connection", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                                }
                                else
                                {
                                    DevExpress.Xpf.Core.DXMessageBox.Show("COM Port not valid.", "Invalid COM Port", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                                }
                            }
                            catch (Exception er)
                            {
                                Console.WriteLine(er.ToString());
                            }
                            break;
                    }
                }
                if (scanners > 0)
                {
                    // A count of one or more makes the found panel visible; the panel change is
                    // run through the application dispatcher on the UI thread.
                    Application.Current.Dispatcher.Invoke(new Action(() => { stackFound.Visibility = Visibility.Visible; }));
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(new Action(() => { stackNotFound.Visibility = Visibility.Visible; }));
                }
            }
            catch (Exception er)
            {
                // An error outside the per-type catches, such as a missing view model, also ends
                // with the not-found panel shown.
                Console.WriteLine(er.ToString());
                stackNotFound.Visibility = Visibility.Visible;
            }
        }

            #endregion

        // ComboBox (main window)
        ObservableCollection<PlsControls> _controls;

        /// <summary>
        /// Copies the checkbox state into the module's IsInUse, then removes the module, taken from
        /// the checkbox's DataContext, from AddedPLSControls whatever that state is.
        /// </summary>
        private void RemoveFromUsed_checked(object sender, RoutedEventArgs e)
        {
            if (sender is CheckBox)
            {
                // _controls is fetched again from the view model on every event, so it points at
                // the current AddedPLSControls collection and not at one kept from an earlier
                // event.
                _controls = (TheViewModel.AddedPLSControls as ObservableCollection<PlsControls>);
                PlsControls control = ((FrameworkElement)sender).DataContext as PlsControls;
                CheckBox cb = (sender as CheckBox);
                control.IsInUse = (bool)cb.IsChecked;
                _controls.Remove(control);
            }
        }


        private void ModuleCheckedGetFocus_Checked(object sender, RoutedEventArgs e)
        {

            if (sender is CheckBox)
            {
                _controls = (TheViewModel.AddedPLSControls as ObservableCollection<PlsControls>);
                
                PlsControls control = ((FrameworkElement)sender).DataContext as PlsControls;

                CheckBox cb = (sender as CheckBox);

                control.IsInUse = (bool)cb.IsChecked;
                // The Contains check keeps each module in the collection at most once when its
                // checkbox is checked again.
                if (!_controls.Contains(control))
                {
                    _controls.Add(control);
                }
            }
        }

        //Combobox below graphs view
        private void ModuleCheckedGetFocusGraphs_Checked(object sender, RoutedEventArgs e)
        {

            // Same add logic as the main-window combo box, for the checkboxes below the graphs
            // view; both write into the same AddedPLSControls collection.
            if (sender is CheckBox)
            {
                _controls = (TheViewModel.AddedPLSControls as ObservableCollection<PlsControls>);
                
                PlsControls control = ((FrameworkElement)sender).DataContext as PlsControls;

                CheckBox cb = (sender as CheckBox);

                control.IsInUse = (bool)cb.IsChecked;
                if (!_controls.Contains(control))
                {
                    _controls.Add(control);
                }
            }
        }

        //Checkbox below graphs view 
        private void RemoveFromUsedGraphs_Checked(object sender, RoutedEventArgs e)
        {
            // Mirrors RemoveFromUsed_checked, so removing a module here also removes it from the
            // collection the main-window combo box uses.
            if (sender is CheckBox)
            {
                _controls = (TheViewModel.AddedPLSControls as ObservableCollection<PlsControls>);

                PlsControls control = ((FrameworkElement)sender).DataContext as PlsControls;

                CheckBox cb = (sender as CheckBox);
                control.IsInUse = (bool)cb.IsChecked;
                _controls.Remove(control);
            }
        }
    }
}
