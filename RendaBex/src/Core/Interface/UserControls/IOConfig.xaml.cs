/*
 * Shows a window for choosing input and output connections. It reads the input and output flags
 * from the view model's Setting and shows only the matching fields: SQL server address and port,
 * AIS COM port, barcode scanner, CSV/export output and the QDA grid. CheckInputs runs before
 * CheckOutputs, and several controls serve both an input and an output, so each method leaves a
 * shared control visible while the other direction still uses it. Event handlers write edited
 * values back into the same Setting object, reset or browse for the export path, or search for
 * Zebra barcode scanners.
 */
using DevExpress.Xpf.Core;
using CalvoMex.BarcodeInput.Scanner;
using RendaBex.ViewModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Windows.Media.Effects;
using DialogResult = System.Windows.Forms.DialogResult;
using FolderBrowserDialog = System.Windows.Forms.FolderBrowserDialog;

namespace RendaBex.Core.Interface.UserControls
{
    /// <summary>
    /// Interaction logic for IOConfig.xaml
    /// </summary>
    public partial class IOConfig : DXWindow
    {
        /// <summary>
        /// Taken from DataContext once in the constructor; the checks and handlers read and write
        /// settings through it.
        /// </summary>
        private RendaBex.ViewModel.ViewModel TheViewModel;
        /// <summary>
        /// Replaced by the scanner search only when at least one scanner is found, so it keeps its
        /// earlier list (initially empty) otherwise.
        /// </summary>
        public List<BarcodeScanner> Scanners = new List<BarcodeScanner>();


        #region ctor
        
        public IOConfig()
        {
            InitializeComponent();
            // DataContext must already be a ViewModel once InitializeComponent returns; otherwise
            // the as-cast gives null and CheckInputs throws a NullReferenceException.
            TheViewModel = this.DataContext as RendaBex.ViewModel.ViewModel;
            // Order matters: CheckOutputs runs second and rewrites the same SQL and AIS controls,
            // so its result decides their final state.
            CheckInputs();
            CheckOutputs();
        }

        #endregion ctor

        #region methods

        public void CheckInputs()
        {
            // SQL server input check
            if (TheViewModel.SettingManager.Setting.InputIsServer == true)
            {
                lblServer.Visibility = Visibility.Visible;
                txtSQLIP.Visibility = Visibility.Visible;
                lblServerPort.Visibility = Visibility.Visible;
                txtSQLPort.Visibility = Visibility.Visible;
            }
            else
                if (TheViewModel.SettingManager.Setting.OutputIsServer == false)
                {
                    lblServer.Visibility = Visibility.Hidden;
                    txtSQLIP.Visibility = Visibility.Hidden;
                    lblServerPort.Visibility = Visibility.Hidden;
                    txtSQLPort.Visibility = Visibility.Hidden;
                }

            // AIS input check

            if (TheViewModel.SettingManager.Setting.InputIsAis == true)
            {
                lblAisBoxPort.Visibility = Visibility.Visible;
                cmbComPort.Visibility = Visibility.Visible;
            }
            else
            {
                lblAisBoxPort.Visibility=Visibility.Hidden;
                cmbComPort.Visibility=Visibility.Hidden;
            }

            // Barcode input check
            if (TheViewModel.SettingManager.Setting.InputIsBarcode == true)
            {
                lblBarCodeScanner.Visibility = Visibility.Visible;
                btnCheckForScanner.Visibility = Visibility.Visible;
            }
            else
            {
                lblBarCodeScanner.Visibility=Visibility.Collapsed;
                btnCheckForScanner.Visibility=Visibility.Collapsed;
            }

        }
        
