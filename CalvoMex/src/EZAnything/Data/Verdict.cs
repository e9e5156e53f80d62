namespace CalvoMex.EZAnything.Data
{
    /// <summary>
    /// The pass/fail outcome of a measurement (stored as an int in PLSMeasurements.Verdict). The
    /// "no result yet" names are one value: the summaries skip it under each of them.
    /// </summary>
    public enum Verdict
    {
        None = 0,
        NONE = None,
        NotInitialized = None,
        NotYetTested = None,
        NoPns50 = None,
        // PLS reads the stored number as 2 = pass, 1 = fail (the AIS result string, the
        // Rensaren result, the trend's pass/fail series).
        Fail = 1,
        BAD = Fail,
        Pass = 2,
        GOOD = Pass,
        Warning = 3,
    }
}
