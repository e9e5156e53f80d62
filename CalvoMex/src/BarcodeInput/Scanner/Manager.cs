/*
 * Holds one process-wide ICoreScanner, which is created lazily on first access.
 */
namespace CalvoMex.BarcodeInput.Scanner
{
    internal class Manager
    {
        private static ICoreScanner _coreScannerInstance;
        private static readonly object CoreScannerMutex = new object();
        public static ICoreScanner Scanners
        {
            get
            {
                // The lock stops concurrent first callers from opening the COM library twice; if
                // Open or RegisterEvents throws, the field stays null, and the next access starts
                // over with a new object.
                lock (CoreScannerMutex)
                {
                    if (_coreScannerInstance == null)
                    {
                        var scanners = new CoreScannerComImpl();
                        scanners.Open(ScannerTypes.All);
                        scanners.RegisterEvents(ScannerEvents.Barcode | ScannerEvents.Other);
                        _coreScannerInstance = scanners;
                    }

                    return _coreScannerInstance;
                }
            }
        }
    }
}
