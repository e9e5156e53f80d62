using System.Windows;

namespace PLS.Data.Interfaces;

/// <summary>
/// UI component interface that exposes additional properties for use with custom Charting Modules.
/// </summary>
internal interface IExtensibleChartUI
{
    /// <summary>
    /// Gets or sets a value indicating whether the module is configured to load within a modal window.
    /// </summary>
    /// <value>
    /// A value indicating whether the module is modal or not.
    /// <c>True</c>
    /// if the module is contained within a modal window; otherwise,
    /// <c>false</c>.
    /// </value>
    bool InModalWindow { get; set; }

    /// <summary>
    /// Method used to apply additional window properties for windows containing the custom module.
    /// </summary>
    void SetAdditionalWindowProperties();

    /// <summary>
    /// Window that hosts the module, used by a module when it applies its window settings.
    /// </summary>
    Window ParentWindow { get; set; }
}
