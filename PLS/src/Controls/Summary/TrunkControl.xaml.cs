using System.Windows.Controls;

namespace PLS.Controls.Summary
{
    /// <summary>
    /// Interaction logic for TrunkControl.xaml
    /// </summary>
    public partial class TrunkControl : UserControl
    {
        /// <summary>
        /// Gap summary panel for this position; only sets up its XAML parts.
        /// </summary>
        public TrunkControl()
        {
            InitializeComponent();
        }
    }
}
