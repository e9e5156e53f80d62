/*
 * Wraps Panasonic Toughbook barcode readers and republishes their reads as PanasonicBarcodeScanned
 * events. InitateScanners fills barcodeReaders and wires each reader to OnBarCodeScanned. The
 * power-mode handler that the constructor subscribes, and GetScannerCount, both read that array,
 * so before it runs they do nothing or report 0. Problems are reported through OnNotifyUser rather
 * than thrown.
 */
using Panasonic.Toughbook.BCR;
using System;
using System.Linq;
using Microsoft.Win32;

namespace CalvoMex.BarcodeInput.Scanner
{
    public class ToughBookManager
    {
        public event EventHandler<BarcodeScannedEventArgs> PanasonicBarcodeScanned;
        public void FireOnBarcodeScanned(object sender, BarcodeScannedEventArgs e)
        {
            // Copying the delegate first means an unsubscribe between the null check and the call
            // cannot lead to a call on null.
            var handler = PanasonicBarcodeScanned;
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

        private Panasonic.Toughbook.BCR.BarcodeScanner[] barcodeReaders;
        private int iAllowExternalDevice;

        public ToughBookManager()
        {
            SystemEvents.PowerModeChanged += SystemEvents_PowerModeChanged;
        }

        public void InitateScanners()
        {
            try
            {
                barcodeReaders = Panasonic.Toughbook.BCR.BarcodeScanner.GetBarcodeDevices();

                // An empty result notifies the user but still falls through, and the loop then
                // does nothing.
                if(barcodeReaders.Length == 0)
                {
                    this.FireNotifyUser(this, new NotifyUserEventArgs
                    {
                        Message = $"No Toughbook Barcode Scanners Found"
                    });
                }

                foreach (Panasonic.Toughbook.BCR.BarcodeScanner currBarcodeReader in barcodeReaders)
                {
                    //  Do initialization
                    currBarcodeReader.Enable();

                    // Trigger mode
                    currBarcodeReader.SetTriggerMode(1);

                    //  Event handler for scan data
                    currBarcodeReader.ScannerReadEvent += new Panasonic.Toughbook.BCR.BarcodeScanner.ScannerReadEventHandler(OnBarCodeScanned);

                    // Enable the hardware trigger
                    currBarcodeReader.SetHardwareTriggerEnabled(true);
                    currBarcodeReader.SetSoundEnabled(true);
                }
            }
            catch(Exception ex)
            {
                // Any failure, including one from GetBarcodeDevices, is printed and turned into a
                // user notification; readers already set up earlier in the loop stay enabled.
                Console.WriteLine(ex.ToString());
                this.FireNotifyUser(this, new NotifyUserEventArgs
                {
                    Message = $"There was a problem detecting Toughbook scanners"
                });
                return;
            }
        }

        /// <summary>
        /// Returns 0 when InitateScanners has not run, or failed before the array was assigned.
        /// </summary>
        public int GetScannerCount()
        {
            if(this.barcodeReaders != null)
            {
                return this.barcodeReaders.Count();
            }

            return 0;
        }

        public void OnBarCodeScanned(object sender, ScanDataEventArgs e)
        {
            // Remove leading characters and CR
            string textData = e.TextData;

            // Every occurrence of "]C0" and CRLF is removed, not only leading ones, so
            // "]C0ABC123\r\n" becomes "ABC123".
            var barcodeData = e.TextData.Replace("]C0", "").Replace("\r\n", "");

            // Barcode and PScanData both carry the cleaned text; Scanner is left null on this
            // path.
            this.FireOnBarcodeScanned(this, new BarcodeScannedEventArgs
            {
                Barcode = barcodeData,
                PScanData = barcodeData
            });
        }
        // Do this work because If we are asleep for so long than we need to reset the dongle
        // or the laptop will crash.
        public void SystemEvents_PowerModeChanged(object sender, PowerModeChangedEventArgs e)
        {
            // There is nothing to do before InitateScanners has found any readers.
            if(barcodeReaders == null || barcodeReaders.Count() == 0)
            {
                return;
            }

            // Only Resume and Suspend are acted on; StatusChange is ignored.
            if (e.Mode == PowerModes.Resume)
            {
                foreach (Panasonic.Toughbook.BCR.BarcodeScanner currBarcodeReader in barcodeReaders)
                {
                    Console.WriteLine("Resuming barcode scanner after sleep");
                    currBarcodeReader.Enable();
                }
            }
            else if (e.Mode == PowerModes.Suspend)
            {
                foreach (Panasonic.Toughbook.BCR.BarcodeScanner currBarcodeReader in barcodeReaders)
                {
                    Console.WriteLine("Suspending barcode scanner before sleep");
                    currBarcodeReader.Disable();
                }
            }
        }
    }

    #region Event arguments
    public class NotifyUserEventArgs
    {
        public string Message;
    }
    /// <summary>
    /// Shared by both managers. The Zebra path fills Scanner and puts the raw event XML in
    /// PScanData.
    /// </summary>
    public class BarcodeScannedEventArgs
    {
        public BarcodeScanner Scanner;
        public string Barcode;
        public string PScanData;
    }
    #endregion
}
