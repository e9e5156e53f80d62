/*
 * Lets an operator type a VIN and submit it by button or Enter, handing it to the main view model
 * along the path a barcode scan takes. Only the Base license feature accepts input; otherwise an
 * error is raised whose text depends on whether startup is still running. A VIN already held in
 * PLSValues sets the current location from the stored vehicle, while any other VIN goes to
 * OnVinReceived. With no device connected, a fake Speed or Energy device is added first. A "tina"
 * output switches the box to seven digits and prefixes the model Id.
 */
using DevExpress.Xpf.Core;
using CalvoMex.EZAnything;
using CalvoMex.EZAnything.Data.Models;
using CalvoMex.EZAnything.Data;
using PLS.ViewModels;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Linq.Expressions;
using Location = CalvoMex.EZAnything.Data.Models.Location;
using System.ComponentModel.Design;
using CalvoMex;

namespace PLS.Controls.Summary
{
  /// <summary>
  /// Interaction logic for ManualVinControl.xaml
  /// </summary>
  public partial class ManualVinControl : UserControl
  {
    /// <summary>
    /// One static device with a fake connection; every control instance wraps this same object in
    /// its own EZSimpleDevice.
    /// </summary>
    private static CalvoMex.EZAnything.Data.Models.EZDevice tempDev = new CalvoMex.EZAnything.Data.Models.EZDevice(
   serialNumber: "1234",
   type: DeviceType.Speed,
   firmwareVersion: 0,
   macAddress: "",
   connectionString: null,
   connectionName: null,
   connectionType: ConnectionType.FakeConnection,
   router: null,
   evaluator: null,
   builder: null,
   contextTriplet: null);

    public EZSimpleDevice FakeEZSpeedDevice = new EZSimpleDevice(ref tempDev);
    private Model currentModel;

    public ManualVinControl()
    {
      this.InitializeComponent();
      // Runs on Loaded, when the DataContext that EnableVinMask casts to MainViewModel is in
      // place.
      this.Loaded += (s, e) =>
      {
        this.EnableVinMask();
      };
    }

    private void SubmitButton_Click(object sender, RoutedEventArgs e)
    {
      string enteredVin = VinTextBox.Text;
      MainViewModel viewModel = (MainViewModel)DataContext;
      if (viewModel.pLS == CalvoMex.DRM.Pl5Feature.Base)
      {

        // Validate the entered VIN
        if(enteredVin == "ENTER VIN" || !enteredVin.All(char.IsLetterOrDigit))
        {
          Application.Current.Dispatcher.Invoke(() => DXMessageBox.Show($"Invalid VIN type. VIN must only contain letters and numbers", "Invalid Input", MessageBoxButton.OK, MessageBoxImage.Error));
          return;
        }

        if (viewModel.Outputs.Any(o => o.ToLower() == "tina") && viewModel.CurrentModel != null)
        {
          // With Id 12 and input 3456789 the VIN becomes "123456789".
          enteredVin = viewModel.CurrentModel.Id + enteredVin;
        }

        // Check if there are any connected devices
        if (viewModel?.PLSConnect?.DevicesConnected == null ||
            !viewModel.PLSConnect.DevicesConnected.Any())
        {
          if (viewModel.PLSSettings.GetSetting<string>("Device", "Speed") == "Energy")
          {
            // The type stays set on this control's fake device for later submissions.
            this.FakeEZSpeedDevice.Type = DeviceType.Energy;
          }

          viewModel.PLSConnect.DevicesConnected.Add(this.FakeEZSpeedDevice);
        }

        // Use the same process as the barcode scanner
        viewModel.VinReceivedFromAis = false;
        viewModel.barcode = true;

        if (viewModel.TwoWindowMode)
        {
          var currentWindow = Application.Current.MainWindow;

          if (currentWindow != null)
          {
            currentWindow.WindowState = WindowState.Maximized;
            currentWindow.Activate();
            currentWindow.Focus();
          }
        }

        foreach (var vehicle in viewModel.PLSValues)
        {
          // The match uses the text before trimming, unlike OnVinReceived below; on a match
          // OnVinReceived is skipped and the method returns.
          if (enteredVin == vehicle.Vin)
          {
            var age = viewModel.GetVehicle()?.Age;
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                          viewModel.CurrentLocation = new Location(vehicle.CarModel, new CalvoMex.EZAnything.Data.Models.Vehicle() { Name = vehicle.CarModel, Vin = vehicle.Vin, Description = vehicle.Vin, Age = vehicle.Age }, vehicle.DoorLocation);
                        });
            
                        if (!viewModel.RecentVehControlPresent)
                          viewModel.ImportFromImport(enteredVin, added: false);
            
                        // Clear the textbox after successful submission
                        VinTextBox.Text = "";
                        return;
          }
        }
        viewModel.OnVinReceived(enteredVin.Trim(), "", false);
        // Each non-null device overwrites the stored model, so the last one in the list wins.
        foreach (var device in viewModel.PLSConnect.DevicesConnected)
        {
          if (device != null)
          {
            SetCurrentModel(device.CurrentModel);
          }
        }
        // Clear the textbox after successful submission
        VinTextBox.Text = "";
      }
      else
      {
        // A true startup flag means the license is still loading, which gets the wait-and-retry
        // message.
        if (!viewModel.startup)
          viewModel.OnError(this, new ErrorEventArgs("License does not support scanning new VINs","Invalid License", "BarcodeScanned", new Exception(), null));
        else
          viewModel.OnError(this, new ErrorEventArgs("License has not finished loading. Please wait a few seconds before scanning again.", "Invalid License", "BarcodeScanned", new Exception(), null));
      }
      }


    public void SetCurrentModel(Model _currentModel)
    {
      this.currentModel = _currentModel;
    }

    private void KeyDownEvent(object sender, KeyEventArgs e)
    {
      if (e.Key == Key.Enter)
      {
        SubmitButton_Click(sender, new RoutedEventArgs());
      }
    }

    private void UpdateToolTip(object sender, KeyEventArgs e)
    {
      VinTextBox.ToolTip = VinTextBox.Text;
    }

    public void EnableVinMask()
    {
      MainViewModel viewmodel = (MainViewModel)DataContext;
      // Matches any output named tina, ignoring case; the RegEx mask \d{7} limits entry to seven
      // digits, and otherwise masking is turned off.
      if (viewmodel.Outputs.Any(o => o.ToLower() == "tina"))
      {
          VinTextBox.MaskType = DevExpress.Xpf.Editors.MaskType.RegEx;
          VinTextBox.Mask = @"\d{7}";
          VinTextBox.MaskUseAsDisplayFormat = false;
      }
      else
      {
          VinTextBox.MaskType = DevExpress.Xpf.Editors.MaskType.None;
          VinTextBox.Mask = string.Empty;
          VinTextBox.MaskUseAsDisplayFormat = false;
      }
      
    }
  }
}
