namespace CalvoMex.EZAnything.Data.Errors.Messaging.Interfaces
{
    /// <summary>
    /// The arguments of a device's error message event.
    /// </summary>
    public interface IErrorMessageEventArgs
    {
    }
}
