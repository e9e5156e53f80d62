using System;

namespace CalvoMex.Methods
{
    /// <summary>
    /// An interface for exceptions extended with detailed information about the results.
    /// </summary>
    public interface IExceptionData
    {
        /// <summary>
        /// Fills this exception with detail taken from e.
        /// </summary>
        void SetData(Exception e);
    }
}
