using System;
using CalvoMex.EZAnything.Data.Models;

namespace CalvoMex.EZAnything
{
    /// <summary>
    /// A measurement a device took; the action is what happened to it in the device's
    /// measurements (e.g. "Add").
    /// </summary>
    public class MeasurementEventArgs : EventArgs
    {
        public Measurement Measurement { get; }

        public EZSimpleDevice Device { get; }

        public MeasurementEventArgs(Measurement measurement, string action, EZSimpleDevice device)
        {
            Measurement = measurement;
            Device = device;
        }
    }

    /// <summary>
    /// An error of the device link (or of the program raising it, named by source): ErrorTitle and
    /// ErrorMessage are what the user is shown, Device the device it concerns, if any.
    /// </summary>
    public class ErrorEventArgs : EventArgs
    {
        public string ErrorMessage { get; }

        public string ErrorTitle { get; }

        public Exception Exception { get; }

        public EZSimpleDevice Device { get; }

        public ErrorEventArgs(string message, string title, string source, Exception exception = null, EZSimpleDevice device = null)
        {
            ErrorMessage = message;
            ErrorTitle = title;
            Exception = exception;
            Device = device;
        }
    }

    /// <summary>
    /// The session of a device has ended.
    /// </summary>
    public class SessionEndEventArgs : EventArgs
    {
        public EZSimpleDevice Device { get; }

        public SessionEndEventArgs(EZSimpleDevice device)
        {
            Device = device;
        }
    }

    /// <summary>
    /// A device is configured and ready for use.
    /// </summary>
    public class ReadyEventArgs : EventArgs
    {
    }

    /// <summary>
    /// A device has been disconnected.
    /// </summary>
    public class DisconnectedEventArgs : EventArgs
    {
    }

    // The arguments of the events a device raises over its link: the link of this build reaches
    // no device, so nothing raises them.

    public class DeviceUnexpectadlyDisconnectedArgs : EventArgs
    {
    }

    public class DownloadDataEventArgs : EventArgs
    {
    }

    public class DownloadDataReadyArgs : EventArgs
    {
    }

    public class CurrentlySendingAndReceivingChangedArgs : EventArgs
    {
    }
}
