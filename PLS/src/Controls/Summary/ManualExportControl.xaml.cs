/*
 * Shows a success check mark for two seconds after each click of the manual export button; the
 * click handler does nothing besides this.
 */
using CalvoMex.EZAnything.Data.Models;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace PLS.Controls.Summary
{
  /// <summary>
  /// Interaction logic for ManualExportControl.xaml
  /// </summary>
  public partial class ManualExportControl : UserControl
  {
    public ManualExportControl() => this.InitializeComponent();

    private async void BtnManualExport_Click(object sender, RoutedEventArgs e)
    {
      this.successCheckMark.Visibility = Visibility.Visible;
      await Task.Delay(2000);
      this.successCheckMark.Visibility = Visibility.Hidden;
    }
  }
}
