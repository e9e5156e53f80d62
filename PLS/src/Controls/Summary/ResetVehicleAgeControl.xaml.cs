/*
 * Button click handler that asks the MainViewModel in DataContext to reset the age for the door of
 * its current location, running the call through the application dispatcher.
 */
using System.Windows;
using System.Windows.Controls;

namespace PLS.Controls.Summary
{
    /// <summary>
    /// Interaction logic for ResetVehicleAgeControl.xaml
    /// </summary>
    public partial class ResetVehicleAgeControl : UserControl
    {
        public ResetVehicleAgeControl()
        {
            InitializeComponent();
        }
        private void ResetAge(object sender, RoutedEventArgs e)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                ((ViewModels.MainViewModel)this.DataContext).ResetAge(((ViewModels.MainViewModel)this.DataContext).CurrentLocation.Door);
            });
        }
    }
}
