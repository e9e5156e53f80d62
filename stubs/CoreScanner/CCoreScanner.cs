// Stand-in for the Zebra CoreScanner COM interop (CCoreScanner, CCoreScannerClass), with only the
// methods that CalvoMex/src/BarcodeInput/Scanner calls. It stands for a machine with no scanner
// attached: the driver opens and closes, lists no scanner, and a command sent to a scanner finds
// none (status 108, the callers' ScannerStatus.InvalidScannerId).
using System.Xml.Linq;

namespace CoreScanner
{
    public delegate void _ICoreScannerEvents_BarcodeEventEventHandler(short eventType, ref string pscanData);

    public interface CCoreScanner
    {
        /// <summary>A scan from an attached scanner; with none attached it is never raised.</summary>
        event _ICoreScannerEvents_BarcodeEventEventHandler BarcodeEvent;
        void Open(int appHandle, short[] scannerTypes, short numberOfScannerTypes, out int status);
        void Close(int appHandle, out int status);
        void GetScanners(out short numberOfScanners, int[] scannerIdList, out string outXml, out int status);
        void ExecCommand(int opcode, ref string inXml, out string outXml, out int status);
    }

    public class CCoreScannerClass : CCoreScanner
    {
        private const int Success = 0;
        private const int InvalidScannerId = 108;

        public event _ICoreScannerEvents_BarcodeEventEventHandler BarcodeEvent { add { } remove { } }

        public void Open(int appHandle, short[] scannerTypes, short numberOfScannerTypes, out int status)
        {
            status = Success;
        }

        public void Close(int appHandle, out int status)
        {
            status = Success;
        }

        /// <summary>No scanner is attached: the count is 0 and the list is empty.</summary>
        public void GetScanners(out short numberOfScanners, int[] scannerIdList, out string outXml, out int status)
        {
            numberOfScanners = 0;
            outXml = new XElement("scanners").ToString();
            status = Success;
        }

        /// <summary>
        /// A command naming a scanner finds none; one addressed to the driver (such as registering
        /// for events) succeeds.
        /// </summary>
        public void ExecCommand(int opcode, ref string inXml, out string outXml, out int status)
        {
            outXml = new XElement("outArgs").ToString();
            bool namesScanner = !string.IsNullOrEmpty(inXml) && XElement.Parse(inXml).Element("scannerID") != null;
            status = namesScanner ? InvalidScannerId : Success;
        }
    }
}
