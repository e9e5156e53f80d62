/*
 * Provides the customer logo entry. Unlike most entries, its icon comes from the top-level
 * defaultClientLogo resource, not the ControlPictures folder.
 */
using System;
using System.Windows.Media.Imaging;

namespace RendaBex.Core.Interface.PLSControls
{
    public class CustomerIconControl : PlsControls
    {
        public CustomerIconControl() : base()
        {
            Description = "Displays image of client's choosing. Many plants want or require their logo be visible on any software that's on the production line.";
            DisplayName = "Customer Icon";
            Image = new BitmapImage(new Uri("pack://application:,,,/Resources/defaultClientLogo.png"));
        }

        public override string ToString()
        {
            // Name returns this text whenever its stored value is null or empty.
            return "Customer Icon Control";
        }
    }
}
