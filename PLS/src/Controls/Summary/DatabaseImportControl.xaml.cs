using System;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Core;
using PLS.Controls.CustomDialogs;
using PLS.ViewModels;

namespace PLS.Controls.Summary
{
    public partial class DatabaseImportControl : UserControl
    {
        public DatabaseImportControl()
        {
            InitializeComponent();
        }

        private void ImportDBClick(object sender, RoutedEventArgs e)
        {
            // DataContext must be a MainViewModel, otherwise InvalidCastException is thrown.
            var viewModel = (MainViewModel)DataContext;
            viewModel.NewImportDBClick();
        }
        private void ShowFilePaths_Click(object sender, RoutedEventArgs e)
        {
            MainViewModel viewModel = (MainViewModel)DataContext;
            // Create the control instance for the content
            FilePathManager filePathManager = new FilePathManager(viewModel);

            // Create the DXWindow
            DXWindow window = new DXWindow
            {
                Title = "Import Databases", // Set the window title
                Content = filePathManager, // Inject your control into the window
                Width = 800, // Set desired width
                Height = 800 // Set desired height
            };

            // Assign the theme to the window
            var customTheme = new Theme("CalvoMex2022", "DevExpress.Xpf.Themes.CalvoMex2022.v22.1", "Custom Themes");
            // The theme is applied per window so the dialog matches the rest of the application.
            ThemeManager.SetTheme(window, customTheme);

            // Show the window modally
            window.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            // ShowDialog blocks until the file path dialog closes.
            window.ShowDialog();
        }

        /// <summary>
        /// This handler is not subscribed in the XAML of this control. If attached, closing the
        /// window would re-run the database import.
        /// </summary>
        private void windowclosed(object sender, EventArgs e)
        {
            var viewModel = (MainViewModel)DataContext;
            viewModel.NewImportDBClick();
        }
    }
}
