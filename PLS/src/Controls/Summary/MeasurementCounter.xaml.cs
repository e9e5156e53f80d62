/*
 * Counts calls to AddMeasurements in a label and saves each new total to Count.data under the view
 * model's settings path. The constructor loads that file on start. Reset sets the label to zero
 * and deletes the file; the remaining interface members do nothing.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using CalvoMex.EZAnything.Data.Interfaces;
using CalvoMex.EZAnything.Data.Models;
using PLS.ViewModels;

namespace PLS.Controls.Summary
{
  /// <summary>
  /// Interaction logic for MeasurementCounter.xaml
  /// </summary>
  public partial class MeasurementCounter : UserControl, IExtensibleUI
  {

    /// <summary>
    /// Shares its name with the inherited DataContext property, so within this class DataContext
    /// means this field holding the main window's view model.
    /// </summary>
    private MainViewModel DataContext;
    public MeasurementCounter()
    {
      InitializeComponent();
      var mainWindow = (MainWindow)Application.Current.MainWindow;
      DataContext = (MainViewModel)mainWindow.DataContext;
      // The count saved by AddMeasurements carries on from where it stood.
      if (File.Exists(DataContext.SettingsBaseFilePath + "Count.data"))
        this.lblCounter.Content = File.ReadAllText(DataContext.SettingsBaseFilePath + "Count.data");
    }

    private void BtnReset_Click(object sender, RoutedEventArgs e)
    {
      this.lblCounter.Content = "0";
      // Deleting the file rather than writing 0 means a restart shows the label as laid out until
      // the next AddMeasurements.
      if (File.Exists(DataContext.SettingsBaseFilePath + "Count.data"))
        File.Delete(DataContext.SettingsBaseFilePath + "Count.data");
    }

    public void EmptyMeasurements()
    {
      return;
    }

    public void AddMeasurements(System.Collections.Generic.List<Measurement> measurements)
    {
      // One call adds one whatever the list holds: four measurements still turn "7" into "8".
      this.lblCounter.Content = (Convert.ToInt32(this.lblCounter.Content) + 1).ToString();
      File.WriteAllText(DataContext.SettingsBaseFilePath + "Count.data", this.lblCounter.Content.ToString());
    }

    public void SetCurrentModel(Model currentModel)
    {
      
    }

    public void SetCurrentLocation(Location currentLocation)
    {
      
    }

    public void ExtraDataHandler(string data)
    {
      return;
    }

    public void ExtraDataHandler(string extraData1, string extraData2)
    {
      return;
    }

    public void DisableAllBoxes()
    {
      return;
    }

    public void SetCommandHandler(Action<string> command)
    {
      return;
    }

    public void HandleCommand(string command)
    {
      return;
    }

    public void DisableUselessButtons()
    {
      return;
    }
  }
}
