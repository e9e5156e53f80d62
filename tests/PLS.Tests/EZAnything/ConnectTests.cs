/*
 * Tests of the device connection hub, driven the way the program drives it. Each test builds its
 * own Connect, attaches handlers to its events, gives it simulated devices or unreachable
 * addresses, and checks the events, device lists and files that result. Simulated devices never
 * pass the licence check, so tests that need a connected device add it to DevicesConnected by hand
 * before acting on it. Per-device actions go through the object Select(device) returns. The
 * saved-device test writes to a fresh temporary folder and deletes it afterwards.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CalvoMex.DRM;
using CalvoMex.EZAnything;
using CalvoMex.EZAnything.Data;
using CalvoMex.EZAnything.Data.Models;
using Xunit;
using ErrorEventArgs = CalvoMex.EZAnything.ErrorEventArgs;

namespace PLS.Tests.EZAnything
{
    // Connect is built as PLS builds it, with the program's licence: no dongle and no licence
    // file here, so the licence gives no device a slot.
    public class ConnectTests
    {
        /// <summary>
        /// A fresh instance for each test keeps event handlers and device lists from one test out
        /// of the next.
        /// </summary>
        private static Connect NewConnect() => new Connect(true, true, true, new ProductChecker(Product.PLS, 0), false);

        /// <summary>
        /// A simulated device as PLS's fake-device controls make it.
        /// </summary>
        private static EZSimpleDevice FakeDevice()
        {
            // ConnectionType.FakeConnection is what the tests rely on for a device that needs no
            // hardware; the other fields are left empty or null.
            var ezDevice = new EZDevice("1234", DeviceType.Speed, 0, "", null, null, ConnectionType.FakeConnection, null, null, null, null);
            // The constructor takes its argument by ref, so the EZDevice has to sit in a local
            // variable first.
            return new EZSimpleDevice(ref ezDevice);
        }

        [Fact]
        public void FakeDeviceMeasurementIsRaisedWithItsDeviceAndLocation()
        {
            var connect = NewConnect();
            var errors = new List<ErrorEventArgs>();
            var raised = new List<MeasurementEventArgs>();
            // Handlers are attached before the connect attempt, so the licence error raised during
            // it is caught.
            connect.Error += (sender, e) => errors.Add(e);
            connect.Measurement += (sender, e) => raised.Add(e);

            var device = FakeDevice();
            connect.Select(device).PrepareDeviceToConnect();

            // The simulated device answers, but the licence has no slot for it.
            Assert.Equal("Invalid License", Assert.Single(errors).ErrorTitle);
            Assert.Empty(connect.DevicesConnected);
            Assert.Equal(ConnectionStatuses.Disconnected, device.ConnectionStatus);

            // PLS's fake-device controls put their device among the connected ones themselves.
            connect.DevicesConnected.Add(device);
            var location = new Location("Sedan", new Vehicle("Sedan", "VIN1", "VIN1"), DoorLocation.LHFR);
            // Adding to the device's Measurements collection is what raises Connect's Measurement
            // event; exactly one event is expected per added measurement, and it carries the same
            // objects.
            var measurement = new Measurement(1.5, new Model(), MeasurementType.GAP, device, location);
            device.Measurements.Add(measurement);

            var e1 = Assert.Single(raised);
            Assert.Same(measurement, e1.Measurement);
            Assert.Same(device, e1.Device);
            Assert.Same(location, e1.Measurement.Location);

            // Once disconnected, its measurements are no longer raised.
            connect.Select(device).DisconnectFromDevice(true);
            device.Measurements.Add(new Measurement(2.5, new Model(), MeasurementType.GAP, device, location));
            Assert.Single(raised);
        }

        [Fact]
        public void ClosingDisconnectsEveryConnectedDeviceToBeConnectedAgain()
        {
            var connect = NewConnect();
            var devices = new[] { FakeDevice(), FakeDevice() };
            foreach (var device in devices)
            {
                // State is set by hand as if a real connection had succeeded, because the licence
                // here allows none.
                device.ConnectionStatus = ConnectionStatuses.Connected;
                device.PreviouslyConnected = true;
                connect.DevicesConnected.Add(device);
            }

            // PLS's DeviceShutDownProcedure, as the program closes.
            foreach (var d in connect.DevicesConnected)
            {
                var disc = connect.Select(d);
                // Each device gets the close-time disconnect in turn, through its own Select
                // result.
                disc.OnCloseDisconnect();
            }

            Assert.All(devices, d => Assert.Equal(ConnectionStatuses.Disconnected, d.ConnectionStatus));
            // The close-time disconnect is expected to leave PreviouslyConnected set, the flag the
            // test name ties to connecting again.
            Assert.All(devices, d => Assert.True(d.PreviouslyConnected));
        }

        [Fact]
        public void ConnectingWithNoDeviceReachableRaisesError()
        {
            var connect = NewConnect();
            var errors = new List<ErrorEventArgs>();
            connect.Error += (sender, e) => errors.Add(e);

            // The test expects that neither this host name nor COM7 answers on the machine running
            // it.
            var wifi = connect.CreateAndConnectToUnknownDevice("pod-7.plant.example", ConnectionType.WiFi, false);
            var serial = connect.CreateAndConnectToUnknownDevice("COM7", ConnectionType.Serial, false);

            // Errors arrive in call order, one per attempt, and each names the device object that
            // its attempt returned.
            Assert.Equal(new[] { "No EZDevice found", "Failed to open COM port" }, errors.Select(e => e.ErrorTitle));
            Assert.Equal(new[] { wifi, serial }, errors.Select(e => e.Device));
            Assert.Empty(connect.DevicesConnected);
            // A failed attempt leaves the device out of both lists.
            Assert.Empty(connect.Devices);
        }

        [Fact]
        public void SavedDevicesAreReadBackAndARemovedDeviceStaysRemoved()
        {
            // A random name gives each run its own folder, which does not exist yet.
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            try
            {
                var connect = NewConnect();
                // Loading from a folder that is absent yields no devices. SavedDevicesSave takes
                // no path, so it writes to the folder named here.
                connect.SavedDevicesLoad(folder);
                var speed = new EZDevice("S-100", DeviceType.SpeedPod, 3, "00:11", "COM4", "Port 4", ConnectionType.Serial, null, null, null, null);
                var energy = new EZDevice("E-200", DeviceType.EnergyPod);
                connect.Devices.Add(new EZSimpleDevice(ref speed) { PreviouslyConnected = true });
                connect.Devices.Add(new EZSimpleDevice(ref energy));
                connect.SavedDevicesSave();

                // A new instance reads from disk, so the checks that follow show the file holds
                // the devices, in the order they were added.
                var next = NewConnect();
                next.SavedDevicesLoad(folder);
                Assert.Equal(new[] { "S-100", "E-200" }, next.Devices.Select(d => d.SerialNumber));
                var read = next.Devices[0];
                Assert.Equal(DeviceType.SpeedPod, read.Type);
                Assert.Equal("COM4", read.COMPortAddress);
                Assert.True(read.PreviouslyConnected);
                Assert.False(next.Devices[1].PreviouslyConnected);

                // The removal is made on the reading instance and must reach the file, as the
                // third instance checks.
                next.Select(read).SavedDevicesRemove();

                var last = NewConnect();
                last.SavedDevicesLoad(folder);
                Assert.Equal("E-200", Assert.Single(last.Devices).SerialNumber);
            }
            finally
            {
                // The folder is checked first because Directory.Delete throws when it does not
                // exist.
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void SessionStartedAndEndedRaisesSessionEnd()
        {
            var connect = NewConnect();
            var device = FakeDevice();
            connect.DevicesConnected.Add(device);
            var steps = new List<string>();
            var ends = new List<SessionEndEventArgs>();
            // Every property change is recorded, so the final check also shows that no other
            // property was announced.
            connect.PropertyChanged += (sender, e) => steps.Add(e.PropertyName);
            connect.SessionEnd += (sender, e) => ends.Add(e);

            // Start and end are two separate Select calls, and the session flag is true between
            // them.
            connect.Select(device).StartSession();
            Assert.True(device.SessionActive);
            connect.Select(device).EndSession();

            Assert.False(device.SessionActive);
            Assert.Same(device, Assert.Single(ends).Device);
            Assert.Equal(new[] { "SessionStart", "SessionEnd" }, steps);
        }
    }
}
