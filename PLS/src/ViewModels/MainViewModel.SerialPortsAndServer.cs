/*
 * Connects the program to two serial barcode sources, a scanner port and an AIS port, and passes
 * lines read from them to OnVinAndModelReceived from background tasks, updating the connection
 * icon and text through the UI dispatcher. When the AIS read loop fails, it closes the port and
 * starts WaitForAisAndAttemptReconnect, which calls AisConnect every five seconds while that port
 * object stays closed. GetModel resolves a VIN to a Model: with "Server" in Inputs it calls a
 * stored procedure over the connection from GetDatabaseCon and falls back to VIN-mask matching
 * when the connection is closed or the result throws; otherwise it matches masks locally. Other
 * helpers list serial ports and the processor ID through WMI, and map CurrentModel's door
 * locations to flags and display names. Several methods write shared fields (lastVin, lastModel,
 * lastAge, vehicle, _continueCheckingServer) that other parts of the class read.
 */
using System;
using System.Linq;
using System.Windows;
using System.IO.Ports;
using System.Windows.Media.Imaging;
using CalvoMex.MVVM;
using DevExpress.Xpf.Core;
using CalvoMex.EZAnything.Data;
using CalvoMex.EZAnything.Data.Models;
using System.Threading.Tasks;
using System.Net.NetworkInformation;
using System.Data.SqlClient;
using System.Data;
using CalvoMex.EZAnything.Data.Interfaces;
using System.Security.Cryptography;
using System.Collections.Generic;
using PLS.PLSSettings;
using System.Management;
using System.Runtime.Remoting.Messaging;

namespace PLS.ViewModels
{
    public partial class MainViewModel : BindableBase
    {
        #region Logic
        /// <summary>
        /// Opens the named port at 9600 baud, 8 data bits, no parity, one stop bit, with
        /// carriage-return line endings, then starts a read loop; a null or empty name returns at
        /// once. The port is a local, so only the background loop holds it after this method
        /// returns.
        /// </summary>
        public void ConnectToComScanner(string _scannerCOMString)
        {
            if (string.IsNullOrEmpty(_scannerCOMString))
            {
                return;
            }
            SerialPort ScannerCOM = new SerialPort(_scannerCOMString);

            ScannerCOM.BaudRate = 9600;
            ScannerCOM.DataBits = 8;
            ScannerCOM.StopBits = StopBits.One;
            ScannerCOM.Parity = Parity.None;
            ScannerCOM.NewLine = "\r";
            ScannerCOM.WriteTimeout = 2000;

            if (ScannerCOM.IsOpen)
            {
                ScannerCOM.Close();
            }
            // There is no try here, so a failure in Open (missing or busy port) propagates to the
            // caller and no read loop is started.
            ScannerCOM.Open();

            if (ScannerCOM.IsOpen)
            {
                // scannerfoundafterstartup is set only after a successful Open.
                Application.Current.Dispatcher.Invoke(() => ServerConnectionIcon = new BitmapImage(new Uri("pack://application:,,,/resources/barcodeconnected.png")));
                scannerfoundafterstartup = true;
            }

            Task.Run(() =>
            {
                // ReadLine blocks until a "\r"-terminated line arrives, because no ReadTimeout is
                // set; the loop ends only when the port closes or a read throws.
                while (ScannerCOM?.IsOpen ?? false)
                {
                    try
                    {
                        string barcode = ScannerCOM.ReadLine();
                        // Scans are dropped while COM input is disabled (a soft-close vehicle).
                        if (comInputEnabled)
                            OnVinAndModelReceived(barcode);
                    }
                    catch (Exception ex1)
                    {
                        // Any read error ends this loop for good: the icon switches to
                        // disconnected and _continueCheckingServer is cleared on the UI thread;
                        // unlike the AIS path, no reconnect is scheduled for the scanner.
                        Console.WriteLine(ex1.Message);
                        Application.Current.Dispatcher.Invoke(() => ServerConnectionIcon = new BitmapImage(new Uri("pack://application:,,,/resources/serverdisconnected.png")));
                        Application.Current.Dispatcher.Invoke(() => _continueCheckingServer = false);
                        return;
                    }
                }
            });
        }

