namespace PLS.Data.Interfaces;

/// <summary>
/// Used to define a minimum set of shared properties of windows that will be built dynamically.
/// </summary>
internal interface IDynamicWindow
{
    /// <returns>
    /// The set name of the window.
    /// </returns>
    string GetName();

    /// <summary>
    /// Initializes the window with the saved settings.
    /// </summary>
    /// <param name="fileName">The name of the file to read the settings from.</param>
    void Initialize(string fileName);

    /// <remarks>
    /// Controls whether the window is modal or top level.
    /// </remarks>
    /// <value>
    /// A value indicating whether the window is modal or not.
    /// <c>True</c>
    /// if the window is modal; otherwise,
    /// <c>false</c>.
    /// </value>
    bool IsModal { get; set; }
}
