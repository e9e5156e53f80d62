namespace CalvoMex.EZAnything.Data.Errors.BatteryWarning
{
    /// <summary>
    /// A battery warning from a device. Info says more, e.g. the charge Level.
    /// </summary>
    public class Error
    {
        public string Message { get; }

        public object Info { get; }

        public Error(string message, object info)
        {
            Message = message;
            Info = info;
        }

        public override string ToString() => Message;
    }
}
