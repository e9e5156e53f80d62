using System.Windows;
using System.Windows.Controls;

namespace PLS.Controls.Summary
{
    /// <summary>
    /// Interaction logic for HoodControl.xaml
    /// </summary>
    public partial class HoodControl : UserControl
    {
        /// <summary>
        /// Only loads the gauge layout; nothing here sets its values.
        /// </summary>
        public HoodControl()
        {
            InitializeComponent();
        }
    }
}
