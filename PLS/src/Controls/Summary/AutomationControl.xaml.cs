/*
 * Forwards clicks on the automation buttons to the main window's MainViewModel, which starts or
 * stops an automated session. The view model is fetched once in the constructor and reused by
 * every handler.
 */
using GalaSoft.MvvmLight.Messaging;
using PLS.ViewModels;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.TextFormatting;
using System.Windows.Threading;

namespace PLS.Controls.Summary
{
    /// AutomationControl.xaml
    public partial class AutomationControl : UserControl
    {

        /// <summary>
        /// As a field of this class it hides the inherited DataContext property inside this code,
        /// so assigning it does not change the binding context WPF gives the control.
        /// </summary>
        private MainViewModel DataContext;

        public AutomationControl()
        {
            InitializeComponent();
            // The main window must already exist and carry a MainViewModel when this control is
            // built; any other DataContext type makes the cast throw InvalidCastException.
            var mainWindow = (MainWindow)System.Windows.Application.Current.MainWindow;
            DataContext = (MainViewModel)mainWindow.DataContext;


        }
        public async void btnStartAuto(object sender, RoutedEventArgs e)
        {
            Console.WriteLine("Start AutomatedSession button clicked");
            DataContext.StartAuto();
        }
        public void btnStopAuto(object sender, RoutedEventArgs e)
        {
            Console.WriteLine("Stop AutomatedSession button clicked");
            DataContext.StopAuto();
        }

        /// <summary>
        /// The label decides the action: "Start" starts, any other text stops. The label is the view
        /// model's AutomationButtonText, which StartAuto sets to "Stop" and StopAuto back to "Start".
        /// </summary>
        public void BtnAuto_Clicked(object sender, RoutedEventArgs e)
        {

            if (btnStartStop.Content.ToString() == "Start")
            {
                Console.WriteLine("Start AutomatedSession button clicked");
                DataContext.StartAuto();
            }
            else
            {
                Console.WriteLine("Stop AutomatedSession button clicked");
                DataContext.StopAuto();
            }

        }
    }
}
