/*
 * Carries one decoded barcode string to the subscribers of a single scanner.
 */
using System;

namespace CalvoMex.BarcodeInput.Scanner
{
    public class BarcodeReceivedEventArgs : EventArgs
    {
        public string Barcode { get; }

        public BarcodeReceivedEventArgs(string barcode)
        {
            Barcode = barcode;
        }
    }
}
