/*
 * A XAML-defined control; the code only initializes it.
 */
using System.Windows.Controls;
using PLS.ViewModels;

namespace PLS.Controls.Summary {
    public partial class LHRRControl : UserControl {

        public LHRRControl() {

            InitializeComponent();
        }

    }

}
