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
    /// Only loads an empty layout.
    /// </summary>
    public MessageDisplayControl()
    {
      InitializeComponent();
    }
  }
}
