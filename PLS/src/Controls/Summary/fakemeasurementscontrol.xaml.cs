/*
 * Sends a time picked by the user to the MainViewModel and then shows its wait screen; the
 * extra-data handlers accept input without using it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PLS.ViewModels;
using CalvoMex.EZAnything.Data.Interfaces;

namespace PLS.Controls.Summary
{
    /// <summary>
    /// Interaction logic for FakeMeasurementsControl.xaml
    /// </summary>
    
public partial class FakeMeasurementsControl : UserControl
    {
        private DateTime UserTime;

        public FakeMeasurementsControl()
        {
            InitializeComponent();
        }

        public void ExtraDataHandler(string data)
        {
            
        }

        public void ExtraDataHandler(string extraData1, string extraData2)
        {
            ExtraDataHandler(extraData1);
        }
        
        private void BtnSubmitClick(object sender, RoutedEventArgs e)
        {

            UserTime = pickatime.DateTime;
            // A picker with no time chosen leaves DateTime at its default, whose year is 1, so
            // only a real pick replaces the view model's UserTime; the wait screen is shown either
            // way.
            if (UserTime.Year != 1)
            {
                var mainVM = ((MainViewModel)DataContext);
                mainVM.UserTime = UserTime;
            }
            ((MainViewModel)DataContext).WaitScreenShown = true;

        }
    }
    

    
}
