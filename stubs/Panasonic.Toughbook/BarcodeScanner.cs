// Stand-in for Panasonic.Toughbook.BCR (the Toughbook built-in barcode reader API), with only the
// members that CalvoMex/src/BarcodeInput/Scanner calls. It stands for a machine with no reader
// attached: GetBarcodeDevices finds none, so no scan is ever raised.
using System;

namespace Panasonic.Toughbook.BCR
{
    public class BarcodeScanner
    {
        public delegate void ScannerReadEventHandler(object sender, ScanDataEventArgs e);

        public event ScannerReadEventHandler ScannerReadEvent;

        private BarcodeScanner()
        {
        }

        /// <summary>No reader is attached, so the list is empty.</summary>
        public static BarcodeScanner[] GetBarcodeDevices()
        {
            return new BarcodeScanner[0];
        }

        public bool IsEnabled { get; private set; }

        public void Enable()
        {
            IsEnabled = true;
        }

        public void Disable()
        {
            IsEnabled = false;
        }

        public void Uninitialize()
        {
            IsEnabled = false;
        }

        private int triggerMode;
        private bool hardwareTriggerEnabled;
        private bool soundEnabled;

        public void SetTriggerMode(int mode)
        {
            triggerMode = mode;
        }

        public void SetHardwareTriggerEnabled(bool enabled)
        {
            hardwareTriggerEnabled = enabled;
        }

        public void SetSoundEnabled(bool enabled)
        {
            soundEnabled = enabled;
        }
    }

    /// <summary>One scan: the decoded text and bytes, with and without the AIM symbology prefix.</summary>
    public class ScanDataEventArgs : EventArgs
    {
        public string TextData { get; set; }
        public byte[] BinaryData { get; set; }
        public int DataLength { get; set; }
        public string AimTextData { get; set; }
        public byte[] AimBinaryData { get; set; }
        public int AimLength { get; set; }
    }
}
