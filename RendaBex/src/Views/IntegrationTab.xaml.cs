/*
 * Code-behind for the integration settings tab, which sets up barcode scanner input and export
 * folders by writing into the view model's setting object. The scanner search counts devices for
 * the selected scanner type and shows either the found or the not-found panel. The export buttons
 * either reset a path to its default through the view model or let the user pick a folder with a
 * folder browser. The view model reference is read once from DataContext in the constructor and
 * kept in a field used by every handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using RendaBex.Model;
using RendaBex.ViewModel;
using DevExpress.Xpf.Charts;
using RendaBex.Core.Interface.UserControls;

namespace RendaBex.Views
{
    /// <summary>
    /// Interaction logic for IntegrationTab.xaml
    /// </summary>
    public partial class IntegrationTab : UserControl
    {
        RendaBex.ViewModel.ViewModel TheViewModel;

        List<CalvoMex.BarcodeInput.Scanner.BarcodeScanner> Scanners = new List<CalvoMex.BarcodeInput.Scanner.BarcodeScanner>();

        public IntegrationTab()
        {
            InitializeComponent();
            // TheViewModel is captured right after InitializeComponent and is not refreshed if
            // DataContext changes later.
            TheViewModel = this.DataContext as RendaBex.ViewModel.ViewModel;
        }

        private void comport_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The null check also covers selection changes raised while InitializeComponent runs,
            // before TheViewModel has been assigned.
            if (TheViewModel != null)
            {
                TheViewModel.SettingManager.Setting.UpdateComPort();
            }
        }

        private void btnSearchForScanner_Click(object sender, RoutedEventArgs e)
        {
            // Counting follows the selected scanner type; an unknown type or barcode input turned
            // off leaves zero, which shows the not-found panel.
            int scanners = 0;
            try
            {
                if (TheViewModel.SettingManager.Setting.InputIsBarcode)
                {
                    switch (TheViewModel.SettingManager.Setting.SelectedScanner)
                    {
                        case "Zebra Scanner":
                            // Each type's own catch writes the error to the console and leaves the
                            // count unchanged, so a driver failure shows as not found.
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
                                // The ToughBook manager is initiated before its scanner count is
                                // read.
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
                                // to connect, a failed connection shows a failure message, and
                                // only a successful connection counts one scanner.
                                if (!string.IsNullOrWhiteSpace(TheViewModel.SettingManager.Setting.SelectedScannerComString))
                                {
                                    if (TheViewModel.SettingManager.AttemptScannerCOMConnect()) scanners += 1;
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
                // Only the matching panel is shown; the other is collapsed.
                if (scanners > 0)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() => { stackNotFound.Visibility = Visibility.Collapsed; stackFound.Visibility = Visibility.Visible; }));
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(new Action(() => { stackFound.Visibility = Visibility.Collapsed; stackNotFound.Visibility = Visibility.Visible; }));
                }
            }
            catch (Exception er)
            {
                // When something outside the per-type catches fails, the found panel is hidden and
                // the not-found panel shown, set directly on the current thread.
                Console.WriteLine(er.ToString());
                stackFound.Visibility = Visibility.Collapsed;
                stackNotFound.Visibility = Visibility.Visible;
            }
        }

        #region Export Controls

        private void btnDefExpIns_Click(object sender, RoutedEventArgs e)
        {
            TheViewModel.SetExportPathToDefaultIns();
        }

        private void btnSearchExportInsPath_Click(object sender, RoutedEventArgs e)
        {
            // Only an OK result writes the chosen folder; cancelling keeps the existing inspect
            // export path.
            System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog();
            System.Windows.Forms.DialogResult result;

            result = dlg.ShowDialog();

            if (result == System.Windows.Forms.DialogResult.OK)
            {
                TheViewModel.SettingManager.Setting.ExportInspPath = dlg.SelectedPath;                
            }
        }

        private void btnDefExp_Click(object sender, RoutedEventArgs e)
        {
            TheViewModel.SetExportPathToDefault();
        }

        private void btnDefExpTxt_Click(object sender, RoutedEventArgs e)
        {
            TheViewModel.SetTxtExportPathToDefault();
        }

        private void btnSearchCSVExportPath_Click(object sender, RoutedEventArgs e)
        {
            // The chosen folder is written to ExportPath, and only on OK.
            System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog();
            System.Windows.Forms.DialogResult result;

            result = dlg.ShowDialog();

            if (result == System.Windows.Forms.DialogResult.OK)
            {
                TheViewModel.SettingManager.Setting.ExportPath = dlg.SelectedPath;
            }
        }

        private void btnSearchExportPath_Click(object sender, RoutedEventArgs e)
        {
            // This picker writes TxtExportPath, while the CSV picker above writes ExportPath.
            System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog();
            System.Windows.Forms.DialogResult result;

            result = dlg.ShowDialog();

            if (result == System.Windows.Forms.DialogResult.OK)
            {
                TheViewModel.SettingManager.Setting.TxtExportPath = dlg.SelectedPath;
            }
        }

        #endregion


        private void btnExampleQDA_Click(object sender, RoutedEventArgs e)
        {
            // The example window is modal, so this handler returns only after it closes.
            new ExampleQDAWindow().ShowDialog();
        }

        private void EditInspect_Click(object sender, RoutedEventArgs e)
        {
            TheViewModel.EditInspectString();
        }
    }
}
