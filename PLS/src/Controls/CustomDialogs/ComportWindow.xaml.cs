/*
 * Lets the user pick a serial COM port and connect a device through the shared MainViewModel. The
 * constructor disables the connect button while any device is connected. Loading the button panel
 * fills the port list. The connect click reuses a known device on the selected port, or asks the
 * connection object to create one, and then closes the window.
 */
using DevExpress.Xpf.Core;
using CalvoMex.EZAnything;
using CalvoMex.EZAnything.Data;
using PLS.ViewModels;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace PLS.Controls.CustomDialogs
{
    /// <summary>
    /// Interaction logic for ComportWindow.xaml
    /// </summary>
    public partial class ComportWindow : DXWindow
    {
        MainViewModel viewModel;
        public ComportWindow()
        {
            InitializeComponent();
            // The view model comes from application resources under a fixed key. If the entry is
            // missing or has a different type, this field stays null.
            viewModel = Application.Current.Resources["TheMainViewModel"] as MainViewModel;
            // A null or empty DevicesConnected list counts as nothing connected, so the button
            // stays enabled.
            if (viewModel?.PLSConnect?.DevicesConnected is not null && viewModel.PLSConnect.DevicesConnected.Any())
            {
                if (viewModel.PLSConnect.DevicesConnected.Any(device => device.ConnectionStatus is ConnectionStatuses.Connected))
                {
                    btnConnectComPort.IsEnabled = false;
                }
                else
                {
                    btnConnectComPort.IsEnabled = true;
                }
            }
            else
            {
                btnConnectComPort.IsEnabled = true;
            }

        }
        private void btnConnect_Click(object sender, RoutedEventArgs e)
        {
            var devListRef = viewModel.PLSConnect?.Devices;

            // Connecting goes ahead only when no device in Devices reports Connected. Otherwise
            // the click only logs a message.
            if (devListRef is null || !devListRef.Any(d => d.ConnectionStatus is ConnectionStatuses.Connected))
            {
                foreach (EZSimpleDevice device in devListRef ?? Enumerable.Empty<EZSimpleDevice>())
                {
                    // Reuses a known device whose COM address matches the selected port,
                    // instead of creating a new one.
                    if(device.COMPortAddress is not null &&  string.Equals(viewModel.ComPort, device.COMPortAddress, StringComparison.OrdinalIgnoreCase))
                    {
                        // The connection runs on a pool thread while the UI thread waits at most
                        // 300 ms. The window then closes whether or not connecting has finished.
                        Task.Factory.StartNew(new Action(() =>
                        {
                            Console.WriteLine("Device Connection: Attempting to connect to an existing device with COM port " + device.COMPortAddress);
                            viewModel.GetReadyToConnect(device);
                        })).Wait(300);
                        this.Close();
                        return;
                    }
                }
                // Reached when no device matches the selected port, including when the device list
                // is null.
                Task.Factory.StartNew(new Action(() =>
                {
                    Console.WriteLine("Device Connection: Attempting connection to a new device on COM " + viewModel.ComPort);
                    viewModel.PLSConnect.CreateAndConnectToUnknownDevice(viewModel.ComPort, ConnectionType.Serial, false);
                })).Wait(300);
                this.Close();
                return;
            }
            else
            {
                Console.WriteLine("A device is already connected.");
            }
        }
        /// <summary>
        /// Shows a modal busy-port warning, then closes this window once the warning is dismissed.
        /// </summary>
        public void FireBadCOM()
        {
            Console.WriteLine("COM is busy");
            DXMessageBox.Show("COM port is busy", "COM", MessageBoxButton.OK, MessageBoxImage.Warning);
            this.Close();
        }

        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {

            viewModel.PopulateComPorts();


        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Fills the port list when the button panel loads, so choices exist before the first
        /// connect click.
        /// </summary>
        private void Stackbtns_Loaded(object sender, RoutedEventArgs e)
        {

            viewModel.PopulateComPorts();
        }
    }
}
