/*
 * Code-behind for a customer icon; it only loads its XAML layout and adds no other behavior.
 */
using System.Windows;
using System.Windows.Controls;

namespace PLS.Controls.Summary
{
    /// <summary>
    /// Interaction logic for CustomerIconControl.xaml
    /// </summary>
    public partial class CustomerIconControl : UserControl
    {
        public CustomerIconControl()
        {
            InitializeComponent();
        }
    }
}
