/*
 * Code-behind for a WPF user control whose only behavior is loading the layout declared in its
 * XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace PLS.Controls.Summary
{
    /// <summary>
    /// Interaction logic for HoodWindowControl.xaml
    /// </summary>
    public partial class HoodWindowControl : UserControl
    {
        public HoodWindowControl()
        {
            InitializeComponent();
        }
    }
}
