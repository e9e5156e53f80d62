/*
 * Parses the GetAttribute response for one scanner into its device class, manufacture date, GUID,
 * model number, scanner ID and serial number.
 */
using System;
using System.Linq;
using System.Xml.Linq;

namespace CalvoMex.BarcodeInput.Scanner
{
    internal class ScannerInfo
    {
        private readonly Guid _guid;
        public DateTime DateOfManufacture { get; }
        public DeviceClass DeviceClass { get; }

        public Guid Guid => _guid;

        public string ModelNumber { get; }
        public int ScannerId { get; }
        public string SerialNumber { get; }

        public ScannerInfo(string xmlArgs)
        {
            var outArgs = XDocument.Parse(xmlArgs).Element("outArgs");
            var argsXml = outArgs.Element("arg-xml");

            // First throws InvalidOperationException if either required attribute is absent, and a
            // missing element throws NullReferenceException; GetScanners catches both and skips
            // that scanner.
            var attributes = argsXml.Element("response").Element("attrib_list").Elements();

            var deviceClass = attributes.First(a => a.Element("id").Value == "20007").Element("value").Value.Trim();
            var manDate = attributes.First(a => a.Element("id").Value == "535").Element("value").Value.Trim();

            DeviceClass = ParseDeviceClass(deviceClass);
            // DateTime.Parse uses the current culture, so the accepted date format depends on the
            // machine's settings.
            DateOfManufacture = DateTime.Parse(manDate);
            if (!Guid.TryParse(argsXml.Element("GUID").Value.Trim(), out _guid))
                _guid = Guid.Empty;

            ModelNumber = argsXml.Element("modelnumber").Value.Trim();
            ScannerId = int.Parse(outArgs.Element("scannerID").Value.Trim());
            SerialNumber = argsXml.Element("serialnumber").Value.Trim();
        }

        /// <summary>
        /// Maps the exact trimmed class text to an enum member; any other text, including a
        /// difference in case, throws ArgumentException, so GetScanners drops scanners of other
        /// classes.
        /// </summary>
        private DeviceClass ParseDeviceClass(string dc)
        {
            switch (dc)
            {
                case "Cordless Imager":
                    return BarcodeInput.Scanner.DeviceClass.CordlessImager;

                case "Cordless Base":
                    return BarcodeInput.Scanner.DeviceClass.CordlessBase;

                case "Cradle":
                    return BarcodeInput.Scanner.DeviceClass.Cradle;

                case "Bluetooth Imager":
                    return BarcodeInput.Scanner.DeviceClass.BluetoothImager;

                default:
                    throw new ArgumentException();
            }
        }
    }
}
