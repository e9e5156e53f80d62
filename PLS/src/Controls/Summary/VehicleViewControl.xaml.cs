/*
 * Shows a vehicle picture in the summary area through the IExtensibleUI contract. Only the image
 * members have effect; the measurement, command, location and button members are empty. The
 * constructor shows a bundled default picture. SetCurrentModel swaps in the model's image, or
 * falls back to that default.
 */
using CalvoMex.EZAnything.Data.Models;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;


namespace PLS.Controls.Summary
{
    /// <summary>
    /// Interaction logic for VehicleViewControl.xaml
    /// </summary>
    public partial class VehicleViewControl : UserControl, CalvoMex.EZAnything.Data.Interfaces.IExtensibleUI
    {
        public VehicleViewControl()
        {
            InitializeComponent();

            // The pack URI names the running assembly, so DefaultVehicle.png resolves from this
            // project's compiled resources.
            vehicleImage.ImageSource = new BitmapImage(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/DefaultVehicle.png", UriKind.Absolute));
        }

       

        public void EmptyMeasurements()
        {

        }

        public void AddMeasurements(List<Measurement> measurements)
        {

        }

        public void ExtraDataHandler(string data) { }
        /// <summary>
        /// Forwards to the one-argument overload and drops the second value.
        /// </summary>
        public void ExtraDataHandler(string extraData1, string extraData2)
        => ExtraDataHandler(extraData1);

        public void SetCommandHandler(Action<string> command)
        {
        }

        public void HandleCommand(string command)
        {
        }

        public void SetCurrentLocation(Location currentLocation)
        { }

        public void SetCurrentModel(Model currentModel)
        {
            // Runs synchronously on the UI thread, which owns the image brush. If there is no
            // current application, nothing changes.
            Application.Current?.Dispatcher.Invoke(() =>
            {
                try { vehicleImage.ImageSource = currentModel?.VehicleImage; }
                catch (InvalidOperationException) { Console.WriteLine("PLS: The calling thread cannot access 'vehicleImage.ImageSource'-object because a different thread owns it."); }
                try
                {
                    // A null model, or a model without an image, leaves the source null. In that
                    // case the default picture is restored so the area is not left blank.
                    if (vehicleImage.ImageSource == null)
                        vehicleImage.ImageSource = new BitmapImage(new Uri("pack://application:,,,/" + Assembly.GetExecutingAssembly().GetName().Name + ";component/Resources/DefaultVehicle.png", UriKind.Absolute));
                }
                catch (InvalidOperationException) { Console.WriteLine("PLS: The calling thread cannot access 'vehicleImage.ImageSource'-object because a different thread owns it."); }
            });
        }

        public void DisableAllBoxes()
        {
            
        }

        public void DisableUselessButtons()
        {
        }
    }
}
