namespace CalvoMex.EZAnything.Data
{
    /// <summary>
    /// Display and conversion units. Names that spell the same unit (MILLIMETERsec, mmps and
    /// MILLIMETERS_PER_SECOND; MM, Millimeters and MILLIMETER; ...) are one value.
    /// </summary>
    public enum UnitsOfMeasurement_Legacy
    {
        Raw,
        Metric,
        Custom,
        SpeedShim,

        MILLIMETERS_PER_SECOND,
        MILLIMETERsec = MILLIMETERS_PER_SECOND,
        mmps = MILLIMETERS_PER_SECOND,
        CENTIMETERsec,
        METERS_PER_SECOND,
        METERsec = METERS_PER_SECOND,
        INCHsec,
        inps = INCHsec,
        FEET_PER_SECOND,
        FOOTsec = FEET_PER_SECOND,

        DEGREES_PER_SECOND,
        DEG_S = DEGREES_PER_SECOND,
        MILLIDEGREES_PER_SECOND,
        RPM,
        DEGREES,

        MILLIMETER,
        MM = MILLIMETER,
        Millimeters = MILLIMETER,
        METER,
        IN,
        Inches = IN,
        inches = IN,
        inches_1Dec,
        inches_2Dec,
        FEET,

        NEWTON,
        KILOGRAMS_FORCE,
        KILOGRAM_FORCE = KILOGRAMS_FORCE,
        POUNDS_FORCE,
        OUNCE_FORCE,
        TQ,

        JOULE,

        MBAR,
        PA,
        MILLIMETER_MERCURY,
        MILLIMETER_WATER_COLUMN,
        POUNDS_PER_SQUARE_INCH,

        MILLIG,
        G,
        MILLIVOLT,
        VOLT,
    }
}
