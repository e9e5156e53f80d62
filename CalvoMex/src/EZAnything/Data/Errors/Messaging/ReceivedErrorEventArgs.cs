using CalvoMex.EZAnything.Data.Errors.Messaging.Interfaces;

namespace CalvoMex.EZAnything.Data.Errors.Messaging.EventArgs
{
    /// <summary>
    /// An error message received from a device; Error is the error it carries (for example a
    /// BatteryWarning.Error).
    /// </summary>
    public class ReceivedErrorEventArgs : System.EventArgs, IErrorMessageEventArgs
    {
        public object Error { get; }

        public ReceivedErrorEventArgs(object error)
        {
            Error = error;
        }
    }
}
