/*
 * Contract for listing scanners, fetching one by id, and a barcode-scanned handler.
 */
using System;
using System.Collections.Generic;

namespace CalvoMex.BarcodeInput.Scanner
{
    interface ICoreScanner
    {
        IEnumerable<ScannerInfo> GetScanners();
        ScannerInfo GetScannerInfo(int scannerId);
        EventHandler<BarcodeEventArgs> WhenBarcodeScanned { get; set; }
    }
}
