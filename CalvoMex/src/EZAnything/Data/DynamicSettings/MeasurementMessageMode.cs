namespace CalvoMex.EZAnything.Data.DynamicSettings
{
    /// <summary>
    /// How a device sends its measurements (the MeasurementMessageMode setting); PLS sets it to
    /// one message per step.
    /// </summary>
    public enum MeasurementMessageMode
    {
        SingleStep,
    }
}
