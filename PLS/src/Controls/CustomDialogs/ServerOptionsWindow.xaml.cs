using System;
using DevExpress.Xpf.Core;
using PLS.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace PLS.Controls.CustomDialogs;

/// <summary>
/// Interaction logic for ServerOptionsWindow.xaml.
/// </summary>
public partial class ServerOptionsWindow : DXWindow
{
    /// <summary>
    /// Holds the button's ShowOnDisabled value from before this window forced it on, so it can be
    /// restored once the command becomes executable; null until the command is first seen as not
    /// executable.
    /// </summary>
    private bool? btnExportCurrentMeasurements_LastToolTipShowOnDisabled;

    public ServerOptionsWindow()
    {
        InitializeComponent();
        // DataContext is set in XAML to the TheMainViewModel static resource, so it is already
        // available after InitializeComponent.
        MainViewModel mainViewModel = (MainViewModel)DataContext;
        mainViewModel.ExportCurrentMeasurements.CanExecuteChanged += ExportCurrentMeasurements_CanExecuteChanged;
        // Raised once here so the tooltip state matches the command's current CanExecute before
        // the user acts.
        mainViewModel.ExportCurrentMeasurements.RaiseCanExecuteChanged();
    }

    /// <summary>
    /// Workaround for the poorly implemented ICommand and Button control pairing to ensure it is disabled when it cannot be executed.
    /// </summary>
    /// <param name="sender">WPF event sender.</param>
    /// <param name="e">WPF event arguments.</param>
    private void ExportCurrentMeasurements_CanExecuteChanged(object? sender, EventArgs e)
    {
        MainViewModel mainViewModel = (MainViewModel)DataContext;
        if (mainViewModel.ExportCurrentMeasurements.CanExecute(null))
        {
            if (btnExportCurrentMeasurements_LastToolTipShowOnDisabled is { })
            {
                ToolTipService.SetShowOnDisabled(btnExportCurrentMeasurements, btnExportCurrentMeasurements_LastToolTipShowOnDisabled.Value);
            }

            btnExportCurrentMeasurements.ToolTip = null;
        }
        else
        {
            // Saved before being overwritten so the earlier value can be put back when the command
            // becomes executable again.
            btnExportCurrentMeasurements_LastToolTipShowOnDisabled = ToolTipService.GetShowOnDisabled(btnExportCurrentMeasurements);
            ToolTipService.SetShowOnDisabled(btnExportCurrentMeasurements, true);
            btnExportCurrentMeasurements.ToolTip = "Disabled: No compatible outputs are configured!";
        }
    }

    /// <summary>
    /// Opens a folder dialog for setting custom export file path for TINA and updates <see cref="MainViewModel"/>.
    /// </summary>
    /// <param name="sender">WPF event sender.</param>
    /// <param name="e">WPF event arguments.</param>
    private void btnSelectExportPath_Click(object sender, RoutedEventArgs e)
    {
        MainViewModel mainViewModel = (MainViewModel)DataContext;

        using System.Windows.Forms.FolderBrowserDialog folderDialog = new();

        // The path is changed and saved only when the user confirms with OK; cancelling keeps the
        // previous setting.
        if (folderDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
        {
            string customExportPath = folderDialog.SelectedPath;
            // Updated in the view model for the running session and also written to settings so
            // the choice persists.
            mainViewModel.TINAExportPath = customExportPath;
            mainViewModel.PLSSettings.SetSetting("TINAExportPath", customExportPath);
        }
    }

    /// <summary>
    /// Closes the server options window.
    /// </summary>
    /// <param name="sender">WPF event sender.</param>
    /// <param name="e">WPF event arguments.</param>
    private void btnCloseWindow_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }
}
