/*
 * A panel that shows a progress message and is shown or hidden through Toggle, which can also
 * replace the message.
 */
using System.Windows;
using System.Windows.Controls;

namespace CalvoMex.UI.Controls
{
    /// <summary>
    /// Interaction logic for ProgressPanel.xaml
    /// </summary>
    public partial class ProgressPanel : UserControl
    {
        public string Text
        {
            get { return GetValue(TextProperty) as string; }
            set { SetValue(TextProperty, value); }
        }

        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(ProgressPanel),
                new FrameworkPropertyMetadata(""));

        public ProgressPanel()
        {
            InitializeComponent();
        }

        // Handles dismissing progress
        public void Toggle(bool state, string text = "")
        {
            this.Visibility = state ? Visibility.Visible : Visibility.Collapsed;
            // Enabled is the opposite of visibility: a shown panel is disabled and a hidden one is
            // enabled.
            this.IsEnabled = !state;

            // An empty string, which is the default, keeps the previous Text, so Toggle(false)
            // leaves the old message in place.
            if (text != "")
                Text = text;
        }
    }
}
