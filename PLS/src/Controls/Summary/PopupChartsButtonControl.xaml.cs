/*
 * Reopens a charts control panel window from a saved layout. The parent sends a command string
 * with the position, size and full-screen flag. HandleCommand parses it, and ShowWindow opens a
 * DemoControls window on the UI thread. The window is built from settingsDataFileName, which
 * ExtraDataHandler may replace beforehand. A button click only finds an open panel by its
 * localized title and restores it. It never opens a new one. Most other interface members are
 * empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using PLS.Data.Interfaces;
using CalvoMex.EZAnything.Data.Interfaces;
using CalvoMex.EZAnything.Data.Models;
using PLS.ViewModels;
using System.IO;
using System.Windows.Threading;
using PLS.Properties;

namespace PLS.Controls.Summary
{
    /// <summary>
    /// Interaction logic for PopupChartsButtonControl.xaml
    /// </summary>
    public partial class PopupChartsButtonControl : System.Windows.Controls.UserControl, IExtensibleUI
    {

        /// <summary>
        /// Settings name handed to DemoControls. ExtraDataHandler must run before HandleCommand for
        /// a new name to take effect.
        /// </summary>
        string settingsDataFileName = "PopupWindowChartsSettings";

        /// <summary>
        /// Stored in the view model's CurrentDynamicWindow, not shown as the window title.
        /// </summary>
        string windowTitle = "Control Panel";

        Uri iconUri = new Uri("pack://application:,,,/Resources/defaultClientLogo.png", UriKind.RelativeOrAbsolute);

        public PopupChartsButtonControl()
        {
            InitializeComponent();
            imgGraphsButton.Source = new BitmapImage(new Uri("pack://application:,,,/Resources/Control_Panel_Green.png"));

        }


        public void AddMeasurements(List<Measurement> measurements)
        {
        }

        public void EmptyMeasurements()
        {
        }

        public void ExtraDataHandler(string data)
        {
            // Only the trimmed text is kept.
            settingsDataFileName = data.Trim();
        }

        public void ExtraDataHandler(string extraData1, string extraData2)
        {
            // The second value is ignored.
            ExtraDataHandler(extraData1);
        }

        public void HandleCommand(string command)
        {
            try
            {
                 // Split the string by delimiter space
                var parts = command.Split(' ').ToArray();

                // Field order is left, top, height, width, full-screen. For example, "100 50 600
                // 800 True" places the window at 100,50, 600 high and 800 wide, then maximizes it.
                // Numbers are parsed with the current culture.
                double left = Convert.ToDouble(parts[0]);
                double top = Convert.ToDouble(parts[1]);
                double height = Convert.ToDouble(parts[2]);
                double width = Convert.ToDouble(parts[3]);
                bool Isfullscreen = Convert.ToBoolean(parts[4]);             

                ShowWindow(left, top, height, width, Isfullscreen);


            }
            catch (Exception z)
            {
                // Too few fields or any unparsable value ends here, and no window is opened.
                Console.WriteLine("Problems with parsing previous window location"); 
            }
        }

        public void SetCommandHandler(Action<string> command)
        {
        }

        public void SetCurrentLocation(Location currentLocation)
        {

        }

        public void SetCurrentModel(Model currentModel)
        {
        }

        /// <summary>
        /// Open the Demo controls window with only charts
        /// </summary>
        /// <param name="left"></param>
        /// <param name="top"></param>
        /// <param name="height"></param>
        /// <param name="width"></param>
        private void ShowWindow(double left, double top, double height, double width, bool Isfullscreen)
        {
            
            // Window creation must happen on the UI thread. When there is no current Application,
            // nothing is shown.
            Application.Current?.Dispatcher.Invoke(() =>
            {

                ((MainViewModel)DataContext).CurrentDynamicWindow = windowTitle;

                DemoControls demo = new DemoControls(settingsDataFileName, false);

                // Button_Click later finds this window by this localized title.
                demo.Title = Properties.strings.ControlPanelText;
                demo.Icon = BitmapFrame.Create(iconUri);

                demo.Left = left;
                demo.Top = top;
                demo.Height = height;
                demo.Width = width;

                // Maximizing is left to Window_Loaded, after the bounds above are already set.
                if (Isfullscreen)
                {
                    demo.Loaded += Window_Loaded;
                }

                demo.Show();

            });

        }

        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {

            // see if already open
            DemoControls controlPanel = null;
            // Scans the open windows for a DemoControls with the control panel title. The first
            // match wins.
            foreach (Window window in Application.Current.Windows)
            {
                if (window is DemoControls demo)
                {
                    // The match uses the localized title, which ShowWindow also gives the
                    // window it opens.
                    if (demo.Title == Properties.strings.ControlPanelText)
                    {
                        controlPanel = demo;
                        break;
                    }
                }
            }

            //maximize the open window since it may be minimized
            if (controlPanel != null)
            {

                // Brings back an already open panel. If no window matched, the click has no
                // effect.
                controlPanel.RestoreFromMinimized();
            }

        }

        /// <summary>
        /// Hooked up only for full-screen requests in ShowWindow.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ((DemoControls)sender).WindowState = WindowState.Maximized;

        }

        public void DisableAllBoxes()
        {
        }

        public void DisableUselessButtons()
        {
        }

    }
}
