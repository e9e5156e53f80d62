/*
 * Hosts the download dialog: pressing the download button shows the progress bar, starts the
 * download through the view model and waits for the view model to ask for the window to close.
 */
using DevExpress.Xpf.Core;
using CalvoMex.UI.Controls;
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace CalvoMex.UI.Windows
{
    /// <summary>
    /// Interaction logic for DownloadCenterDownloadWindow.xaml
    /// </summary>
    public partial class DownloadCenterDownloadWindow : DXWindow
    {
        #region private
        private DownloadCenterDownloadWindowViewModel TheViewModel;
        #endregion

        #region Constructor
        public DownloadCenterDownloadWindow()
        {
            InitializeComponent();
            // The view model is the instance declared in the window's XAML resources; "as" yields
            // null if that resource is not this type.
            TheViewModel = this.Resources["TheViewModel"] as DownloadCenterDownloadWindowViewModel;
        }
        #endregion

        #region Event Handlers
        private void btnDownload_Click(object sender, RoutedEventArgs e)
        {
            gridDLBar.Visibility = Visibility.Visible;
            TheViewModel.Download();
            // The view model raises this event only after a completed download without error, so a
            // failed download leaves the window open.
            TheViewModel.CloseDownloadWindow += CloseWindow;

        }

        public void CloseWindow(object sender, EventArgs e)
        {
            Close();
        }
        #endregion
    }
}
