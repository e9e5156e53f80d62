/*
 * A WPF window whose constructor only loads its XAML-defined layout.
 */
using System.Windows;

namespace PLS
{
    public partial class BarcodeInputWindow : Window
    {
        public BarcodeInputWindow()
        {
            InitializeComponent();
        }
    }
}
