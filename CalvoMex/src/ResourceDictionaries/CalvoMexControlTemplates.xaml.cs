/*
 * Code-behind for a XAML resource dictionary. The constructor loads its markup, and WindowDrag
 * lets a left-button press on an element drag the window that holds it.
 */
using System.Windows;
using System.Windows.Input;
using static System.Windows.Controls.Label;

namespace CalvoMex.ResourceDictionaries
{
    public partial class CalvoMexControlTemplates : ResourceDictionary
    {
        public CalvoMexControlTemplates()
        {
            InitializeComponent();
        }

        private void WindowDrag(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, so other buttons are ignored; a
            // sender with no window is skipped by the null-conditional call.
            if (e.ChangedButton == MouseButton.Left)
            {
                Window.GetWindow(sender as DependencyObject)?.DragMove();
            }
        }
    }
}
