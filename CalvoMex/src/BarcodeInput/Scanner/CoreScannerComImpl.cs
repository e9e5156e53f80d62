/*
 * Wraps the COM scanner object behind ICoreScanner. It opens the library for chosen scanner types,
 * registers for events, lists attached scanners and forwards each barcode event as a parsed
 * BarcodeEventArgs. Commands with arguments go through ExecCommand with inArgs XML built here, and
 * status codes are checked by ValidateStatus. Open has to run before event registration or scanner
 * queries; Manager does this once for a shared instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml.Linq;

namespace CalvoMex.BarcodeInput.Scanner
{

    /// <summary>A barcode scanner COM impl.</summary>
    internal class CoreScannerComImpl : ICoreScanner
    {
        private readonly CoreScanner.CCoreScanner _cCoreScanner;
        /// <summary>
        /// This is a settable delegate, not an event, and subscribers combine into it with +=;
        /// while it is null, incoming scans are dropped without their XML being parsed.
        /// </summary>
        public EventHandler<BarcodeEventArgs> WhenBarcodeScanned { get; set; }

        public CoreScannerComImpl()
        {
            _cCoreScanner = new CoreScanner.CCoreScannerClass();
            // Subscribing in the constructor means events reach the handler as soon as Open and
            // RegisterEvents succeed.
            _cCoreScanner.BarcodeEvent += CCoreScannerOnBarcodeEvent;
        }

        /// <summary>
        /// Only three status values throw; every other status returns silently.
        /// </summary>
        private void ValidateStatus(ScannerStatus status)
        {
            switch (status)
            {
                case ScannerStatus.CommLibUnavailable:
                    throw new InvalidOperationException("COM library unavailable");
                case ScannerStatus.InvalidAppHandle:
                    throw new ArgumentException("Application handle is invalid");
                case ScannerStatus.OperationFailed:
                    throw new Exception("Operation Failed");
            }
        }

        private void CCoreScannerOnBarcodeEvent(short eventType, ref String pscanData)
        {
            // Parsing runs inside the COM callback, so a payload that BarcodeEventArgs cannot
            // parse throws here and not in the subscribers.
            WhenBarcodeScanned?.Invoke(this, new BarcodeEventArgs(eventType, pscanData));
        }

        public void Open(ScannerTypes scannerTypes)
        {
            int status;
            // Each flag set in scannerTypes becomes one short entry, and the array length is
            // passed as the count that the COM call takes.
            var scannerIdList = scannerTypes.GetFlags<short>().ToArray();
            var numberOfScannerTypes = (short)scannerIdList.Length;

            _cCoreScanner.Open(Application.Handle.ToValue(),
                              scannerIdList,
                              numberOfScannerTypes,
                              out status);

            ValidateStatus(status.ToStatusEnum());
        }

        public void Close()
        {
            int status;
            _cCoreScanner.Close(Application.Handle.ToValue(), out status);
            ValidateStatus(status.ToStatusEnum());
        }

        public void RegisterEvents(ScannerEvents scannerEvents)
        {
            string inXml, outXml;
            int status = 0;

            var scannerEventsList = scannerEvents.GetFlags<int>().ToArray();
            var numberOfEvents = scannerEventsList.Length;

            // With no flags set, no command is sent, and status stays 0, which still goes through
            // ValidateStatus.
            if (numberOfEvents > 0)
            {
                // For two flags, the XML holds an arg-int of 2 followed by an arg-int that lists
                // both integer values separated by a comma.
                inXml = new XElement("inArgs",
                    new XElement("cmdArgs",
                        new XElement("arg-int", numberOfEvents),
                        new XElement("arg-int", string.Join(",", scannerEventsList)))).ToString();


                _cCoreScanner.ExecCommand(ScannerCommand.RegisterEvents.ToValue(), ref inXml, out outXml, out status);
            }

            ValidateStatus(status.ToStatusEnum());
        }

        public void UnregisterEvents(ScannerEvents scannerEvents)
        {
            string inXml, outXml;
            int status;

            var scannerEventsList = scannerEvents.GetFlags<int>().ToArray();
            var numberOfEvents = scannerEventsList.Length;

            // Unlike RegisterEvents, an empty flag set here skips both the command and the status
            // check.
            if (numberOfEvents > 0)
            {
                inXml = new XElement("inArgs",
                    new XElement("cmdArgs",
                        new XElement("arg-int", numberOfEvents),
                        new XElement("arg-int", string.Join(",", scannerEventsList)))).ToString();


                _cCoreScanner.ExecCommand(ScannerCommand.UnregisterEvents.ToValue(), ref inXml, out outXml, out status);
                ValidateStatus(status.ToStatusEnum());
            }
        }

        public IEnumerable<ScannerInfo> GetScanners()
        {
            short numberOfScanners;
            int status;
            string scannerTypes;
            // The array has room for 255 IDs, and only the first numberOfScanners entries are
            // read.
            var scannerIdList = new int[255];

            _cCoreScanner.GetScanners(out numberOfScanners, scannerIdList, out scannerTypes, out status);

            // When a scanner is attached and the reported types lack SNAPI, the host mode switch
            // is sent and the thread blocks for ten seconds, but the IDs and count already read
            // are still the ones returned.
            if (numberOfScanners > 0 && !scannerTypes.Contains("SNAPI"))
            {
                ChangeModeToSnapi();
                Thread.Sleep(10000);
            }

            ValidateStatus(status.ToStatusEnum());

            // The result is lazy: GetScannerInfo runs for each ID only when it is enumerated, and
            // any scanner whose query or parsing throws is written to the console and left out.
            return scannerIdList.Take(numberOfScanners)
                                .Select(i =>
                                {
                                    try
                                    {
                                        return GetScannerInfo(i);
                                    }
                                    catch (Exception e)
                                    {
                                        Console.WriteLine(e.ToString());
                                        return null;
                                    }
                                })
                                .Where(i => i != null);
        }

        /// <summary>
        /// Sends the host mode switch to scanner ID 1 only, with the fixed string argument and two
        /// TRUE flags; its status is neither checked nor returned.
        /// </summary>
        public void ChangeModeToSnapi()
        {
            string PROG_KEY = "XUA-45001-10";
            string outXml;
            int status;
            int opcode = (int)ScannerOpCodes.DeviceSwitchHostMode;
            string inXml = "";

            inXml = "<inArgs>" +
                    "<scannerID>" + 1.ToString() + "</scannerID>" +
                    "<cmdArgs>" +
                    "<arg-string>" + PROG_KEY + "</arg-string>" +
                    "<arg-bool>TRUE</arg-bool>" +
                    "<arg-bool>TRUE</arg-bool>" +
                    "</cmdArgs>" + "</inArgs>";

            _cCoreScanner.ExecCommand(opcode, ref inXml, out outXml, out status);
        }

        public ScannerInfo GetScannerInfo(int scannerId)
        {
            var inXml = new XElement("inArgs", new XElement("scannerID", scannerId)).ToString();
            string outXml;
            int status;

            // Let's get all the attributes first, looking for 20007 (product class), and 535 (date of manufacture)
            _cCoreScanner.ExecCommand(ScannerCommand.GetAllAttributes.ToValue(), ref inXml, out outXml, out status);
            ValidateStatus(status.ToStatusEnum());

            var requiredAttributes = new[] { "535", "20007" };
            var outArgs = XElement.Parse(outXml);
            // Only IDs that are both supported and required go into attrib_list, so a scanner that
            // lacks one gets no value for it; ScannerInfo's lookup then throws, and GetScanners
            // drops that scanner.
            inXml = new XElement("inArgs",
                new XElement("scannerID", scannerId),
                new XElement("cmdArgs", new XElement("arg-xml",
                    new XElement("attrib_list",
                        string.Join(",",
                            outArgs.Descendants()
                                .Where(e => e.Name == "attribute")
                                .Select(e => e.Value)
                                .Where(e => requiredAttributes.Contains(e))))))).ToString();

            // And now let's get the values of the attributes we need
            _cCoreScanner.ExecCommand(ScannerCommand.GetAttribute.ToValue(), ref inXml, out outXml, out status);
            ValidateStatus(status.ToStatusEnum());

            return new ScannerInfo(outXml);
        }
    }
}
