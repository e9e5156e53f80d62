using System.Windows;
using System.Windows.Controls;
using PLS.ViewModels;

namespace PLS.Controls.Summary
{
    /// <summary>
    /// Interaction logic for SaveMeasurementButtonControl.xaml 
    /// </summary>
    public partial class SaveMeasurementButtonControl : UserControl
    {
        public SaveMeasurementButtonControl()
        {
            InitializeComponent();
        }

        /// <summary>
        ///     On click event for the save button, sends a command to the model and passes
        ///     the file path along as an input if one was in the txtFilepath Box. If no txtFilepath 
        ///     was inputted, then it will save the measurement as a VIN under the currently loaded metrology model
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">RoutedEventArgs</param>
        private void btnSaveMeasurement_Clicked(object sender, RoutedEventArgs e)
        {
            string sendString = "";

            // A DataContext that is not a MainViewModel throws InvalidCastException here.
            MainViewModel mainVm = (MainViewModel)this.DataContext;

            sendString = txtFilePath.Text;

            // A typed name always takes precedence. Only an empty box falls back to the vehicle's
            // VIN.
            if (string.IsNullOrEmpty(sendString))
            {
                if (mainVm.CurrentLocation != null && mainVm.CurrentLocation.Vehicle != null)
                {
                    sendString = mainVm.CurrentLocation.Vehicle.Vin.ToString();
                }
                else
                {
                    // With no name and no vehicle, nothing is saved and the user gets no message.
                    return;
                }
            }

            // If the command refuses the name, the click does nothing.
            if (mainVm.SendSaveMeasurementCommand.CanExecute(sendString))
            {
                mainVm.SendSaveMeasurementCommand.Execute(sendString);
            }
        }
    }
}
