namespace CalvoMex.EZAnything.Data
{
    /// <summary>
    /// Whether a measurement was evaluated (stored as an int in PLSMeasurements.Evaluation). The
    /// shift chart reads the lamp of a row only when its evaluation is 2, so OK is 2.
    /// </summary>
    public enum Evaluation
    {
        None = 0,
        INITIAL = 1,
        OK = 2,
        NOK = 3,
        Warning = 4,
        OUT_OF_TOLERANCE = 5,
        REGULAR_TOLERANCE = 6,
    }
}
