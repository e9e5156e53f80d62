using System.Windows;
using DevExpress.Xpf.Core;
using PLS.Properties;

namespace PLS
{
    /// <summary>
    /// Lists the models read from the spec (spec.xlsx) by their display names.
    /// </summary>
    public partial class ModelWindow : DXWindow
    {
        public ModelWindow()
        {
            InitializeComponent();
            Title = strings.AvailableModelsText;
            OKButton.Content = strings.OKText;
            DataContext = Application.Current.MainWindow?.DataContext;
        }

        private void OK_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