        public void CheckOutputs()
        {

            //Aisbox Output Port
            if (TheViewModel.SettingManager.Setting.OutputIsAis == true)
            {
                lblAisBoxPort.Visibility = Visibility.Visible;
                cmbComPort.Visibility = Visibility.Visible;
                
            }else{
                
                // The AIS fields collapse only when neither input nor output uses AIS, so an AIS
                // input keeps them visible.
                if ( TheViewModel.SettingManager.Setting.InputIsAis == false)
                {
                    lblAisBoxPort.Visibility = Visibility.Collapsed;
                    cmbComPort.Visibility = Visibility.Collapsed;

                }
            }


            //CSV Output
            if (TheViewModel.SettingManager.Setting.OutputIsCSV == true)
                outputascsv.Visibility = Visibility.Visible;
            else
                outputascsv.Visibility = Visibility.Collapsed;


            //Export Output
            if (TheViewModel.SettingManager.Setting.OutputIsExport == true)
                outputascsv.Visibility = Visibility.Visible;
            else if (TheViewModel.SettingManager.Setting.OutputIsCSV == false)
                outputascsv.Visibility = Visibility.Collapsed;

            //Qda output
            if (TheViewModel.SettingManager.Setting.OutputIsQDA == true)
                gridOutputasQDA.Visibility = Visibility.Visible;
            else
                gridOutputasQDA.Visibility = Visibility.Collapsed;


            //SQL Output
            if (TheViewModel.SettingManager.Setting.OutputIsServer == true)
            {
                lblServer.Visibility = Visibility.Visible;
                txtSQLIP.Visibility = Visibility.Visible;
                lblServerPort.Visibility = Visibility.Visible;
                txtSQLPort.Visibility = Visibility.Visible;
            }
            else
            {
                if (TheViewModel.SettingManager.Setting.InputIsServer == false)
                {
                    lblServer.Visibility = Visibility.Collapsed;
                    txtSQLIP.Visibility = Visibility.Collapsed;
                    lblServerPort.Visibility = Visibility.Collapsed;
                    txtSQLPort.Visibility = Visibility.Collapsed;
                }
            }
        }

        #endregion methods
        #region SqlInActive

        /// <summary>
        /// Backing field; the setter raises PropertyChanged with the property name so any
        /// subscriber sees the new value.
        /// </summary>
        private bool sqlInActive = false;
        public bool SqlInActive
        {
            get { return sqlInActive; }
            set
            {
                sqlInActive = value;
                NotifyPropertyChanged("SqlInActive");
            }
        }

        #endregion
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        /// <summary>
        /// The setting is written only when the box loses focus, not on each keystroke; the port
        /// box text is stored in Setting.SQLServer.
        /// </summary>
        private void txtSqlPort_LostFocus(object sender, RoutedEventArgs e)
        {
            TheViewModel.SettingManager.Setting.SQLServer = txtSQLPort.Text;
        }

        private void txtSqlIP_LostFocus(object sender, RoutedEventArgs e)
        {
            TheViewModel.SettingManager.Setting.SQLServerIP = txtSQLIP.Text;
        }

        private void comport_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Covers SelectionChanged firing during InitializeComponent, before TheViewModel is
            // assigned.
            if (TheViewModel != null)
            {

                TheViewModel.SettingManager.Setting.UpdateComPort();
            }
        }


        private void btnSearchForScanner_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ZebraScannerManager zsm = new ZebraScannerManager();
                var scanners = zsm.GetScanners();
                // Found scanners replace Scanners and show the found panel; an empty result or any
                // exception shows the not-found panel and leaves Scanners unchanged.
                if (scanners.Count > 0)
                {
                    Scanners = scanners;
                    stackNotFound.Visibility = Visibility.Collapsed;
                    stackFound.Visibility = Visibility.Visible;
                }
                else
                {
                    stackFound.Visibility = Visibility.Collapsed;
                    stackNotFound.Visibility = Visibility.Visible;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                stackFound.Visibility = Visibility.Collapsed;
                stackNotFound.Visibility = Visibility.Visible;
            }

        }



        private void CloseConfigButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnDefExp_Click(object sender, RoutedEventArgs e)
        {
            TheViewModel.SetExportPathToDefault();
            
        }

        private void btnSearchExportPath_Click(object sender, RoutedEventArgs e)
        {
            FolderBrowserDialog fbd = new FolderBrowserDialog();
            DialogResult result = fbd.ShowDialog();

            // Cancelling or closing the dialog leaves ExportPath unchanged; only OK stores the
            // chosen folder.
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                TheViewModel.SettingManager.Setting.ExportPath = fbd.SelectedPath;

            }
        }
    }
}
