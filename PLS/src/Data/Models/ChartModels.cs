namespace PLS.Data.Models;

/// <summary>
/// Defines the graph types supported by the Line and Bar charts.
/// </summary>
public enum GraphType
{
    /// <summary>
    /// Only uses numerical values.
    /// </summary>
    Value,

    /// <summary>
    /// Measured in deviation from the target value.
    /// </summary>
    Tolerance,

    /// <summary>
    /// Uses colors to define a value as Pass or Fail.
    /// </summary>
    PassFail
}

/// <summary>
/// Selection Mode for custom selections on charts.
/// </summary>
public enum SelectionMode
{
    /// <summary>
    /// Select all available measurements.
    /// </summary>
    All,

    /// <summary>
    /// Selects only the current measurement.
    /// </summary>
    Current,

    /// <summary>
    /// Custom selection of measurements.
    /// </summary>
    Custom
}
