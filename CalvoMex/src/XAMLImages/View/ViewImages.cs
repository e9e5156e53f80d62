/*
 * Declares an empty resource dictionary type; its constructor adds nothing itself.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;


namespace CalvoMex.XAMLImages.View
{
    public class ViewImages : ResourceDictionary
    {
        public ViewImages()
        {
        }
    }
}
