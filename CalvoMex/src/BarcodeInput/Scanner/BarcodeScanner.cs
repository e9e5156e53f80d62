/*
 * Reads scanner details from an XML string by searching the whole document for each element name
 * and taking the first match found anywhere in it.
 */
using System;
using System.Linq;
using System.Xml.Linq;

namespace CalvoMex.BarcodeInput.Scanner
{
    public class BarcodeScanner
    {
        public string ScannerId { get; set; }
        public string SerialNumber { get; set; }
        public string Guid { get; set; }
        public string Vid { get; set; }
        public string Pid { get; set; }
        public string ModelNumber { get; set; }
        public string ManufactureDate { get; set; }
        public string Firmware { get; set; }

        public BarcodeScanner(string barcodeXml)
        {
            var doc = XDocument.Parse(barcodeXml);
            // A missing element leaves its property null, except the scanner ID, which defaults to
            // "0"; values are kept untrimmed, unlike the parsers in ScannerInfo and
            // BarcodeEventArgs.
            ScannerId = doc.Descendants("scannerID").FirstOrDefault()?.Value ?? "0";
            SerialNumber = doc.Descendants("serialnumber").FirstOrDefault()?.Value;
            Guid = doc.Descendants("GUID").FirstOrDefault()?.Value;
            Vid = doc.Descendants("VID").FirstOrDefault()?.Value;
            Pid = doc.Descendants("PID").FirstOrDefault()?.Value;
            ModelNumber = doc.Descendants("modelnumber").FirstOrDefault()?.Value;
            ManufactureDate = doc.Descendants("DoM").FirstOrDefault()?.Value;
            Firmware = doc.Descendants("firmware").FirstOrDefault()?.Value;
        }
    }
}
