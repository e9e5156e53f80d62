/*
 * Code-behind for a connection icon; it only loads its XAML layout and adds no behavior.
 */
using System.Windows;
using System.Windows.Controls;

namespace PLS.Controls.Summary
{
    /// <summary>
    /// Interaction logic for ConnectionIcon.xaml
    /// </summary>
    public partial class ConnectionIconControl : UserControl
    {
        public ConnectionIconControl()
        {
            InitializeComponent();
        }
    }
}
