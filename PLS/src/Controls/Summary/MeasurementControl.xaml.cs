using DevExpress.Xpf.Gauges;
using System.Windows;
using System.Windows.Controls;

namespace PLS.Controls.Summary
{
  /// <summary>
  /// Interaction logic for MeasurementControl.xaml
  /// </summary>
  public partial class MeasurementControl : UserControl
  {
    /// <summary>
    /// Only loads the gauge layout; all behavior is in the XAML.
    /// </summary>
    public MeasurementControl() => this.InitializeComponent();
  }
}
