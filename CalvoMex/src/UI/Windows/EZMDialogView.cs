using System.Windows;

namespace CalvoMex.UI.Windows
{
    /// <summary>
    /// The library's message dialog: a text with a caption, buttons and an image, answered with
    /// the button the user chose.
    /// </summary>
    public static class EZMDialogView
    {
        public static MessageBoxResult Show(string text, string caption, MessageBoxButton button = MessageBoxButton.OK, MessageBoxImage image = MessageBoxImage.None)
        {
            return MessageBox.Show(text, caption, button, image);
        }
    }
}