        /// <summary>
        /// Returns the AIS port whether or not it opened, or null for a null or empty name.
        /// _continueCheckingServer is cleared before the port is touched. An existing open port is
        /// closed and dropped, so InitAis builds a fresh one; an existing closed port is kept and
        /// reopened as the same object.
        /// </summary>
        public SerialPort AisConnect(string _aisSerialPortString)
        {
            if (_aisSerialPortString == null || _aisSerialPortString == "")
            {
                return null;
            }
            _attemptingAisConnection = true;

            Application.Current.Dispatcher.Invoke(() => _continueCheckingServer = false);
            if (AisSerialPort != null)
            {
                if (AisSerialPort?.IsOpen ?? false)
                {
                    AisSerialPort.Close();
                    AisSerialPort = null;
                }
            }
            // First call: the field is null, so InitAis creates the port. Call from the reconnect
            // loop: the failed port is closed but not null, so it is reused.
            if (AisSerialPort == null)
            {
                AisSerialPort = InitAis(_aisSerialPortString);
            }

            try // try to connect to the AIS
            {
                // An IOException from Open (device absent) lands in the catch below, which only
                // updates the display; further attempts happen only when
                // WaitForAisAndAttemptReconnect is the caller and keeps looping.
                AisSerialPort.Open();

                if (AisSerialPort?.IsOpen ?? false)
                {
                    Application.Current.Dispatcher.Invoke(() => ServerConnectionIcon = new BitmapImage(new Uri("pack://application:,,,/resources/server.png")));
                    Application.Current.Dispatcher.Invoke(() => ServerConnectionText = "AIS");
                    Console.WriteLine("Connected to AIS SerialPort: " + AisSerialPort.PortName);
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(() => ServerConnectionIcon = new BitmapImage(new Uri("pack://application:,,,/resources/serverdisconnected.png")));
                    Application.Current.Dispatcher.Invoke(() => ServerConnectionText = "");
                    Console.WriteLine("Disconnected from AIS SerialPort: " + AisSerialPort.PortName);
                }

                // Each successful call starts a new reader task; it reads the field, not a local,
                // so it follows whatever port object AisSerialPort holds.
                Task.Run(() => // this will return and stop reading if the port is closed
                {
                    while (AisSerialPort?.IsOpen ?? false)
                    {
                        try
                        {
                            string response = AisSerialPort.ReadLine();
                            OnVinAndModelReceived(response);
                        }
                        catch (Exception ex1)
                        {
                            Console.WriteLine(ex1.Message);
                            // Close has its own try so that a failure closing a removed device
                            // does not skip the display reset and the reconnect below.
                            try
                            {
                                AisSerialPort?.Close();
                            }
                            catch (Exception ex3)
                            {
                                Console.WriteLine(ex3.Message);
                            }
                            Application.Current.Dispatcher.Invoke(() => ServerConnectionIcon = new BitmapImage(new Uri("pack://application:,,,/resources/serverdisconnected.png")));
                            Application.Current.Dispatcher.Invoke(() => ServerConnectionText = "");
                            Application.Current.Dispatcher.Invoke(() => _continueCheckingServer = false);
                            // The flag is cleared before the retry loop starts, and the loop's
                            // AisConnect calls set it again.
                            _attemptingAisConnection = false;
                            Task.Run(() => WaitForAisAndAttemptReconnect(_aisSerialPortString));
                            return;
                        }
                    }
                });
            }
            catch (System.IO.IOException ex2)
            {
                Console.WriteLine(ex2.Message);
                Application.Current.Dispatcher.Invoke(() => ServerConnectionIcon = new BitmapImage(new Uri("pack://application:,,,/resources/serverdisconnected.png")));
                Application.Current.Dispatcher.Invoke(() => ServerConnectionText = "");
                Application.Current.Dispatcher.Invoke(() => _continueCheckingServer = false);
            }
            catch (Exception ex4)
            {
                Console.WriteLine(ex4.Message);
            }
            return AisSerialPort;
        }

