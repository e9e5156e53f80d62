/*
 * Code-behind for a WPF user control whose content comes from its XAML, which InitializeComponent
 * loads on construction.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls.Primitives;

namespace CalvoMex.UI.Controls
{
    /// <summary>
    /// Interaction logic for StreamDataTile.xaml
    /// </summary>
    public partial class StreamDataTile : UserControl
    {
        public StreamDataTile()
        {
            InitializeComponent();
        }
    }
}
