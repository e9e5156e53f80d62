namespace CalvoMex.EZAnything.Data
{
    /// <summary>
    /// The lamp state of a reading, stored as an int in PLSMeasurements.LedState. PLS writes the
    /// lamp it picks (Green_1, Yellow_2_1, Red_1_1, Blank) and its charts count the same rows as
    /// in tolerance, warning, out of tolerance and not finished, so each of those four states
    /// carries all its names.
    /// </summary>
    public enum LedState
    {
        None = 0,
        Blank = None,
        LiteOff = None,
        Unfinished = None,
        NotFinished = None,
        NOT_FINISHED = None,

        Green_1 = 1,
        Pass = Green_1,
        GreenFlash = Green_1,
        InTolerance = Green_1,
        InTol = Green_1,
        IN_TOL = Green_1,

        Yellow_2_1 = 2,
        Warning = Yellow_2_1,
        InWarn = Yellow_2_1,
        IN_WARN = Yellow_2_1,

        Red_1_1 = 3,
        Red = Red_1_1,
        LiteRed = Red_1_1,
        Error = Red_1_1,
        OutOfTolerance = Red_1_1,
        OutTol = Red_1_1,
        OUT_TOL = Red_1_1,

        LiteGreen,
        Pass_In,
        Pass_In_MinusOnly,
        Pass_Out,
        SU_Fail,
        Hinge,
        REGULAR_TOLERANCE,
        OUT_OF_TOLERANCE_GOOD_GAP,
        OUT_OF_TOLERANCE_BAD_GAP,
        OUT_OF_TOLERANCE_BAD_FLUSH,
    }
}