        /// <summary>
        /// Applies the same line settings as the scanner port and subscribes PortError. It assigns
        /// the field itself and returns that same instance, so the assignment in AisConnect stores
        /// the identical object.
        /// </summary>
        private SerialPort InitAis(string _aisSerialPortString)
        {
            AisSerialPort = new SerialPort(_aisSerialPortString);
            AisSerialPort.BaudRate = 9600;
            AisSerialPort.DataBits = 8;
            AisSerialPort.StopBits = StopBits.One;
            AisSerialPort.Parity = Parity.None;
            AisSerialPort.NewLine = "\r";
            AisSerialPort.WriteTimeout = 2000;
            AisSerialPort.ErrorReceived += PortError;

            return AisSerialPort;
        }

        /// <summary>
        /// The condition is true only while a port object exists and is closed: a null field gives
        /// null, which is not equal to false, so the loop never runs then. Each pass waits 5000 ms
        /// and calls AisConnect; once Open succeeds, IsOpen is true and the loop ends. Being async
        /// void, callers cannot await it or observe its exceptions.
        /// </summary>
        public async void WaitForAisAndAttemptReconnect(string _aisSerialPortString) // if the ais turns off or we get disconnected, we need to wait till we can connect again
        {
            while (AisSerialPort?.IsOpen == false) // while the port is closed
            {
                await Task.Delay(5000);
                AisConnect(_aisSerialPortString);
            }
        }

        /// <summary>
        /// Subscribed in InitAis; its body is empty, so ErrorReceived events have no effect.
        /// </summary>
        public void PortError(object sender, SerialErrorReceivedEventArgs e) { }

        /// <summary>
        /// Queries WMI for Win32_Processor and keeps the ProcessorID of the first object returned,
        /// printing it; the id stays empty when the query returns nothing.
        /// </summary>
        public void CheckProcessorID()
        {
            ManagementObjectSearcher mbs = new ManagementObjectSearcher("Select * From Win32_processor");
            ManagementObjectCollection mbsList = mbs.Get();
            string id = "";
            foreach (ManagementObject mo in mbsList)
            {
                id = mo["ProcessorID"].ToString();
                break;
            }
            Console.WriteLine("ProcessorID: " + id);
        }

        /// <summary>
        /// Calls DisableUselessButtons on every item of MeasurementQueryables first; the 600 ms
        /// delay comes afterwards and nothing follows it.
        /// </summary>
        public async void DisableUselessButtons()
        {
            MeasurementQueryables.ForEach(mq => mq.DisableUselessButtons());
            await Task.Delay(600);
        }

        /// <summary>
        /// Queries WMI for Plug and Play devices of one device class and cuts the port name out of
        /// Caption, which the code expects as "Description (NAME)". Example: Description "USB
        /// Serial Device" (17 chars), Caption "USB Serial Device (COM3)" (24 chars) gives
        /// Substring(19, 24 - 17 - 3 = 4) = "COM3", and the pair ("COM3", "COM3 (USB Serial
        /// Device)"). A Caption not in that shape makes Substring throw.
        /// </summary>
        public static List<ComboBoxPairs> GetSerialPorts() // The gets all the Com Ports in
        {
            List<ComboBoxPairs> result = new List<ComboBoxPairs>();
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(@"root\CIMV2",
            "SELECT * FROM Win32_PnPEntity WHERE ClassGuid=\"{4d36e978-e325-11ce-bfc1-08002be10318}\"");

            var ports = searcher.Get();
            foreach (ManagementBaseObject port in ports)
            {
                string caption = (string)port.GetPropertyValue("Caption");
                string description = (string)port.GetPropertyValue("Description");
                string portName = caption.Substring(description.Length + 2, caption.Length - description.Length - 3);
                result.Add(new ComboBoxPairs(portName, portName + " (" + description + ")"));
            }
            ports.Dispose();
            return result;
        }

