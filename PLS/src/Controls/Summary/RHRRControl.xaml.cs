using System.Windows.Controls;

namespace PLS.Controls.Summary
{
    /// <summary>
    /// Interaction logic for RHRRControl.xaml
    /// </summary>
    public partial class RHRRControl : UserControl
    {
        /// <summary>
        /// Gap summary panel for this position; only sets up its XAML parts.
        /// </summary>
        public RHRRControl()
        {
            InitializeComponent();
        }
    }
}
