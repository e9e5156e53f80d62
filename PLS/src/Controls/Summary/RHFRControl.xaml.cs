using System.Windows.Controls;

namespace PLS.Controls.Summary
{
    /// <summary>
    /// Interaction logic for RHFRControl.xaml
    /// </summary>
    public partial class RHFRControl : UserControl
    {
        /// <summary>
        /// Gap summary panel for this position; only sets up its XAML parts.
        /// </summary>
        public RHFRControl()
        {
            InitializeComponent();
        }
    }
}