        /// <summary>
        /// Builds the connection string from the sqlServerIP and sqlServerPort settings (both
        /// default to empty) with a 5-second connection timeout. A failed Open is swallowed and the
        /// closed connection is still returned, so callers must check State before use, as GetModel
        /// does.
        /// </summary>
        private SqlConnection GetDatabaseCon()
        {
            string server_ip = PLSSettings.GetSetting<string>(nameof(PLSSettingsModel.sqlServerIP), "");
            string server_port = PLSSettings.GetSetting<string>(nameof(PLSSettingsModel.sqlServerPort), "");
            SqlConnection db = new SqlConnection();
            db.ConnectionString = "Server=" + server_ip + "," + server_port + ";Database=INSPECT;User ID=inspect;Password=PLACEHOLDER_PASSWORD" + ";Connection Timeout=5";
            try
            {
                db.Open();
            }
            catch
            {
                var disconnectedicon = new Uri("pack://application:,,,/resources/serverdisconnected.png");
                Application.Current.Dispatcher.Invoke(() => {
                    // Uri compares by value here, so the icon and text are replaced only when the
                    // current icon is not already the disconnected image.
                    if (ServerConnectionIcon.UriSource != disconnectedicon)
                    {
                        ServerConnectionIcon = new BitmapImage(new Uri("pack://application:,,,/resources/serverdisconnected.png"));
                        ServerConnectionText = "";
                    }
                }
                );
            }
            return db;
        }

        /// <summary>
        /// Runs only when Inputs contains "Server". It imports an RSA public key with exponent
        /// 65537, builds a Rijndael key from the characters of keyTxt, encrypts that key and the
        /// generated IV with PKCS#1 v1.5 padding (false means no OAEP), and reads a MAC address.
        /// </summary>
        public void SoftwareValidation()
        {
            if (Inputs.Contains("Server"))
            {
                Byte[] modulus = new Byte[128]; // PLACEHOLDER_RSA_MODULUS
                Byte[] exponent = { 1, 0, 1 };
                RSACryptoServiceProvider RSA = new RSACryptoServiceProvider();
                System.Security.Cryptography.RSAParameters RSAKeyInfo = new System.Security.Cryptography.RSAParameters();
                RSAKeyInfo.Modulus = modulus;
                RSAKeyInfo.Exponent = exponent;
                RSA.ImportParameters(RSAKeyInfo);
                RijndaelManaged RDel = new RijndaelManaged();
                Byte[] temp;
                string keyTxt = "PLACEHOLDER_KEY_";
                temp = new Byte[keyTxt.Length];
                for (int i = 0; i < keyTxt.Length; i++)
                {
                    // Each character is cast to a byte, keeping only its low 8 bits; the key
                    // length equals the string length and must be a size Rijndael accepts (16, 24
                    // or 32 bytes) or the Key setter throws.
                    temp[i] = (byte)keyTxt[i];
                }
                RDel.Key = temp;
                RSA.Encrypt(RDel.Key, false);
                RSA.Encrypt(RDel.IV, false);

                // Takes the MAC of the first interface that is up, as uppercase hex without
                // separators; null when no interface is up.
                var val = NetworkInterface.GetAllNetworkInterfaces()
    .Where(nic => nic.OperationalStatus == OperationalStatus.Up)
    .Select(nic => nic.GetPhysicalAddress().ToString())
    .FirstOrDefault();
            }
        }

