using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace PLS.Templates
{
    [SuppressMessage("StyleCop.CSharp.SpacingRules", "SA1025:Code should not contain multiple whitespace in a row", Justification = "Lining up values for easy analysis.")]
    public partial class EZDeviceTemplate : ResourceDictionary
    {
        /// <summary>
        /// Code-behind for a XAML resource dictionary; InitializeComponent loads the dictionary's
        /// resources, so the constructor must keep calling it.
        /// </summary>
        public EZDeviceTemplate() =>
            InitializeComponent();
    }
}
