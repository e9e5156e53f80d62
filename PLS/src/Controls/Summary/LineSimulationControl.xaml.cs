/*
 * Simulates a production line. Once started, a timer fires every few seconds, and each tick sends
 * a prepared random VIN and its randomly picked model to the main view model. It then sets a new
 * current location for every connected device and every enabled door, and finally picks the model
 * and VIN for the next tick. While the simulation flag is set, calls to SetCurrentLocation start
 * device sessions and calls to MeasurementTaken end them, each after a two-second delay.
 * ForceStopSimulation clears the flag, the timer and any open sessions.
 */
using DevExpress.Xpf.Core;
using CalvoMex.EZAnything;
using CalvoMex.EZAnything.Data;
using CalvoMex.EZAnything.Data.Interfaces;
using CalvoMex.EZAnything.Data.Models;
using PLS.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using Location = CalvoMex.EZAnything.Data.Models.Location;

namespace PLS.Controls.Summary
{
  /// <summary>
  /// Interaction logic for LineSimulationControl.xaml
  /// </summary>
  public partial class LineSimulationControl : UserControl, IExtensibleUI
  {
    /// <summary>
    /// Built anew by each start and dropped by ForceStopSimulation; its Elapsed event is raised off
    /// the UI thread, which FakeVehicleRun handles by re-dispatching itself.
    /// </summary>
    private Timer _sendVinTimer;
    private Random _random = new Random();
    /// <summary>
    /// Copy of the view model's models taken once in the constructor, so models added later are
    /// never picked.
    /// </summary>
    private List<Model> _modelsList = new List<Model>();
    private Model _selectedModel;
    private string _selectedVin = "";
    private string _VinReadyToGo = "";
    /// <summary>
    /// Read by SetCurrentLocation and MeasurementTaken; true only between a successful start and
    /// ForceStopSimulation.
    /// </summary>
    private bool _simulationActive;

    public LineSimulationControl()
    {
      this.InitializeComponent();

      // Reads the main window's view model, so the control must be created after the main window
      // and its DataContext exist.
      this.DataContext = (MainViewModel)((MainWindow)Application.Current.MainWindow).DataContext;
      _modelsList = ((MainViewModel)DataContext).Models.ToList();
      this.GenerateNextModel();
    }

    private void GenerateNextModel()
    {
      if (_modelsList.Count() == 0)
        return;

      // Next(n) returns 0 to n - 1, so with three models the index is 0, 1 or 2.
      int index = _random.Next(_modelsList.Count());
      _selectedModel = _modelsList[index];

      if (_selectedModel == null)
      {
        DXMessageBox.Show($"No model found at index {index}");
        foreach (Model model in ((MainViewModel)DataContext).Models)
        {
          Console.WriteLine(model.DisplayName);
        }
        ForceStopSimulation();
        return;
      }

      // Runs only when a model was picked.
      _selectedVin = CreateRandomVin(_selectedModel);
    }

    private void btnStart_Click(object sender, RoutedEventArgs e)
    {
      // Blank text gets its own message; text that is not a positive whole number is caught by the
      // TryParse check further down.
      if (TimerValueEdit.Text == "")
      {
        DXMessageBox.Show("Must set a valid time for the VIN timer");
        return;
      }

      if (_modelsList.Count() == 0)
      {
        DXMessageBox.Show("No non-default models found");
        return;
      }

      MainViewModel viewModel = (MainViewModel)this.DataContext;

      // At least one device must report Connected; a missing view model, connector or device list
      // counts as none.
      if (viewModel?.PLSConnect?.DevicesConnected == null ||
          !viewModel.PLSConnect.DevicesConnected.Any(device =>
              device.ConnectionStatus == ConnectionStatuses.Connected))
      {
        DXMessageBox.Show("Please connect a device to run the line simulation");
        return;
      }

      if (!int.TryParse(TimerValueEdit.Text, out int timerSeconds) || timerSeconds <= 0)
      {
        DXMessageBox.Show("Invalid timer value. Please enter a valid number.");
        return;
      }

      _sendVinTimer = new Timer();
      _sendVinTimer.Interval = new TimeSpan(0, 0, timerSeconds).TotalMilliseconds;
      _sendVinTimer.Elapsed += FakeVehicleRun;

      btnStart.IsEnabled = false;
      btnStop.IsEnabled = true;
      viewModel.LineSimulationMode = true;
      _sendVinTimer.Start();
      _simulationActive = true;
    }

    private void btnStop_Click(object sender, RoutedEventArgs e)
    {
      ForceStopSimulation();
    }