        /// <summary>
        /// A null VIN is treated as empty. With "Server" in Inputs the database answers first;
        /// otherwise models are matched by their VIN masks. Every path that builds a vehicle stores
        /// it in the vehicle field and lastModel, which GetVehicle and other members read.
        /// </summary>
        public Model GetModel(string vin)
        {
            if (vin == null)
            {
                vin = string.Empty;
            }

            if (Inputs.Contains("Server"))
            {
                vin = HandleVin(vin, 17, true);
                lastVin = vin;
                // lastModel and lastAge are reset before the query so a failed lookup does not
                // carry the previous vehicle's age into the top bar.
                lastModel = null;
                lastAge = 0;
                using (SqlConnection inspectConVS = GetDatabaseCon())
                {
                Console.WriteLine("Getting Model");
                // A closed connection means GetDatabaseCon could not open it; that case goes to
                // the mask-matching branch at the end with export turned off.
                if (inspectConVS.State == ConnectionState.Open)
                {
                    Console.WriteLine("Open. Executing");
                    using (SqlCommand sqlCmd = new SqlCommand())
                    {
                    // Parameter names and sizes must match dbo.custom_get_product_age: input Vin
                    // of 17 characters, outputs product (35 characters) and age (decimal).
                    sqlCmd.Parameters.Add(
                        new SqlParameter
                        {
                            Direction = ParameterDirection.Input,
                            ParameterName = "Vin",
                            Value = vin,
                            DbType = DbType.String,
                            Size = 17
                        });
                    sqlCmd.Parameters.Add(
                        new SqlParameter
                        {
                            Direction = ParameterDirection.Output,
                            ParameterName = "product",
                            DbType = DbType.String,
                            Size = 35
                        });
                    sqlCmd.Parameters.Add(
                        new SqlParameter
                        {
                            Direction = ParameterDirection.Output,
                            ParameterName = "age",
                            DbType = DbType.Decimal,
                            Size = 4
                        });
                    sqlCmd.Connection = inspectConVS;
                    sqlCmd.CommandType = CommandType.StoredProcedure;
                    sqlCmd.CommandText = "dbo.custom_get_product_age";
                    try
                    {
                        // An execution error is only logged; the output values are then left
                        // unset, and the block below handles that by throwing into its catch or
                        // finding no model.
                        sqlCmd.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(ex.ToString());
                    }
                    Console.WriteLine("Parameter");
                    Console.WriteLine(sqlCmd.Parameters[0].Value?.ToString());
                    Console.WriteLine(sqlCmd.Parameters[1].Value?.ToString());
                    Console.WriteLine(sqlCmd.Parameters[2].Value?.ToString());
                    try
                    {
                        // A null product value makes ToString throw, and an age that cannot be
                        // unboxed as decimal throws too; both reach the catch below.
                        var q = Models?.FirstOrDefault(m => m.Id == sqlCmd.Parameters[1].Value.ToString());
                        lastModel = q;
                        // The decimal age is truncated toward zero, so 12.7 becomes 12 hours.
                        lastAge = (int)(decimal)(sqlCmd.Parameters[2]?.Value ?? 0);
                        AdditionalTopBarData = "Age: " + lastAge + " Hours";

                        // vehicle.Name comes from the database match and stays null when the
                        // product is unknown, even though a placeholder model is returned.
                        vehicle = new Vehicle { Name = q?.DisplayName, Age = lastAge, Vin = vin };
                        // An unknown product returns the UnknownModel placeholder and disables
                        // export; a matched product enables it.
                        if (q == null)
                        {
                            q = UnknownModel();
                            CanExport = false;
                        }
                        else
                        {
                            CanExport = true;
                        }
                        q.AsString = q.Id;
                        return q;
                    }
                    catch
                    {
                        // On failure the display shows disconnected and the model is found by VIN
                        // mask instead; this path can return null because it does not fall back to
                        // UnknownModel. lastAge is 0 unless the failure came after it was set.
                        Application.Current.Dispatcher.Invoke(() => ServerConnectionIcon = new BitmapImage(new Uri("pack://application:,,,/resources/serverdisconnected.png")));
                        Application.Current.Dispatcher.Invoke(() => ServerConnectionText = "");
                        var model = Models?.FirstOrDefault(m => m.MatchesMask(vin));
                        lastModel = model;
                        vehicle = new Vehicle { Name = model?.DisplayName, Age = lastAge, Vin = vin };
                        AdditionalTopBarData = "Age: " + lastAge + " Hours";
                        if (model != null)
                        {
                            model.AsString = model.Id;
                        }
                        return model;
                    }
                    }
                }
                else
                {
                    // Same mask fallback, but a miss returns UnknownModel instead of null.
                    var model = Models?.FirstOrDefault(m => m.MatchesMask(vin));
                    if (model == null)
                    {
                        model = UnknownModel();
                    }
                    lastModel = model;
                    vehicle = new Vehicle { Name = model?.DisplayName, Age = lastAge, Vin = vin };
                    if (model != null)
                    {
                        model.AsString = model.Id;
                    }
                    canExport = false;
                    AdditionalTopBarData = "Age: " + lastAge + " Hours";
                    return model;
                }
                }
            }
            else
            {
                // Models with the all-wildcard mask are skipped in the first pass, and the loop
                // does not break, so the last matching model wins: with two matches, the later one
                // in Models is used. Only then is the wildcard model tried, then UnknownModel.
                Model m1 = null;
                foreach (Model m in Models)
                {
                    if (m.VinMask == "?-?-?-?-?-?-?-?-?-?-?-?-?-?-?-?-?-")
                    {
                        continue;
                    }
                    if (m.MatchesMask(vin))
                    {
                        m1 = m;

                    }
                }

                if (m1 == null)
                {
                    m1 = Models.Where(x => x.VinMask == "?-?-?-?-?-?-?-?-?-?-?-?-?-?-?-?-?-").FirstOrDefault();
                    if (m1 == null)
                    {
                        m1 = UnknownModel();
                    }
                }
                // Reached only when UnknownModel returned null. A VIN longer than 17 characters
                // loses its first character here, and when nothing matches a random model from
                // Models is picked.
                if (m1 == null)
                {
                    lastVin = vin;
                    if (vin.Length > 17)
                    {
                        vin = vin.Substring(1);
                    }
                    lastModel = null;
                    lastAge = 0;

                    Model m = Models?.FirstOrDefault(x => x.MatchesMask(vin));
                    if (Models != null && Models.Count() > 0 && m == null)
                    {
                        int i = new Random().Next(0, Models.Count);
                        m = Models?.ElementAt(i);
                    }
                    if (m == null)
                    {
                        m = UnknownModel();
                    }
                    lastModel = m;
                    vehicle = new Vehicle { Name = m?.DisplayName, Age = lastAge, Vin = vin };
                    if (m != null)
                    {
                        m.AsString = m.Id;
                    }
                    return m;
                }
                // lastVin is not updated on this path, and the age is always 0.
                lastAge = 0;
                vehicle = new Vehicle { Name = m1.DisplayName, Age = lastAge, Vin = vin };
                lastModel = m1;
                return m1;
            }
        }

