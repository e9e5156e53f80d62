using System.Windows;
using System.Windows.Controls;

namespace PLS.Controls.Summary
{
  /// <summary>
  /// Interaction logic for MessageDisplayControl.xaml
  /// </summary>
  public partial class MessageDisplayControl : UserControl
  {
    /// <summary>
    /// Only loads its layout, which shows the view model's UserMessageTxt while ShowMessageTxt is set.
    /// </summary>
    public MessageDisplayControl()
    {
      InitializeComponent();
    }
  }
}
