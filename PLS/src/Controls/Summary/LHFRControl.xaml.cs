/*
 * A XAML-defined control; the code only initializes it.
 */
using System.Windows.Controls;

namespace PLS.Controls.Summary {

    public partial class LHFRControl : UserControl {

        public LHFRControl() {

            InitializeComponent();

        }

    }

}