        /// <summary>
        /// Locations are added in a fixed order: LHFR, LHRR, RHFR, RHRR, Hood, Trunk. CurrentModel
        /// is not checked for null here, unlike the next method.
        /// </summary>
        public List<DoorLocation> GetEnabledLocationsOfCurrentModel()
        {
            List<DoorLocation> result = new List<DoorLocation>();
            if (CurrentModel.IsLHFREnabled)
            {
                result.Add(DoorLocation.LHFR);
            }
            if (CurrentModel.IsLHRREnabled)
            {
                result.Add(DoorLocation.LHRR);
            }
            if (CurrentModel.IsRHFREnabled)
            {
                result.Add(DoorLocation.RHFR);
            }
            if (CurrentModel.IsRHRREnabled)
            {
                result.Add(DoorLocation.RHRR);
            }
            if (CurrentModel.IsHoodEnabled)
            {
                result.Add(DoorLocation.Hood);
            }
            if (CurrentModel.IsTrunkEnabled)
            {
                result.Add(DoorLocation.Trunk);
            }
            return result;
        }

        /// <summary>
        /// Returns "" when CurrentModel is null and for Invalid or any value outside the six named
        /// locations.
        /// </summary>
        public string GetDisplayNameOfCurrentModelBasedOnLocation(DoorLocation loc)
        {
            if (CurrentModel == null)
            {
                return "";
            }

            switch (loc)
            {
                case DoorLocation.Hood:
                    return CurrentModel.HoodDisplayName;
                case DoorLocation.LHFR:
                    return CurrentModel.LHFRDisplayName;
                case DoorLocation.LHRR:
                    return CurrentModel.LHRRDisplayName;
                case DoorLocation.RHFR:
                    return CurrentModel.RHFRDisplayName;
                case DoorLocation.RHRR:
                    return CurrentModel.RHRRDisplayName;
                case DoorLocation.Trunk:
                    return CurrentModel.TrunkDisplayName;
                case DoorLocation.Invalid:
                    return "";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Returns the Vehicle last stored in the field, which GetModel sets.
        /// </summary>
        public Vehicle GetVehicle() { return vehicle; }
        #endregion
    }
}
