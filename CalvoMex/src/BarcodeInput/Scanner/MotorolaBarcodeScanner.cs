/*
 * Gives callers one handle per attached scanner. Each handle copies identity details from
 * ScannerInfo and relays only the scans from the shared Manager instance that carry its own
 * scanner ID, decoded as ASCII text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace CalvoMex.BarcodeInput.Scanner
{
    public class MotorolaBarcodeScanner
    {
        public EventHandler<BarcodeReceivedEventArgs> OnBarCodeReceived;
        public DateTime DateOfManufacture { get; }
        public DeviceClass DeviceClass { get; }
        public Guid Guid { get; }
        public string ModelNumber { get; }
        private readonly int _scannerId;
        public string SerialNumber { get; }

        internal MotorolaBarcodeScanner(ScannerInfo scannerInfo)
        {
            DateOfManufacture = scannerInfo.DateOfManufacture;
            DeviceClass = scannerInfo.DeviceClass;
            Guid = scannerInfo.Guid;
            ModelNumber = scannerInfo.ModelNumber;
            _scannerId = scannerInfo.ScannerId;
            SerialNumber = scannerInfo.SerialNumber;

            // Reading Manager.Scanners here opens the library if needed, and every instance adds
            // its own handler to the shared delegate.
            var scanner = Manager.Scanners;
            scanner.WhenBarcodeScanned += WhenBarcodeScanned;
        }

        public static List<MotorolaBarcodeScanner> Scanners
        {
            get
            {
                // Each read lists the scanners again and builds new instances, and each new
                // instance adds another handler.
                return Manager.Scanners.GetScanners()
                    .Where(s => s != null)
                    .Select(scannerInfo => new MotorolaBarcodeScanner(scannerInfo))
                    .ToList();
            }
        }

        private void WhenBarcodeScanned(object sender, BarcodeEventArgs e)
        {
            // Every instance receives every scan, so this ID comparison is what sends a scan to
            // the right object.
            if (e.ScannerId == _scannerId)
                OnBarCodeReceived?.Invoke(this,
                    new BarcodeReceivedEventArgs(Encoding.ASCII.GetString(e.DataLabel)));
        }

        /// <summary>
        /// Removes subscribers only; this object's handler stays on the shared delegate, so later
        /// scans still reach it but raise nothing.
        /// </summary>
        public void Disconnect()
        {
            OnBarCodeReceived = null;
        }
    }
}
