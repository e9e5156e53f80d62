/*
 * Parses the XML payload that the COM scanner object sends with each barcode event into typed,
 * read-only values. The constructor reads the scandata element under outArgs/arg-xml. It turns the
 * space-separated hex strings for the label and the raw data into byte arrays. The scanner ID
 * comes from outArgs itself rather than from scandata. CoreScannerComImpl builds one instance per
 * incoming event.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace CalvoMex.BarcodeInput.Scanner
{

    internal class BarcodeEventArgs : EventArgs
    {
        private readonly byte[] _dataLabel;
        private readonly BarcodeDataType _dataType;
        private readonly BarcodeEventType _eventType;
        private readonly Guid _guid;
        private readonly string _modelNumber;
        private readonly byte[] _rawData;
        private readonly int _scannerId;
        private readonly string _serialNumber;

        public byte[] DataLabel => _dataLabel;

        public BarcodeDataType DataType => _dataType;

        public BarcodeEventType EventType => _eventType;

        public Guid Guid => _guid;

        public string ModelNumber => _modelNumber;

        public byte[] RawData => _rawData;

        public int ScannerId => _scannerId;

        public string SerialNumber => _serialNumber;

        /// <summary>
        /// Any missing element makes Element return null, so the constructor throws
        /// NullReferenceException and the whole event fails.
        /// </summary>
        public BarcodeEventArgs(short eventType, string pscanData)
        {
            var doc = XDocument.Parse(pscanData);
            var outArgs = doc.Element("outArgs");
            var scanData = outArgs.Element("arg-xml").Element("scandata");

            // For a label of "0x41 0x42", each token loses its 0x prefix and parses as hex, giving
            // bytes 65 and 66; an empty label splits into one empty token, and byte.Parse throws
            // on it.
            _dataLabel = scanData.Element("datalabel").Value.Trim().Split(' ')
                .Select(s => s.Replace("0x", string.Empty))
                .Select(s => byte.Parse(s, NumberStyles.HexNumber))
                .ToArray();
            _dataType = (BarcodeDataType)int.Parse(scanData.Element("datatype").Value.Trim());
            _eventType = (BarcodeEventType)eventType;

            // A GUID that cannot be parsed falls back to Guid.Empty instead of throwing.
            if (!Guid.TryParse(scanData.Element("GUID").Value.Trim(), out _guid))
                _guid = Guid.Empty;

            _modelNumber = scanData.Element("modelnumber").Value.Trim();
            _rawData = scanData.Element("rawdata").Value.Trim().Split(' ')
                .Select(s => s.Replace("0x", string.Empty))
                .Select(s => byte.Parse(s, NumberStyles.HexNumber))
                .ToArray();
            _scannerId = int.Parse(outArgs.Element("scannerID").Value.Trim());
            _serialNumber = scanData.Element("serialnumber").Value.Trim();
        }
    }
}