    private async void FakeVehicleRun(object sender, ElapsedEventArgs e)
    {
      // Elapsed runs on a pool thread, so the handler re-enters itself on the UI thread; Invoke
      // returns once that call finishes or reaches its first await.
      if (!this.Dispatcher.CheckAccess())
      {
        this.Dispatcher.Invoke(() => FakeVehicleRun(sender, e));
        return;
      }

      MainViewModel viewModel = (MainViewModel)this.DataContext;

      if (viewModel.PLSConnect?.DevicesConnected == null ||
    !viewModel.PLSConnect.DevicesConnected.Any(device =>
        device.ConnectionStatus == ConnectionStatuses.Connected))
      {
        DXMessageBox.Show("Line simulation stopped, please connect a device and hit start");
        ForceStopSimulation();
        return;
      }

      viewModel.OnVinReceived(this._selectedVin, "", false);
      viewModel.CurrentModel = this._selectedModel;

      // Taken after CurrentModel is set, so these are the enabled doors of the model just sent.
      List<DoorLocation> locations = viewModel.GetEnabledLocationsOfCurrentModel();

      CalvoMex.EZAnything.Data.Models.Vehicle newVehicle = new CalvoMex.EZAnything.Data.Models.Vehicle(
    name: "FakeVehicle-Simulation",
    vin: this._selectedVin,
    description: "Fake vehicle for simulation mode");

      // Every device and location pair replaces CurrentLocation in turn: two devices and three
      // doors set it six times, and each pass awaits a console line on the thread pool before
      // resuming on the UI thread.
      foreach (EZSimpleDevice device in viewModel.PLSConnect.DevicesConnected)
      {
        foreach (DoorLocation location in locations)
        {
          viewModel.CurrentLocation = new CalvoMex.EZAnything.Data.Models.Location(
              location.ToString(),
              newVehicle,
              location);

          await Task.Run(() =>
          {
            Console.WriteLine($"Simulating closed measurement for {location} on device {device.Name}");
          });
        }
      }
      GenerateNextModel();
    }

    /// <summary>
    /// Builds a VIN from the model's VinMask, where each '-' ends one position. Positions start as
    /// random letters or digits, and a segment other than '?' or empty replaces its position with
    /// one of its own characters. For mask "1-?-AB-" the segments are 1, ?, AB and empty, so a
    /// random "X7Q" becomes "17A" or "17B".
    /// </summary>
    public string CreateRandomVin(Model selectedmodel)
    {
      string mask = selectedmodel.VinMask ?? string.Empty;
      // Length is the dash count, so a mask without dashes, or a null mask, gives an empty VIN.
      int length = mask.Split('-').Count() - 1;
      List<string> split = mask.Split('-').ToList();
      const int genRand = 20;
      char[] randomChars = new char[length];
      string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
      for (int i = 0; i < length; i++)
      {
        randomChars[i] = chars[_random.Next(chars.Length)];
      }
      string result = new string(randomChars);
      int toChange = genRand;
      char toChar = 'a';
      // Stops before the last segment, the text after the final dash, which never sets a position.
      for (int i = 0; i < split.Count() - 1; i++)
      {
        if (split[i] != "?" && !string.IsNullOrEmpty(split[i]))
        {
          toChange = i;
          string str = split[i];
          int randIndex = _random.Next(str.Length);
          toChar = str[randIndex];

          StringBuilder sb = new StringBuilder(result);
          sb[toChange] = toChar;
          result = sb.ToString();
        }
      }
      return result;
    }

    /// <summary>
    /// Clears the flag and the timer before the button and session updates, so MeasurementTaken and
    /// SetCurrentLocation stop acting on later calls. Calling this while no timer exists skips
    /// the Stop call.
    /// </summary>
    private void ForceStopSimulation()
    {
      MainViewModel viewModel = (MainViewModel)this.DataContext;
      viewModel.LineSimulationMode = false;
      _simulationActive = false;
      _sendVinTimer?.Stop();
      _sendVinTimer = null;
      btnStart.IsEnabled = true;
      btnStop.IsEnabled = false;
      foreach (EZSimpleDevice device in viewModel.PLSConnect.DevicesConnected)
      {
        if (device.SessionActive)
          viewModel.PLSConnect.Select(device).EndSession();
      }
    }

    public void EmptyMeasurements()
    {
    }

    public async void AddMeasurements(List<Measurement> measurements)
    {
      return;
    }

    /// <summary>
    /// The flag is read once, before the two-second delay; the sessions are then ended on the UI
    /// thread.
    /// </summary>
    public async void MeasurementTaken()
    {
      if (_simulationActive)
      {
        await Task.Delay(2000);
        Application.Current.Dispatcher.Invoke(() =>
            {
              MainViewModel viewModel = (MainViewModel)this.DataContext;
              if (viewModel?.PLSConnect?.DevicesConnected != null)
              {
                foreach (EZSimpleDevice device in viewModel.PLSConnect.DevicesConnected)
                {
                  if (device != null && device.SessionActive)
                  {
                    viewModel.PLSConnect.Select(device).EndSession();
                  }
                }
              }
            });
      }
    }

    public void SetCurrentModel(Model currentModel)
    {
      return;
    }

    /// <summary>
    /// Mirrors MeasurementTaken: after two seconds, starts a session on each connected device that
    /// has none.
    /// </summary>
    public async void SetCurrentLocation(Location currentLocation)
    {
      if (_simulationActive)
      {
        await Task.Delay(2000);
        Application.Current.Dispatcher.Invoke(() =>
            {
              MainViewModel viewModel = (MainViewModel)this.DataContext;
              if (viewModel?.PLSConnect?.DevicesConnected != null)
              {
                foreach (EZSimpleDevice device in viewModel.PLSConnect.DevicesConnected)
                {
                  if (device != null && !(device.SessionActive))
                  {
                    viewModel.PLSConnect.Select(device).StartSession();
                    // Marked here so MeasurementTaken and ForceStopSimulation, which check
                    // SessionActive, will end this session.
                    device.SessionActive = true;
                  }
                }
              }
            });
      }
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
