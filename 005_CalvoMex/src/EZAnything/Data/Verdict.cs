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
        Pass = 1,
        GOOD = Pass,
        Fail = 2,
        BAD = Fail,
        Warning = 3,
    }
}
