/*
 * Drives Zebra scanners through the CoreScanner COM object and republishes their reads as
 * OnBarcodeScanned events. The constructor subscribes MotorolaBarcodeScanned to the COM
 * BarcodeEvent, opens the API for all scanner types, and registers for barcode events only when
 * opening succeeded. Each event's XML carries the barcode as hex byte values. These are decoded to
 * text and sent out together with the matching BarcodeScanner from a fresh GetScanners call.
 * ApiOpen holds the latest OpenApi result and is refreshed when serial ports change. Failures are
 * logged and reported through OnNotifyUser rather than thrown.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using CalvoMex.Debugging;
using CalvoMex.Extensions;
using Panasonic.Toughbook.BCR;
using System;
using System.Globalization;
using System.Linq;
using System.Text;

namespace CalvoMex.BarcodeInput.Scanner
{
    public class ZebraScannerManager
    {
        /// <summary>
        /// The single COM instance through which every open, query, command and event in this class
        /// passes.
        /// </summary>
        private CoreScanner.CCoreScannerClass _cCoreScannerClass;

        /// <summary>
        /// True only when the most recent OpenApi call got Success.
        /// </summary>
        public bool ApiOpen { get; set; }
        public List<string> UserMessages;
        /// <summary>
        /// Dispose walks this array, and while it is null Dispose returns at once.
        /// </summary>
        public Panasonic.Toughbook.BCR.BarcodeScanner[] toughScanners;

        /// <summary>
        /// Opens the CoreScanner API for all scanner types and registers for barcode events.
        /// </summary>
        public ZebraScannerManager()
        {
            UserMessages = new List<string>();
            _cCoreScannerClass = new CoreScanner.CCoreScannerClass();
            _cCoreScannerClass.BarcodeEvent += MotorolaBarcodeScanned;
            ApiOpen = OpenApi(ScannerTypes.All);
            if (ApiOpen)
            {
                // Builds an inArgs/cmdArgs XML with two arg-int values: 1, and the Barcode value,
                // which is also 1.
                string inXml = new XElement("inArgs",
                    new XElement("cmdArgs",
                        new XElement("arg-int", 1),
                        new XElement("arg-int", (int)ScannerEvents.Barcode))).ToString();
                _cCoreScannerClass.ExecCommand((int)ScannerOpCodes.RegisterForEvents, ref inXml, out string outXml, out int status);
            }
        }

        /// <summary>
        /// A serial port came or went, so a scanner may have been plugged in or out: the API is
        /// opened again to take in the scanners attached now.
        /// </summary>
        public void SerialPortService_PortsChanged(object sender, SerialPortService.PortsChangedArgs e)
        {
            // ApiOpen follows the outcome of this reopen, so a failure here turns it false even if
            // the API was open before.
            ApiOpen = OpenApi(ScannerTypes.All);
        }
        /// <summary>
        /// Opens the API for one scanner type and reports whether the status was Success. A locked
        /// or failed open is logged and gives false. An exception is logged, reported through
        /// OnNotifyUser, and also gives false.
        /// </summary>
        private bool OpenApi(ScannerTypes scannerType)
        {
            try
            {
                var status = CoreScannerStatus.Success;

                // Open the API
                short[] scannerTypeArray = { (short)scannerType };
                short numScannerTypes = 1;

                _cCoreScannerClass.Open(0, scannerTypeArray, numScannerTypes, out int apiStatus);
                // The int status is narrowed to short to match CoreScannerStatus's short base
                // before the cast.
                status = (CoreScannerStatus)(short)apiStatus;

                #region Implementation Notes
                // Open returns CoreScannerStatus.StatusLocked when another process (for example the
                // barcode windows service, or a second instance of the application) already holds the
                // lock on the COM resources. In that case the core barcode APIs are not available to
                // this application.
                #endregion

                switch (status)
                {
                    case CoreScannerStatus.Success:
                        Logger.Log("Core Scanner API Started Successfully", LogType.Info);
                        break;
                    case CoreScannerStatus.StatusLocked:
                        Logger.Log("Core Scanner API Locked.", LogType.Error);
                        break;
                    default:
                        Logger.Log($"Core Scanner API Failed To Start, Error Code: {status.ToString()}", LogType.Error);
                        break;
                }

                return status == CoreScannerStatus.Success;
            }
            catch (Exception ex)
            {
                ZebraScannerLogging.Log("Error Opening API", ScannerLogType.Error, ex);
                OnNotifyUser?.Invoke(this, new NotifyUserEventArgs { Message = "Error opening API" });
            }
            
            return false;
        }
        /// <summary>
        /// Asks the API for the attached scanners as XML and builds one BarcodeScanner from each
        /// scanner element's XML text. The id array has room for 255 ids. On any failure the error
        /// is logged and whatever was collected so far, possibly an empty list, is returned.
        /// </summary>
        public List<BarcodeScanner> GetScanners()
        {
            var scanners = new List<BarcodeScanner>();
            int[] connectedScannerIdList = new int[255];        // Array to hold connected scanner ID for current application
            int status;                                         // status of the call

            try
            {
                // Return the scanner info as XML.
                _cCoreScannerClass.GetScanners(out short numberOfScanners, connectedScannerIdList, out string xmlDoc, out status);

                XDocument document = XDocument.Parse(xmlDoc);
                document.Descendants("scanner").ForEach((scanner) =>
                {
                    scanners.Add(new BarcodeScanner(scanner.ToString()));
                });

            }
            catch (Exception ex)
            {
                ZebraScannerLogging.Log("Error Retreiving Scanners", ScannerLogType.Error, ex);
            }

            return scanners;
        }
        /// <summary>
        /// Sends RebootScanner to each scanner that GetScanners reports, reopening the API before
        /// each command. The reply XML is printed, and a failure for one scanner is logged before
        /// the loop moves on to the next.
        /// </summary>
        public void Reset()
        {
            var scanners = GetScanners();
            var cmdAsync = "XUA-45001-10";	
            for (int scannerIndex = 0; scannerIndex < scanners.Count(); scannerIndex++)
            {
                try
                {
                    
                    short[] scannerTypes = new short[1];

                    scannerTypes[0] = (short)ScannerTypes.All;
                    short numberOfScannerTypes = 1;
                    _cCoreScannerClass.Open(0, scannerTypes, numberOfScannerTypes, out int apiStatus);

                    int opStatus;
                    int resetType = (int)ScannerOpCodes.RebootScanner;

                    // Resetting
                    string outXML = "";
                    // The scannerID sent here is the ScannerId reported by GetScanners for this
                    // list position.
                    string inXML = "<inArgs>" +
                                        "<scannerID>" + scanners[scannerIndex].ScannerId + "</scannerID>" +
                                            "<cmdArgs>" +
                                                "<arg-string>" + cmdAsync + "</arg-string>" +
                                                "<arg-bool>TRUE</arg-bool>" +
                                                "<arg-bool>TRUE</arg-bool>" +
                                            "</cmdArgs>" +
                                        "</inArgs>";

                    _cCoreScannerClass.ExecCommand(resetType, ref inXML, out outXML, out opStatus);

                    Console.WriteLine(outXML);

                }
                catch (Exception ex)
                {
                    ZebraScannerLogging.Log("Could not reset connected devices. ", ScannerLogType.Error, ex);
                    continue;
                }
            }
        }

        /// <summary>
        /// Prints the AIM and raw payload of a Toughbook read, with bytes as space-separated
        /// decimals, so bytes 65 and 66 give "65 66 ". It then raises OnBarcodeScanned with
        /// TextData minus its first three characters, so "XYZABC" becomes "ABC". Text shorter than
        /// three characters makes Substring throw, and nothing here catches it.
        /// </summary>
        private void PanasonicBarcodeScanned(object sender, ScanDataEventArgs scanData)
        {
            Console.WriteLine("Toughbook Scanner Scanned Barcode ");
            Console.WriteLine("AimTextData: " + scanData.AimTextData);
            Console.WriteLine("AimLength" + scanData.AimLength);

            var AimBinaryDataString = "";
            scanData.AimBinaryData.ForEach(b => AimBinaryDataString += (int)b + " ");

            Console.WriteLine("AimBinaryData(as int): " + AimBinaryDataString);
            Console.WriteLine("TextData: " + scanData.TextData);
            Console.WriteLine("DataLength" + scanData.DataLength);


            var BinaryDataString = "";
            scanData.BinaryData.ForEach(b => BinaryDataString += (int)b + " ");
            Console.WriteLine("BinaryData(as int): " + BinaryDataString);

            OnBarcodeScanned?.Invoke(this, new BarcodeScannedEventArgs
            {
                Barcode = scanData.TextData.Substring(3)
            });
        }

        /// <summary>
        /// Decodes the datalabel of the first scandata under arg-xml. For example, "0x41 0x42 0x43"
        /// loses its "0x" prefixes, splits on spaces into 65, 66 and 67, and becomes "ABC". A
        /// missing datalabel or a non-hex token throws; the catch logs it and notifies the user
        /// instead of raising a barcode event.
        /// </summary>
        private void MotorolaBarcodeScanned(short eventType, ref string pscanData)
        {
            try
            {
                XDocument parsedDoc = XDocument.Parse(pscanData);
                string decodeDataString = parsedDoc.Descendants("arg-xml")
                                            .Descendants("scandata")
                                            .Elements()
                                            .Where(e => e.Name == "datalabel")
                                            .Select(e => e.Value)
                                            .FirstOrDefault()
                                            .Replace("0x", "");

                // Null when the event XML has no scannerID element, in which case no scanner
                // matches below.
                string scannerScanningId = parsedDoc.Descendants("scannerID")?.FirstOrDefault()?.Value;

                Console.WriteLine(scannerScanningId);
                // Queries the API again on every scan; Scanner is null when no listed scanner has
                // this id.
                var scanner = GetScanners().FirstOrDefault(s => s.ScannerId == scannerScanningId);


                var decimalValues = decodeDataString.Split(' ').Select((a) => int.Parse(a, NumberStyles.HexNumber));
                StringBuilder sb = new StringBuilder();
                foreach (int value in decimalValues)
                {
                    sb.Append((char)value);
                }

                // PScanData carries the untouched event XML, unlike on the Toughbook path.
                this.FireOnBarcodeScanned(this, new BarcodeScannedEventArgs { Barcode = sb.ToString(), Scanner = scanner, PScanData = pscanData});
            }
            catch (Exception ex)
            {
                ZebraScannerLogging.Log("Error processing scanned barcode", ScannerLogType.Error, ex);
                this.FireNotifyUser(this, new NotifyUserEventArgs
                {
                    Message = $"Error processing scanned barcode"
                });
            }
        }

        /// <summary>
        /// Disables each enabled Toughbook reader and uninitialises it. A failure on one reader is
        /// logged and the rest are still processed. The CoreScanner object is not touched.
        /// </summary>
        public void Dispose()
        {
            if (toughScanners == null)
                return;

            foreach (Panasonic.Toughbook.BCR.BarcodeScanner currBarcodeReader in toughScanners)
            {
                try
                {
                    if (currBarcodeReader.IsEnabled)
                    {
                        currBarcodeReader.Disable();
                    }

                    currBarcodeReader.Uninitialize();
                }
                catch (Exception ex)
                {
                    ZebraScannerLogging.Log("Error disposing scanner", ScannerLogType.Error, ex);
                }
            }
        }

        public event EventHandler<BarcodeScannedEventArgs> OnBarcodeScanned;
        public void FireOnBarcodeScanned(object sender, BarcodeScannedEventArgs e)
        {
            // Copying the delegate first keeps a concurrent unsubscribe from nulling it between
            // the check and the call.
            var handler = OnBarcodeScanned;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        public event EventHandler<NotifyUserEventArgs> OnNotifyUser;
        public void FireNotifyUser(object sender, NotifyUserEventArgs e)
        {
            var handler = OnNotifyUser;
            if (handler != null)
            {
                handler(sender, e);
            }
        }
    }
}
